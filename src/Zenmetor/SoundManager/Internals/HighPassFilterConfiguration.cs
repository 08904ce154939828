/*
 * Asset holding high-pass settings; each GetFilter call builds a new HighPassFilter from the
 * current field values.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class HighPassFilterConfiguration : ScriptableObject, ISoundFilterConfiguration
	{
		public float cutoffFrequency = 5000;
		public float highpassResonanceQ = 1;

		public ISoundFilter GetFilter()
		{
			return new HighPassFilter(cutoffFrequency, highpassResonanceQ);
		}
	}
}
