/*
 * Effect for delayed sounds: each Play creates a timed instance, places it, schedules its start,
 * and disposes it right away. Disposing releases its reference and queues it for OnDestroy at the
 * configuration's next cleanup.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class SampleEffectTimed : SampleEffect
	{
		public SampleEffectTimed(SampleEffectConfiguration configuration) : base(configuration)
		{
		}

		public override void Play(Vector3 position)
		{
			using (ISoundEffectInstance instance = new SampleEffectInstanceTimed(_configuration))
			{
				instance.position = position;
				instance.Play();
			}
		}

		public override ISoundEffectInstance SpawnInstance()
		{
			return new SampleEffectInstanceTimed(_configuration);
		}
	}
}
