namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// An item held in the player's Inventory.
    /// </summary>
    public interface IInventoryItem{
    }
}
