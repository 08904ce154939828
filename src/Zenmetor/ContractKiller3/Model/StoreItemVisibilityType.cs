namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Where a store item is listed: everywhere, only in the store, or only among the craft items.
    /// </summary>
    public enum StoreItemVisibilityType{
        ALWAYS,
        ONLY_IN_STORE,
        ONLY_IN_CRAFT,
    }
}
