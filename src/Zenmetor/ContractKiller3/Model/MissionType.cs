namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Kind of a mission; the reference names it in MissionRef.mission_type and has one
    /// MissionTypeRef per member, keyed by the member name. MissionRef keeps a list indexed by the
    /// member values, so they run from 0 with no gaps.
    /// </summary>
    public enum MissionType{
        Normal,
        story,
        boss,
        trial,
        challenge,
        endless,
        pvp,
        open,
    }
}
