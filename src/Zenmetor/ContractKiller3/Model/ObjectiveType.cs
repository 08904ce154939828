namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Primary objective of a mission.
    /// </summary>
    public enum ObjectiveType{
        KillAll,
        KillBoss,
        KillBossOnly,
        KillMinionsThenBoss,
        KillBossThenMinions,
        KillBossWithHeadshot,
        PlantBomb,
        DestroyObject,
        StealthSneak,
    }
}
