/*
 * Asset that picks the kind of low-pass filter from its animated frequency: a constant yields a
 * fixed LowPassFilter, while a curve over listener distance yields a DynamicLowPassFilter.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class LowPassFilterConfiguration : ScriptableObject, ISoundFilterConfiguration
	{
		[AnimatedFloat("Min Distance", "Max Distance", "Frequency", 0f, 40000f)]
		public AnimatedFloat freq = new AnimatedFloat(5000f);
		public float lowpassResonaceQ = 1;

		public ISoundFilter GetFilter()
		{
			if (freq.isConstant)
				return new LowPassFilter(freq.valueConstant, lowpassResonaceQ);
			else
				return new DynamicLowPassFilter(freq.valueCurve, lowpassResonaceQ);
		}
	}
}
