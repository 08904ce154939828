/*
 * Names event kinds: PvP, PvP bracket and clan wars season.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum EventType{
        PVPEvent,
        PVPBracketEvent,
        ClanWarsSeasonEvent,
    }
}
