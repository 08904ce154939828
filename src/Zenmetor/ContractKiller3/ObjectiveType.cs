namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Objective type.
    /// </summary>
    public enum ObjectiveResult{
        /// <summary>
        /// None means no result yet; the values after CheatWin describe loss or abort outcomes.
        /// </summary>
        None,
        BossKilled,
        AllEnemiesKilled,
        LastNodeReached,
        AllBombsPlanted,
        AllObjectsDestroyed,
        ObjectsDestroyedWithTotalPrice,
        CheatWin,
        Forfeit,
        PlayerDied,
        TimerExpired,
        WrongTargetKilled,
        WrongWayKilled,
        BombExploded,
        WrongObjectDestroyed,
        /// <summary>
        /// Still being played: the same as None.
        /// </summary>
        Incomplete = None,
        /// <summary>
        /// Lost: the player died.
        /// </summary>
        Failed = PlayerDied
    }

    /// <summary>
    /// Names the camera or cutscene sequence shown at an objective's start or end.
    /// </summary>
    public enum ObjectiveFinalSequenceType{
        Intro,
        PVEWin,
        FailByDeath,
        FailByTime,
        BombWin,
        BombFail,
        StealthWin,
        StealthFail,
        Intel,
        BulletCamera,
        PVPWin,
        PVPPreWin,
    }
}
