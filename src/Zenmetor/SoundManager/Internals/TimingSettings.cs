/*
 * Timing values for a sample effect: the start delay, the minimum gap between starts, and the
 * fade-in and fade-out durations.
 */
using System;


namespace Zenmetor.SoundManager.Internals
{
	[Serializable]
	public class TimingSettings
	{
		public float delayBeforePlay;
		public float minInterval;
		public float fadeInTime;
		public float fadeOutTime;
	}
}
