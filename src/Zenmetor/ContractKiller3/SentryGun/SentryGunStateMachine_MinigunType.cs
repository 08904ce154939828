/*
 * Wires the minigun turret's behaviour into a generic state machine, with one handle per state,
 * all sharing the same model and sound model, and starts it in sleep. An Alerted event turns the
 * gun to its target over one second, and TargetingComplete hands over to the active minigun state.
 * Killed leads to death from sleep, aiming or active, and FinalSequenceState silences the gun from
 * aiming or active. Death and the final sequence have no outgoing transitions, so once entered the
 * gun stays there.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using System;
using System.Collections.Generic;
using StateMachine = Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <see cref="StateMachine"/>
	public class SentryGunStateMachine_MinigunType : StateMachine.IStateMachine, StateMachine.IStateMachineEventTriggerer, StateMachine.IDebugInfo
	{
		private StateMachine.GenericStateMachine _stateMachine;
		private StateMachine.IStateHandle _sleepState;
		private StateMachine.IStateHandle _initialAimingState;
		private StateMachine.IStateHandle _activeState;
		private StateMachine.IStateHandle _deathState;
		private StateMachine.IStateHandle _finalSequenceState;

		public SentryGunStateMachine_MinigunType(ISentryGunModel model, ISentryGunSoundModel soundModel, Func<Vector3> rotationTargeter, Func<Vector3> shootingTargeter, SentryGunRef sgRef, SentryGunWeapon_Base weapon,
			ICoroutineRunner runner)
		{
			_stateMachine = new StateMachine.GenericStateMachine();
			// states
			_sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
			_initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, rotationTargeter, 1f));	// initial acquisition of target - rotation with enabled AI
			// The active state gets both targeters; rotationTargeter is the same one used for the
			// initial turn, while shootingTargeter goes only to this state.
			_activeState = _stateMachine.CreateHandle(new ActiveMinigunState(model, soundModel, _stateMachine, weapon, rotationTargeter, shootingTargeter, sgRef, runner));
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

		/// <summary>
		/// Being an iterator, the list is only built when the state machine enumerates it, so every
		/// handle it uses must already exist, which is why it is passed to Init after all
		/// CreateHandle calls.
		/// </summary>
		private IEnumerable<StateMachine.ITransition> ConstructTransitions()
		{
			yield return new StateMachine.Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_sleepState, _deathState);

			yield return new StateMachine.Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _activeState);
			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
			yield return new StateMachine.Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);

			yield return new StateMachine.Transition<SentryGunEvents.Killed>(_activeState, _deathState);
			yield return new StateMachine.Transition<SentryGunEvents.FinalSequenceState>(_activeState, _finalSequenceState);
		}

		public string DebugInfo { get { return "none"; } }
	}
}
