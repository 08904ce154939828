using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A transition out of FromState on an event of exactly MessageType. MessageHandler gets the
    /// event and returns the state to go to, or null to stay.
    /// </summary>
    public interface ITransition
    {
        IStateHandle FromState { get; }

        Type MessageType { get; }

        Func<object, IStateHandle> MessageHandler { get; }
    }
}
