namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// An item that can be added to the inventory again even when the player already has it.
    /// </summary>
    public interface IAlwaysAddableRef{
    }
}
