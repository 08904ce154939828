using Services;

/// <summary>
/// The services of the big reference cycle: created at boot in the order their StartUps need, the ones that read
/// the reference or the game state only once both are loaded (StartGame).
/// </summary>
public static partial class Env
{
	public static Services.Crittercism crittercism;
	public static ServerTime serverTime;
	public static PlayTime playTime;
	public static QualitySettingsService qualitySettings;
	public static ResourcesManager resourcesManager;
	public static GameAnalytics gameAnalytics;
	public static Achievements achievements;
	public static Play play;
	public static StaticData staticData;
	public static SupplyCollector supplyCollector;
	public static RewardEvents rewardEvents;
	public static IAPs iaps;
	public static Services.HelpShift helpShift;
	public static FreeItems freeItems;
	public static Services.DoMobVideo doMobVideo;
	public static Services.Fyber fyber;
	public static RateMe rateMe;
	public static Services.Adjust adjust;
}
