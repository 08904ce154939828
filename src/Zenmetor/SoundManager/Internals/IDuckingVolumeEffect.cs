using System;

namespace Zenmetor.SoundManager.Internals
{
	public interface IDuckingVolumeEffect
	{
		/// <summary>
		/// The ratio applied to music volume: 1 when nothing ducks.
		/// </summary>
		float volumeEffectRatio { get; }

		event Action OnVolumeEffectRatioChanged;

		/// <summary>
		/// The source plays a ducking sound; the music stays lowered while it is in use.
		/// </summary>
		void AddSender(AudioSourceWrapper source);
	}
}
