using UnityEngine;


namespace Zenmetor.SoundManager.Internals
{
	public class NoCustomRolloffAttribute : PropertyAttribute
	{
		public NoCustomRolloffAttribute()
		{ }
	}
	[System.Serializable]
	public class Sound3DSettings
	{
		[NoCustomRolloff]
		public AudioRolloffMode volumeRolloff = AudioRolloffMode.Linear;
		public float minDistance = 1;
		public float maxDistance = 500;
		/// <summary>
		/// 3D Pan level. Making this 0 means the sound is heard in 'both' speakers (sort
		/// of...a sound 10 meters away in front of you will be just as loud in both speakers
		/// as a sound 1 meter away), while 1 permits the illusion of 'direction' (in which
		/// case some speakers may not hear it at all). Values between 0-1 represent a 'blend'
		/// between 2D and 3D pan.
		/// </summary>
		[Range(0f, 1f)]
		public float panLevel = 1;
		/// <summary>
		/// 3D 'Doppler' level. Makes a sound change pitch based on its velocity relative to the
		/// listener (as in an ambulance siren changing pitch as it drives by). Value controls Doppler
		/// levels across the board (to exaggerate you can increase it above the default value of 1)
		/// </summary>
		[Range(0f, 5f)]
		public float dopplerLevel = 1;

		/// <summary>
		/// Defines how the sound fills a 3D speaker system. Setting spread to 1 makes the sound
		/// fill all speakers (as in 'surround sound'), while 0 makes the sound focus to a single
		/// speaker (like in clay pigeon-shooting). Most  4-speaker systems achieve this focus with
		/// a 90 degree angle.
		/// </summary>
		[Range(0f, 1f)]
		public float spread;

		/// <summary>
		/// Writes every 3D field onto the source; nothing is read back, so later changes here only
		/// reach sources configured afterwards.
		/// </summary>
		public void ApplyToAudioSource(IAudioSourceWrapper audioSource)
		{
			audioSource.dopplerLevel = dopplerLevel;
			audioSource.rolloffMode = volumeRolloff;
			audioSource.minDistance = minDistance;
			audioSource.panLevel = panLevel;
			audioSource.spread = spread;
			audioSource.maxDistance = maxDistance;
		}
	}
}
