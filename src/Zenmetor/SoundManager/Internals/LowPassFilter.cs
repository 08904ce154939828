/*
 * Fixed-cutoff counterpart of DynamicLowPassFilter. Attach adds an AudioLowPassFilter with the
 * given cutoff and resonance, and the playback hooks are empty. Dispose destroys the component at
 * once and nulls it, so later calls do nothing.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class LowPassFilter : ISoundFilter
	{
		AudioLowPassFilter filter;
		float cutoffFrequency;
		float lowpassResonaceQ;

		public LowPassFilter(float frequency, float q)
		{
			cutoffFrequency = frequency;
			lowpassResonaceQ = q;
		}

		public void Attach(GameObject sourceObject)
		{
			filter = sourceObject.AddComponent<AudioLowPassFilter>();
			filter.cutoffFrequency = cutoffFrequency;
			filter.lowpassResonaceQ = lowpassResonaceQ;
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
