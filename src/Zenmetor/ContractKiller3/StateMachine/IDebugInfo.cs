namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// A text describing the current state, for debugging.
    /// </summary>
    public interface IDebugInfo
    {
        string DebugInfo { get; }
    }
}
