namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// What a state does: Activate when the machine enters it, Deactivate when it leaves it, and
    /// OnEvent for every event triggered while it is the current state.
    /// </summary>
    public interface IStateImplementation
    {
        void Activate();

        void Deactivate();

        void OnEvent(object triggeredEvent);
    }
}
