/*
 * Per-effect ducking choice and delay; SampleEffectInstance invokes ducking at once when the delay
 * is exactly zero.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	[System.Serializable]
	public class DuckingSettings
	{
		public DuckingType duckingEffect;
		public float DuckingDelay;
	}
}
