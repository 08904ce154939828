namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// An item with an upgrade tree; its power grows with the upgrades bought for it.
    /// </summary>
    public interface IUpgradableRef : IPowerRef{
    }
}
