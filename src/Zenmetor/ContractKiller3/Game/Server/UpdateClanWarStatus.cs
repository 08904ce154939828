/*
 * Reports the result of a clan war update: no error, clan not found, or a needed resync of
 * leaderboards or slots.
 */
namespace Zenmetor.ContractKiller3.Game.Server{
    public enum UpdateClanWarStatus{
        NO_ERROR,
        CANNOT_FIND_CLAN,
        NEED_SYNC_LEADERBOARDS,
        NEED_SYNC_SLOTS
    }
}
