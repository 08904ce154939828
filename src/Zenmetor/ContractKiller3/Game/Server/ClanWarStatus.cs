/*
 * Marks a clan war as either started or ended.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum ClanWarStatus{
        Started,
        Ended,
    }
}
