/*
 * Wraps a GenericStateMachine with idle, active and final-sequence states for the player's drone.
 * The constructor creates a handle for each state object and then initializes the machine in idle
 * with the transition list. Start, Stop and TriggerEvent forward straight to the inner machine,
 * which matches triggered events against the transition types below.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneStateMachine_Player : IStateMachine
    {
        GenericStateMachine _stateMachine;
        ISupportDroneControllable _droneControllable;
        IStateHandle _activeState;
        IStateHandle _idleState;
        IStateHandle _finalSequenceState;

        public SupportDroneStateMachine_Player( ISupportDroneControllable me )
        {
            _stateMachine = new GenericStateMachine();
            _activeState = _stateMachine.CreateHandle( new ActiveState_Player( me ) );
            _idleState = _stateMachine.CreateHandle( new IdleState( me ) );
            _finalSequenceState = _stateMachine.CreateHandle( new ShutupState( me ) );
            _stateMachine.Init( _idleState, ConstructTransitions() );
        }

        public void Start()
        {
            _stateMachine.Start();
        }

        public void Stop()
        {
            _stateMachine.Stop();
        }

        public void TriggerEvent( object triggeredEvent )
        {
            _stateMachine.TriggerEvent( triggeredEvent );
        }

        /// <summary>
        /// EnemyAlerted switches idle to active and AllEnemiesKilled switches back, so the drone
        /// can cycle between them; FinalSequenceState from either one enters the final-sequence
        /// state, and no transition here leads out of it.
        /// </summary>
        IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<SupportDroneEvents.EnemyAlerted>( _idleState, _activeState );
            yield return new Transition<SupportDroneEvents.AllEnemiesKilled>( _activeState, _idleState );
            yield return new Transition<SupportDroneEvents.FinalSequenceState>( _activeState, _finalSequenceState );
            yield return new Transition<SupportDroneEvents.FinalSequenceState>( _idleState, _finalSequenceState );
        }

        public string DebugInfo
        {
            get
            {
                return "none";
            }
        }
    }
}
