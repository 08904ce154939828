/*
 * Builds a four-state drone AI on a GenericStateMachine, with the minigun active state as its
 * active state. The drone begins in sleep. Alerted wakes it into the active state, and Killed from
 * sleep or active sends it to death. FinalSequenceState from active sends it to the shutup state.
 * Start, Stop and TriggerEvent only forward to the inner machine.
 */
using System.Collections.Generic;

using StateMachine = Zenmetor.ContractKiller3.StateMachine;


namespace Zenmetor.ContractKiller3.Drone
{
	public class DroneStateMachine_MinigunType : StateMachine.IStateMachine, StateMachine.IStateMachineEventTriggerer, StateMachine.IDebugInfo
	{
		StateMachine.GenericStateMachine _stateMachine;

		IDroneAIControllable _droneControllable;

		StateMachine.IStateHandle _sleepState;
		StateMachine.IStateHandle _activeState; 
		StateMachine.IStateHandle _deathState;
		StateMachine.IStateHandle _finalSequenceState;

		public DroneStateMachine_MinigunType(IDroneAIControllable me)
		{
			_stateMachine = new StateMachine.GenericStateMachine();
			
			_sleepState = _stateMachine.CreateHandle(new SleepState(me));
			_activeState = _stateMachine.CreateHandle(new ActiveMinigunState(me));
			_deathState = _stateMachine.CreateHandle(new DeathState(me)); 
			_finalSequenceState = _stateMachine.CreateHandle(new ShutupState(me)); 
			// The handles must exist before Init runs, because the transition iterator reads them
			// lazily when Init or the machine enumerates it.
			_stateMachine.Init(_sleepState, ConstructTransitions());
		}

		public void Start()
		{
			_stateMachine.Start();
		}

		public void Stop()
		{
			_stateMachine.Stop();
		}

		public void TriggerEvent(object triggeredEvent)
		{
			_stateMachine.TriggerEvent(triggeredEvent);
		}

		IEnumerable<StateMachine.ITransition> ConstructTransitions()
		{
			//From sleep
			yield return new StateMachine.Transition<DroneEvents.Alerted>(_sleepState, _activeState);
			yield return new StateMachine.Transition<DroneEvents.Killed>(_sleepState, _deathState);

			//From Active
			yield return new StateMachine.Transition<DroneEvents.Killed>(_activeState, _deathState);
			// Death and shutup have no outgoing transition here, so once entered the drone stays
			// in that state.
			yield return new StateMachine.Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState); 
		}

		public string DebugInfo { get { return "none"; } }
	}
}
