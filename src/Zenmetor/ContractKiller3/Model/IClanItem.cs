namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// An item that belongs to the clan inventory rather than the player's.
    /// </summary>
    public interface IClanItem{
    }
}
