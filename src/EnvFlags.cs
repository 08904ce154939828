/// <summary>
/// Bit flags for environment and session state; each of the sixteen members is a distinct power of
/// two, so values combine with bitwise OR.
/// </summary>
[System.Flags]
public enum EnvFlags {
    UsesOfflineProxy = 1,
    SkipDCP = 2,
    SkipTutorial = 4,
    PlayStateLoaded = 8,
    HasValidServerTime = 16,
    SessionStarted = 32,
    ZenmetorOnConnectionEstablished = 64,
    EnvRunning = 128,
    GameServicesStarted = 256,
    UseEmbededReference = 512,
    SaveProgressionInOfflineBuild = 1024,
    GameplayRunning = 2048,
    SkipDLC = 4096,
    GameStarted = 8192,
    GameAfterSoftRestart = 16384,
    /// <summary>
    /// Highest flag is 1 &lt;&lt; 15, so every combination fits in the low sixteen bits.
    /// </summary>
    CktvActive = 32768
}
