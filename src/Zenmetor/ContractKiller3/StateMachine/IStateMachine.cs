namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A state machine: Start enters the initial state, Stop leaves the current one.
    /// </summary>
    public interface IStateMachine : IStateMachineEventTriggerer
    {
        void Start();

        void Stop();
    }
}
