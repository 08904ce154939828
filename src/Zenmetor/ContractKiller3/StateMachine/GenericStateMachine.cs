/*
 * Runs a finite state machine whose states are handles made by CreateHandle, each wrapping an
 * IStateImplementation. Init builds a lookup from handle to message type to transition function,
 * Start activates the initial state, TriggerEvent passes each message to the current state and
 * then follows a matching transition, and Stop deactivates the current state. Calls must go
 * CreateHandle, then Init once, then Start before any TriggerEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine
{
    public class GenericStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        private class GenericStateHandle : IStateHandle
        {
            /// <summary>
            /// Static, so IDs count up across every handle of every machine: the first handle gets
            /// 0, the next 1.
            /// </summary>
            private static int _lastID;
            
            public int ID { get; private set; }
            public IStateImplementation actualState { get; private set; }
            
            public GenericStateHandle()
            {
                ID = _lastID++;
            }
            
            public IStateHandle SetImplementation(IStateImplementation state)
            {
                actualState = state;
                return this;
            }
        }

        private bool _started;
        private GenericStateHandle _initialState;
        private GenericStateHandle _currentState;
        /// <summary>
        /// Outer keys are handles compared by reference; inner keys are exact message types.
        /// </summary>
        private Dictionary<IStateHandle, Dictionary<Type, Func<object, IStateHandle>>> _transitionsMap;
        /// <summary>
        /// The inner map for the current state, or null when that state has no outgoing
        /// transitions.
        /// </summary>
        private Dictionary<Type, Func<object, IStateHandle>> _currentStateTransitions;
        
	    public IStateHandle CreateHandle(IStateImplementation impl)
	    {
            GenericStateHandle h = new GenericStateHandle();
            return h.SetImplementation(impl);
	    }

        public void Init(IStateHandle initialState, IEnumerable<ITransition> transitionsMap) 
        {
            // Init can run only once per machine; a second call throws even with valid arguments.
            if (_initialState != null)
            {
                throw new InvalidOperationException("State machine already initialized");
            }

            if (initialState == null) throw new ArgumentNullException("initialState");
            if (transitionsMap == null) throw new ArgumentNullException("transitionsMap");
            
            if (!(initialState is GenericStateHandle))
            {
                throw new ArgumentException("only handlers obtained via CreateHandle are supported as initial state");
            }
            _initialState = initialState as GenericStateHandle;
            _transitionsMap = new Dictionary<IStateHandle, Dictionary<Type, Func<object, IStateHandle>>>();
            
            foreach (var transition in transitionsMap)
            {
                // A handle of another type makes this cast give null, which fails the check below.
                var handle = transition.FromState as GenericStateHandle;
                if (!(handle is GenericStateHandle))
                {
                    throw new ArgumentException("only handlers obtained via CreateHandle are supported in the transition map");
                }
                
                Dictionary<Type, Func<object, IStateHandle>> typeMap = null;
                if (!_transitionsMap.TryGetValue(handle, out typeMap))
                {
                    typeMap = new Dictionary<Type, Func<object, IStateHandle>>();
                    _transitionsMap.Add(handle, typeMap);
                }
                
                // Dictionary.Add throws on a second transition for the same state and message
                // type.
                typeMap.Add(transition.MessageType, transition.MessageHandler);
            }
        }
        
        public void Start()
        {
            if (_started)
            {
                throw new InvalidOperationException("The machine is already started");
            }
            
            if (_initialState == null)
            {
                throw new ArgumentNullException("not initialized, call Init");
            }

            _started = true;
            SetCurrentState(_initialState);
        }
        
        public void Stop()
        {
            if (!_started)
            {
                throw new InvalidOperationException("Cannot stop machine that is not started");
            }
            
            if (_currentState != null)
            {
                var st = _currentState;
                _currentState = null;
                st.actualState.Deactivate();
            }
            
            // Start may be called again later; it reactivates the initial state, not the state
            // that was current at Stop.
            _started = false;
        }
        
        public void TriggerEvent(object message)
        {
            if (!_started)
            {
                throw new InvalidOperationException("Cannot trigger event on an unstarted state machine.");
            }
            
            // The current state sees every message before any transition, so it also handles the
            // event that causes it to be left.
            _currentState.actualState.OnEvent(message);
            
            Func<object, IStateHandle> handler = null;
            if (_currentStateTransitions != null)
            {
                // The lookup uses the exact runtime type, so a transition registered for a base
                // class does not fire for a subclass message.
                _currentStateTransitions.TryGetValue(message.GetType(), out handler);
            }
            
            if (handler != null)
            {
                var newState = handler(message);
                // A handler returning null leaves the machine in its current state.
                if (newState != null)
                {
                    SetCurrentState(newState);
                }
            }
        }

        private void SetCurrentState(IStateHandle state) 
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            if (!(state is GenericStateHandle))
            {
                throw new ArgumentException("only state handlers obtained with CreateHandle are supported");
            }
            if ((state as GenericStateHandle).actualState == null) 
            {
                throw new ArgumentException("attempting to activate state handler that has no implementation set");
            }
            // _currentState is cleared before Deactivate runs, so DebugInfo reports <null>
            // meanwhile; a transition to the same handle still deactivates and then reactivates
            // it.
            if (_currentState != null) 
            {
                _currentStateTransitions = null;
                var st = _currentState;
                _currentState = null;
				st.actualState.Deactivate();
            }
            _currentState = state as GenericStateHandle;
            _currentStateTransitions = null;
            
            // Leaves _currentStateTransitions null when the state has no entry, so later events
            // still reach OnEvent but cause no transition.
            _transitionsMap.TryGetValue(_currentState, out _currentStateTransitions);
            
            _currentState.actualState.Activate();
        }

        public string DebugInfo
        {
            get
            {
                if (_currentState == null)
                {
                    return "<null>";
                }
                else 
				{
					// Prefers the state's own debug text; otherwise reports "t:" followed by the
					// implementation's type name.
					if (_currentState.actualState is IDebugInfo) 
					{
						return (_currentState.actualState as IDebugInfo).DebugInfo;
					}
					else 
					{
						if (_currentState.actualState != null)
						{
							return string.Format("t:{0}", _currentState.actualState.GetType().Name);
						}
						else
						{
							return "<null state>";
						}
					}
                }
            }
        }
    }
}
