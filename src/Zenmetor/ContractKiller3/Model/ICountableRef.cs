namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// An item kept in the inventory as a count under its id.
    /// </summary>
    public interface ICountableRef{
    }
}
