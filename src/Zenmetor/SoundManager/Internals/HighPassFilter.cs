/*
 * Fixed high-pass filter. Attach adds an AudioHighPassFilter to the source object with the
 * constructor's cutoff and resonance, and the play, pause and stop hooks do nothing. Dispose
 * destroys the component immediately and clears the reference, so repeated calls do nothing.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class HighPassFilter : ISoundFilter
	{
		public AudioHighPassFilter filter;
		public float cutoffFrequency = 5000;
		public float highpassResonanceQ = 1;

		public HighPassFilter(float frequency, float q)
		{
			cutoffFrequency = frequency;
			highpassResonanceQ = q;
		}

		public void Attach(GameObject sourceObject)
		{
			filter = sourceObject.AddComponent<AudioHighPassFilter>();
			filter.cutoffFrequency = cutoffFrequency;
			filter.highpassResonaceQ = highpassResonanceQ;
		}
		
		public void OnSourcePlay()
		{}
		
		public void OnSourcePause()
		{}

		public void OnSourceStop()
		{}

		public void Dispose()
		{
			if (filter != null)
			{
				GameObject.DestroyImmediate(filter);
				filter = null;
			}
		}
	}
}
