/*
 * Builds the top-level behaviour machine for one AI unit. The constructor wraps each high-level
 * state object in a handle from a single GenericStateMachine and picks the war variant from the
 * unit's behaviour type. It then initialises the machine in peace with the transition list below.
 * Start, Stop and TriggerEvent are passed straight to the inner machine, so a caller constructs
 * it, starts it, then feeds events. Each transition is keyed by an event type and a source handle,
 * and the shut-up and undefined handles appear only as targets.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.StateMachine.States;
using Zenmetor.ContractKiller3.Utility;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.StateMachine
{
    public class AIUnitStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        GenericStateMachine _stateMachine;
        IStateHandle _peaceState;
        IStateHandle _highAlertState;
        IStateHandle _lowAlertState;
        IStateHandle _warState;
        IStateHandle _undefinedState;
        IStateHandle _shutUpState;
  

        public AIUnitStateMachine(IAIControllable me)
        {
            _stateMachine = new GenericStateMachine();

            _peaceState = _stateMachine.CreateHandle(new PeaceState(me));
            _highAlertState = _stateMachine.CreateHandle(new HighAlertState(me));
            _lowAlertState = _stateMachine.CreateHandle(new LowAlertState(me));
            _shutUpState = _stateMachine.CreateHandle(new ShutUpState(me));
            // Juggernaut units get WarStateJG in place of WarState. Every transition below refers
            // to _warState, so this choice changes the war behaviour without touching the
            // transition table.
            if (me.settings.behaviour_type == AIBehaviourType.juggernaut)
            {
                _warState = _stateMachine.CreateHandle(new WarStateJG(me));
            }
            else
            {
                _warState = _stateMachine.CreateHandle(new WarState(me));
            }
            _undefinedState = _stateMachine.CreateHandle(new War_UndefinedSituation(me));

            // All handles are assigned before this call, because ConstructTransitions reads the
            // handle fields when it is enumerated. Peace is the starting state.
            _stateMachine.Init(_peaceState, ConstructTransitions());
        }


        IEnumerable<ITransition> ConstructTransitions()
        {
           yield return new Transition<TookDamage>(_peaceState, _highAlertState);
           yield return new Transition<SpottedEnemy>(_peaceState, _highAlertState);
           // JustBorn carries its own target choice: warStateRequested set to true returns the war
           // handle, and false (its default) returns null instead of a handle.
           yield return new Transition<JustBorn>(_peaceState, 
                                                 evt => { if(evt.warStateRequested)
                                                              return _warState;
                                                          else
                                                              return null;
                                                        });
           yield return new Transition<FinalSequenceStared>(_peaceState, _shutUpState);
           yield return new Transition<HeardLoudSound>(_peaceState,_lowAlertState);
           yield return new Transition<SpottedCorpse>(_peaceState, _lowAlertState);
           yield return new Transition<AlertedByOthers>(_peaceState, _lowAlertState);
            
           yield return new Transition<TookDamage>(_lowAlertState, _highAlertState);
           yield return new Transition<AlertProcessed>(_lowAlertState, _warState);
           yield return new Transition<FinalSequenceStared>(_lowAlertState, _shutUpState);

           yield return new Transition<AlertProcessed>(_highAlertState, _warState);
           yield return new Transition<FinalSequenceStared>(_highAlertState, _shutUpState);
         
           yield return new Transition<FinalSequenceStared>(_warState, _shutUpState);

           // Peace, both alert states and war can fall into the undefined state, but shut-up
           // cannot. Nothing in this list leads out of shut-up or undefined.
           yield return new Transition<UndefinedSituationEncountered>(_peaceState, _undefinedState);
           yield return new Transition<UndefinedSituationEncountered>(_highAlertState, _undefinedState);
           yield return new Transition<UndefinedSituationEncountered>(_lowAlertState, _undefinedState);
           yield return new Transition<UndefinedSituationEncountered>(_warState, _undefinedState); 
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

        public string DebugInfo
        {
            get{ return _stateMachine.DebugInfo;}
        }
    }
}
