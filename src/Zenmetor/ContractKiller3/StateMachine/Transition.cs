using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
	public class Transition<TConcreteEvent> : ITransition where TConcreteEvent : class 
	{
		private IStateHandle _stateHandle;
		private Type _messageType;
		private Func<object, IStateHandle> _handler;
		
		/// <summary>
		/// Define a dynamic transition from one state to another given a concrete event type.
		/// </summary>
		/// <param name="stateHandle">The origin state</param>
		/// <param name="handler">
		/// A method that returns an IStateHandle handler for state to make the transition to.
		/// If the method returns null, the transition will effectively do nothing.
		/// </param>
		public Transition(IStateHandle stateHandle, Func<TConcreteEvent, IStateHandle> handler)
		{
			_stateHandle = stateHandle;
			// The exact event type is the lookup key, so a transition registered for a base type
			// never fires for its subclasses.
			_messageType = typeof(TConcreteEvent);
			// The handler gets the message cast with "as". Because lookup is by exact type, the
			// cast never yields null for a matched event.
			_handler = msg => handler(msg as TConcreteEvent);
		}
		
		/// <summary>
		/// Define a static transition from one state to another given a concrete event type.
		/// </summary>
		/// <param name="stateHandle">The origin state</param>
		/// <param name="toState">The state to transition to</param>
		public Transition(IStateHandle stateHandle, IStateHandle toState)
		{
			_stateHandle = stateHandle;
			_messageType = typeof(TConcreteEvent);
			// This handler ignores the message and always returns the same fixed target state.
			_handler = _ => toState;
		}
		
		public IStateHandle FromState { get { return _stateHandle; } }
		public Type MessageType { get { return _messageType; } }
		public Func<object, IStateHandle> MessageHandler { get { return _handler; } }
	}
}
