/*
 * Builds the rocket turret's state machine, which adds a separate turning state between shots:
 * sleep, a one-second initial aim, turning with the configured rotation_time, firing through
 * RocketShotState, death, and the silent final sequence. After the initial aim the gun alternates
 * between firing and turning. TargetingComplete leads from either turning state into firing, and
 * NeedsRetargeting, raised by the firing state after a lost target, sends it back to turning. All
 * states share one targetGetter, so turning and firing aim at whatever point it returns when each
 * of them reads it.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using StateMachine = Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <see cref="StateMachine"/>
	public class SentryGunStateMachine_RocketType : StateMachine.IStateMachine, StateMachine.IStateMachineEventTriggerer, StateMachine.IDebugInfo
	{
		private StateMachine.GenericStateMachine _stateMachine;
		private StateMachine.IStateHandle _sleepState;
		private StateMachine.IStateHandle _initialAimingState;
		private StateMachine.IStateHandle _turningState;
		private StateMachine.IStateHandle _firingState;
		private StateMachine.IStateHandle _deathState;
		private StateMachine.IStateHandle _finalSequenceState;

		public SentryGunStateMachine_RocketType(ISentryGunModel model, ISentryGunSoundModel soundModel, Func<Vector3> targetGetter, SentryGunRef sgRef, SentryGunWeapon_Base weapon,
			ICoroutineRunner runner)
		{
			_stateMachine = new StateMachine.GenericStateMachine();
			// states
			_sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
			_initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, 1f));	// initial acquisition of target - rotation with enabled AI
			// This uses the same state class as the initial aim but with sgRef.rotation_time, so
			// retargeting turns can be slower or faster than the fixed one-second first turn.
			_turningState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, sgRef.rotation_time));
			// The firing state raises its events on _stateMachine itself, which is how it leaves
			// for turning.
			_firingState = _stateMachine.CreateHandle(new RocketShotState(model, soundModel, _stateMachine, runner, targetGetter, weapon, sgRef));
			_deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
			_finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));

			// create the state machine
			_stateMachine.Init(_sleepState, ConstructTransitions());
		}

		/// <see cref="StateMachine.IStateMachine"/>
		public void Start()
		{
			_stateMachine.Start();
		}

		/// <see cref="StateMachine.IStateMachine"/>
		public void Stop()
		{
			_stateMachine.Stop();
		}

		/// <see cref="StateMachine.IStateMachineEventTriggerer"/>
		public void TriggerEvent(object triggeredEvent)
		{
			_stateMachine.TriggerEvent(triggeredEvent);
		}

		private IEnumerable<StateMachine.ITransition> ConstructTransitions()
		{
			yield return new StateMachine.Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_sleepState, _deathState);

			yield return new StateMachine.Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _firingState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
			yield return new StateMachine.Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);

			yield return new StateMachine.Transition<SentryGunEvents.TargetingComplete>(_turningState, _firingState);
			// Losing the target mid-turn leads back to the turning state itself rather than out of
			// it.
			yield return new StateMachine.Transition<SentryGunEvents.LostTarget>(_turningState, _turningState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_turningState, _deathState);
			yield return new StateMachine.Transition<SentryGunEvents.FinalSequenceState>(_turningState, _finalSequenceState);

			yield return new StateMachine.Transition<SentryGunEvents.NeedsRetargeting>(_firingState, _turningState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_firingState, _deathState);
			yield return new StateMachine.Transition<SentryGunEvents.FinalSequenceState>(_firingState, _finalSequenceState);
		}

		public string DebugInfo { get { return "none"; } }
	}
}
