namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// Takes the events that drive a state machine: any object, matched by its exact type.
    /// </summary>
    public interface IStateMachineEventTriggerer
    {
        void TriggerEvent(object triggeredEvent);
    }
}
