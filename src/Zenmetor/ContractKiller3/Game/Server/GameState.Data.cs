using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The saved state of the player: what the server (or the offline proxy) sends with
	/// Cmd_load/Cmd_startSession and what the rules change. It is stored, compared
	/// (StateComparator) and cloned through JSONCodec, so every value is a public field, kept by
	/// name: renaming one breaks saved states (GameStateVersioning converts older ones).
	/// GameStateFactory.CreateEmpty gives every field its starting value.
	/// </summary>
	[Serializable]
	public class GameState
	{
		/// <summary>
		/// The version of the data (GameStateVersioning.VERSION_*).
		/// </summary>
		public string version;

		public string nickname;
		public bool nicknameChanged;

		public InventoryData Inventory = new InventoryData();
		public PlayerData PlayerData = new PlayerData();
		public TutorialData TutorialData = new TutorialData();
		public GameSettingsData gameSettingsData = new GameSettingsData();
		public IAPRewardsData IAPRewards = new IAPRewardsData();

		/// <summary>
		/// The timers of the items that take time (endless upgradables, offers, shields...).
		/// </summary>
		public List<WatchdogItem> WatchdogItems = new List<WatchdogItem>();

		#region Missions

		/// <summary>
		/// The mission started and not finished yet; null when none.
		/// </summary>
		public string ActiveMissionID;
		public string LastPlayedMissionID;
		public List<string> doubleRewardCVAMissions = new List<string>();
		public bool isFullEngergyCVAViewed;

		#endregion

		#region PvP

		/// <summary>
		/// The duel started and not finished yet; null when none.
		/// </summary>
		public DuelData ActiveDuelData;
		public ChallengeDuelData ActiveChallengeDuelData;
		/// <summary>
		/// The bot the current duel is played against; empty when the opponent is a player.
		/// </summary>
		public string PvPBot;
		public bool IsDuelAllIn;
		/// <summary>
		/// Arena points.
		/// </summary>
		public int AP;
		public int pvpWinPoints;
		public int bracketEventPoints;
		public int consecutiveWins;
		public int consecutiveWinsRegularPVP;
		public int loseCount;
		public int consecutivePvpFinds;
		public BragData BragData = new BragData();
		public List<RevengedMailData> RevengedMails = new List<RevengedMailData>();
		public List<RevengedMailData> ChallengeRevengedMails = new List<RevengedMailData>();

		/// <summary>
		/// Trap id to the level of its slot.
		/// </summary>
		public Dictionary<string, int> trapLevels = new Dictionary<string, int>();

		#endregion

		#region Endless mode

		public string endlessModeLeaderboard;
		public long endlessModeHiScore;
		/// <summary>
		/// Floor to the best score reached from it.
		/// </summary>
		public Dictionary<int, long> endlessModeHiScorePerFloor = new Dictionary<int, long>();
		public int endlessModeFloorFromLastCheckpoint;
		public long endlessModeScoreFromLastCheckpoint;
		public DateTime endlessModeCheckpointPassageTime;
		public int endlessModeCurrentRewardIndex;

		#endregion

		#region Clans

		public long contribExp;
		public long contributedToday;
		public int dailyLimitResetsCount;
		public DateTime lastContributionTime;
		public DateTime lastClanLeaveTime;
		public DateTime lastPushNotificationTime;

		#endregion

		#region Tutorials, rewards and social

		public bool DroneTutorialCompleted;
		public bool SupportDroneTutorialCompleted;
		public bool RatedOrDenied;
		public bool PushNotificationsPrized;
		public List<string> facebookIDs = new List<string>();

		/// <summary>
		/// When the subscription first gave hard currency; null before that.
		/// </summary>
		public DateTime? SubsStartHcAddTime;
		public int SubsHcTotalAmount;

		#endregion

		/// <summary>
		/// When the client last sent a request to the server.
		/// </summary>
		public DateTime lastRequestTime;
	}
}
