/*
 * Drives a rocket turret's firing cycle as a state. Activate starts a coroutine on the shared
 * runner that loops spin-up, a delayed single shot at the aimed point, and a random pause.
 * Deactivate stops the sounds, announces the end of aiming if a cycle was still aiming, and stops
 * every coroutine on that runner. OnEvent only records a lost target, and the loop and the shot
 * callback turn that flag into a NeedsRetargeting event, which the rocket state machine maps to
 * its turning state.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// State when turret (sentry gun) shoots with RPG or missile launcher
	/// </summary>
	class RocketShotState : StateMachine.IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private StateMachine.IStateMachineEventTriggerer _eventTrigger;
		private SentryGunWeapon_Base _weapon;
		private Func<Vector3> _targeter;
		ICoroutineRunner _runner;
		private SentryGunRef _ref;
		private bool _aiming = false;
		bool _needRetargeting = false;

		public RocketShotState(ISentryGunModel model, ISentryGunSoundModel soundModel, StateMachine.IStateMachineEventTriggerer eventTrigger,
			ICoroutineRunner runner, Func<Vector3> targeter, SentryGunWeapon_Base weapon, SentryGunRef sgRef)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_runner = runner;
			_weapon = weapon;
			_targeter = targeter;
			_ref = sgRef;
		}

		public void Activate()
		{
			_needRetargeting = false;
			_runner.StartCoroutine(ShotCoroutine());
		}

		private IEnumerator ShotCoroutine()
		{
			// The target point is read once when the coroutine starts, so every shot of this
			// activation goes to that point.
			var targetPoint = _targeter();
			while (true)
			{
				if (_needRetargeting)
				{
					_eventTrigger.TriggerEvent(StateMachine.BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
					yield return null;
				}
				bool doShot = false;
				bool first = true;
				_aiming = true;
				_soundModel.SpinUp();
				GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, targetPoint);
				// The model calls this back, and first limits the steady-spin start to the first
				// call. doShot stays false until spinup_time has passed, so the rocket only leaves
				// on a callback after that wait.
				_model.StartShoot(0.5f, () =>
				{
					if (first)
					{
						_soundModel.StartSteadySpin();
						first = false;
					}
					if (doShot)
					{
						doShot = false;
						_weapon.MakeShotToTarget(targetPoint, 1f);
						_soundModel.StopSteadySpin();
						_soundModel.SpinDown();
						_model.StartIdle();
						_aiming = false;
						GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
						if (_needRetargeting)
							_eventTrigger.TriggerEvent(StateMachine.BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
					}
				});
				yield return new WaitForSeconds(_ref.spinup_time);
				doShot = true;
				// Example: a spinup_time of 1 and an interval range of 2 to 4 start the next
				// aiming cycle 3 to 5 seconds after the last one began.
				var nextShotInterval = UnityEngine.Random.Range(_ref.shooting_interval_min, _ref.shooting_interval_max);
				yield return new WaitForSeconds(nextShotInterval);
			}
		}

		public void Deactivate()
		{
			_soundModel.StopSteadySpin();
			_soundModel.SpinDown();
			if (_aiming)
				GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
			_runner.StopAllCoroutines();
			_aiming = false;
			_needRetargeting = false;
		}

		public void OnEvent(object triggeredEvent)
		{
			if (triggeredEvent is SentryGunEvents.LostTarget)
			{
				_needRetargeting = true;
			}
		}
	}
}
