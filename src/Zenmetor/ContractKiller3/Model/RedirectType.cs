namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Where the fuse screen sends the player to get more of an item: campaign, PvP or the deals.
    /// </summary>
    public enum RedirectType{
        PVE,
        PVP,
        DEALS,
    }
}
