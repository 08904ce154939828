namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Which mission level an enemy unit takes its own level from.
    /// </summary>
    public enum UpgradableType{
        ai,
        sentry_gun,
        explosives,
    }
}
