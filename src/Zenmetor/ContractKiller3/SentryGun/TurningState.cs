/*
 * Turns the turret toward the point the targeter returns at activation, over the given rotation
 * time, and plays the turning sound while it moves. When the rotation ends it raises
 * TargetingComplete on the owning machine, which both state machines map to their shooting state.
 */
using Zenmetor.ContractKiller3.SentryGun;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	class TurningState : StateMachine.IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;
		private StateMachine.IStateMachineEventTriggerer _eventTrigger;
		private Func<Vector3> _targeter;
		private float _rotationTime;

		public TurningState(ISentryGunModel model, ISentryGunSoundModel soundModel, StateMachine.IStateMachineEventTriggerer eventTrigger, Func<Vector3> targeter, float rotationTime)
		{
			_model = model;
			_soundModel = soundModel;
			_eventTrigger = eventTrigger;
			_targeter = targeter;
			_rotationTime = rotationTime;
		}

		public void Activate()
		{
			_model.StartIdle();
			_model.Rotate(_targeter(), _rotationTime,
				// start turning sound
				() => _soundModel.StartTurning(),
				// rotation has finished, let's proceed to the shooting state.
				() =>
				{
					_soundModel.EndTurning();
					_eventTrigger.TriggerEvent(StateMachine.BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
				});
		}

		public void Deactivate()
		{
			// let's stop rotation sound if not yet finished
			_soundModel.EndTurning();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
