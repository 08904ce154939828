/*
 * Instance variant that delays its start by delayBeforePlay. The source is claimed and ducking
 * invoked at Play, while the start goes through a second scheduler that Stop and OnDestroy clear
 * along with the ducking one.
 */
using UnityEngine;


namespace Zenmetor.SoundManager.Internals
{
	public class SampleEffectInstanceTimed : SampleEffectInstance
	{
		ScheduledAction _sheduler = new ScheduledAction();

		public SampleEffectInstanceTimed(SampleEffectConfiguration configuration)
			: base(configuration)
		{ }

		public override void Play()
		{
			if (source == null)
				return;

			if (_configuration.duckingSettings.duckingEffect == DuckingType.Ducking)
			{
				InvokeDucking();
			}
			
			_sheduler.Schedule(_configuration.timingSettings.delayBeforePlay, PlayImplementation, null);
		}
		
		public override void Stop()
		{
			_sheduler.Schedule(0, null, null);
			base.Stop();
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();	
			_sheduler.Schedule(0, null, null);
		}
	}
}
