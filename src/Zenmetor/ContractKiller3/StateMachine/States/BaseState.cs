/*
 * Base for high-level states that each run their own inner GenericStateMachine. Activation starts
 * the inner machine and deactivation stops it. Events are forwarded to it unless a subclass
 * overrides OnEvent.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public abstract class BaseState : IStateImplementation, IDebugInfo
    {

        private GenericStateMachine _innerStateMachine;

        public BaseState(IAIControllable me)
        {
            // me is set before the abstract hooks below, because they are called from this
            // constructor and subclasses use me inside them.
            this.me = me;
            _innerStateMachine = new GenericStateMachine();

            // Subclasses store their handles in fields here, and ConstructTransitions reads those
            // fields, so this call has to come first.
            IStateHandle initialState = ConstructStatesAndReturnInitial(_innerStateMachine.CreateHandle);

            _innerStateMachine.Init(initialState, ConstructTransitions());
        }

        public abstract IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator);

        public abstract IEnumerable<ITransition> ConstructTransitions();


        public void Activate()
        {
            _innerStateMachine.Start();
        }

        public void Deactivate()
        {
            _innerStateMachine.Stop();
        }

        public virtual void OnEvent(object triggeredEvent)
        {//by default events handling is delegated to inner state machine
            _innerStateMachine.TriggerEvent(triggeredEvent);
        }

        protected IAIControllable me { get; private set; }

        public string DebugInfo
        {
            get { return string.Format("{0}\n{1}",GetType().Name, _innerStateMachine.DebugInfo);}
        }
    }
}
