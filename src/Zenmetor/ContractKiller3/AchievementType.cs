namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Game events an achievement counts; AchievementRef.type names one.
    /// </summary>
    public enum AchievementType{
        CompleteTutorial,
        KillWithHeadshot,
        CompleteContract,
        CompleteChallenge,
        WinPVP,
        GainLevel,
        KillBoss,
    }
}
