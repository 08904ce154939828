/*
 * Builds a four-state drone AI on a GenericStateMachine, with the kamikaze active state as its
 * active state. The drone starts asleep. An Alerted event moves it to the active state, and a
 * Killed event from sleep or active moves it to death. A FinalSequenceState event from active
 * moves it to the shutup state. Start, Stop and TriggerEvent pass straight through to the inner
 * machine.
 */
using System.Collections.Generic;

using StateMachine = Zenmetor.ContractKiller3.StateMachine;


namespace Zenmetor.ContractKiller3.Drone
{
	public class DroneStateMachine_KamikazeType : StateMachine.IStateMachine, StateMachine.IStateMachineEventTriggerer, StateMachine.IDebugInfo
	{
		StateMachine.GenericStateMachine _stateMachine;

		IDroneAIControllable _droneControllable;

		StateMachine.IStateHandle _sleepState;
		StateMachine.IStateHandle _activeState;
		StateMachine.IStateHandle _deathState;
		StateMachine.IStateHandle _finalSequenceState;

		public DroneStateMachine_KamikazeType(IDroneAIControllable me)
		{
			_stateMachine = new StateMachine.GenericStateMachine();
			
			_sleepState = _stateMachine.CreateHandle(new SleepState(me));
			_activeState = _stateMachine.CreateHandle(new ActiveKamikazeState(me));
			_deathState = _stateMachine.CreateHandle(new DeathState(me)); 
			_finalSequenceState = _stateMachine.CreateHandle(new ShutupState(me)); 
			// All four handles are assigned before Init because ConstructTransitions is a lazy
			// iterator that reads these fields only when it is enumerated.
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
			// None of these transitions leaves the death or shutup state, so either one ends this
			// machine's flow.
			yield return new StateMachine.Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState); 
		}

		public string DebugInfo { get { return "none"; } }
	}
}
