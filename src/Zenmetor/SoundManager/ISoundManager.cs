namespace Zenmetor.SoundManager
{
	/// <summary>
	/// The game's entry to sound: effects by id and the global music and sound volumes. Pausing
	/// fades the playing sources out and keeps them for the matching resume.
	/// </summary>
	public interface ISoundManager
	{
		/// <summary>
		/// Null when the id is not in the configuration. The caller disposes the effect.
		/// </summary>
		ISoundEffect GetEffect(string id);

		/// <summary>
		/// A controllable instance of the effect; the caller disposes it.
		/// </summary>
		ISoundEffectInstance GetEffectInstance(string id);

		float VolumeMusic { get; set; }

		float VolumeSounds { get; set; }

		void PauseSoundSystem(float fadeOutTime = 0f);

		void PauseSoundSystem(float fadeOutTime, AudioType audioType);

		void ResumeSoundSystem(float fadeInTime = 0f);

		void ResumeSoundSystem(float fadeInTime, AudioType audioType);
	}
}
