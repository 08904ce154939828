namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Mission outcome a one time offer is shown after; LoseAny matches every way of losing.
    /// </summary>
    public enum MissionResultType{
        Any,
        Win,
        LoseAny,
        LoseDeath,
        LoseForfeit,
        LoseTime,
    }
}
