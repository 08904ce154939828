/*
 * Lists the server attributes that can be addressed, such as registration, inventory, score and
 * PvP data.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum Attribute
    {
        Registered,
        ActiveLeaderboards,
        Base,
        Inventory,
        Notifications,
        Score,
        PlayerData,
        pvpRating,
        pvpEvent
    }
}
