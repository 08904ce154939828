using System;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// How far and how fast the music is lowered while ducking sounds play.
	/// </summary>
	[Serializable]
	public class GlobalDuckingSettings
	{
		public bool enabled = true;
		/// <summary>
		/// The music's volume ratio while ducked; below 1.
		/// </summary>
		public float volumeRatio = 0.5f;
		public float fadeInTime = 0.3f;
		/// <summary>
		/// How long the music stays lowered after the last ducking sound stops.
		/// </summary>
		public float fadeOutDelay = 0.5f;
		public float fadeOutTime = 1f;
	}
}
