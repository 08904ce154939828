namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A state of a machine, as transitions name it. Its implementation can be set (or replaced)
    /// after the handle is made, before the state is entered.
    /// </summary>
    public interface IStateHandle
    {
        /// <summary>
        /// Returns the handle itself.
        /// </summary>
        IStateHandle SetImplementation(IStateImplementation state);
    }
}
