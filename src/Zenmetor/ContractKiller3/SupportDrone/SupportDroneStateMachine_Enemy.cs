/*
 * Wraps a GenericStateMachine with three states for an enemy-side drone: idle, active and death.
 * The constructor creates a handle for each state object and then initializes the machine in idle
 * with the transition list. Start, Stop and TriggerEvent forward straight to the inner machine,
 * which matches triggered events against the transition event types.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneStateMachine_Enemy : IStateMachine
    {
        GenericStateMachine _stateMachine;
        ISupportDroneControllable _droneControllable;
        IStateHandle _activeState;
        IStateHandle _idleState;
        IStateHandle _deathState;

        public SupportDroneStateMachine_Enemy( ISupportDroneControllable me )
        {
            _stateMachine = new GenericStateMachine();
            _activeState = _stateMachine.CreateHandle( new ActiveState_Enemy( me ) );
            _idleState = _stateMachine.CreateHandle( new IdleState( me ) );
            _deathState = _stateMachine.CreateHandle( new DeathState( me ) );
            // The handles must be assigned before this call because the transitions read the
            // handle fields; idle is the starting state.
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
        /// EnemyAlerted moves idle to active, and Killed moves either idle or active to death; no
        /// transition here leaves death or returns active to idle.
        /// </summary>
        IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<SupportDroneEvents.EnemyAlerted>( _idleState, _activeState );
            yield return new Transition<SupportDroneEvents.Killed>( _idleState, _deathState );
            yield return new Transition<SupportDroneEvents.Killed>( _activeState, _deathState );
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
