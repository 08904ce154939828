using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the running tutorials allow and change in the rest of the game. The main tutorial runs
	/// while Env.tutorial exists; most locks open at the saved step (chapter) that first needs the
	/// feature, counted in the order TutorialStepsList plays the chapters.
	/// </summary>
	public static class TutorialProps
	{
		/// <summary>
		/// The saved steps in play order (TutorialStepsList), which is not the enum's order.
		/// </summary>
		private static readonly TutorialData.Step[] ChaptersInPlayOrder =
		{
			TutorialData.Step.Start,
			TutorialData.Step.Mission_001,
			TutorialData.Step.After_Mission_001,
			TutorialData.Step.After_Mission_001_WithAssault,
			TutorialData.Step.Mission_002,
			TutorialData.Step.After_Mission_002,
			TutorialData.Step.Mission_003,
			TutorialData.Step.After_Mission_003,
			TutorialData.Step.After_Mission_003_WithUpgrade,
			TutorialData.Step.Mission_004,
			TutorialData.Step.Wait_For_Mission_005,
			TutorialData.Step.Mission_005,
			TutorialData.Step.Until_After_Mission_006,
			TutorialData.Step.After_Mission_006,
			TutorialData.Step.Mission_1001,
			TutorialData.Step.WaitForSomeMissions,
			TutorialData.Step.Cheat_BeforePVP,
			TutorialData.Step.Collect,
			TutorialData.Step.Base,
			TutorialData.Step.BaseWithUpgrade,
			TutorialData.Step.PVP,
			TutorialData.Step.Cheat_All,
			TutorialData.Step.Complete,
			TutorialData.Step.Completed,
		};

		/// <summary>
		/// The saved steps during which a scripted tutorial mission is played.
		/// </summary>
		private static readonly TutorialData.Step[] MissionChapters =
		{
			TutorialData.Step.Mission_001,
			TutorialData.Step.Mission_002,
			TutorialData.Step.Mission_003,
			TutorialData.Step.Mission_004,
			TutorialData.Step.Mission_005,
			TutorialData.Step.Mission_1001,
		};

		#region Tutorials in progress

		public static bool InProgress
		{
			get { return Env.tutorial != null; }
		}

		public static bool SupportDroneTutorialInProgress
		{
			get { return Env.supportDroneTutorial != null && Env.supportDroneTutorial.Executing; }
		}

		/// <summary>
		/// Nothing in this game runs the drone crafting tutorial any more (its rules,
		/// PlayRules.CompleteDroneTutorial, are kept for old saves), so it is never in progress.
		/// </summary>
		public static bool DroneTutorialInProgress
		{
			get { return false; }
		}

		public static bool AnyTutorialInProgress
		{
			get { return InProgress || SupportDroneTutorialInProgress || DroneTutorialInProgress; }
		}

		#endregion

		#region Missions

		/// <summary>
		/// The mission is the one the current tutorial step waits to start itself when Play is
		/// pressed on its briefing.
		/// </summary>
		public static bool MissionStartedByTutorial(string missionId)
		{
			return InProgress && TutorialStep_Mission.IsWaitingToStart(missionId);
		}

		/// <summary>
		/// The current step leaves the finished level itself (TutorialStep_MissionFinish).
		/// </summary>
		public static bool MissionFinishedByTutorial
		{
			get { return InProgress && CurrentStepIs(typeof(TutorialStep_MissionFinish)); }
		}

		/// <summary>
		/// The scripted missions have no timer at all.
		/// </summary>
		public static bool DisableMissionTimer
		{
			get { return InScriptedMission; }
		}

		/// <summary>
		/// No mission played during the tutorial can be lost on time.
		/// </summary>
		public static bool IgnoreMissionTimer
		{
			get { return InProgress; }
		}

		/// <summary>
		/// The scripted missions don't use up the player's items.
		/// </summary>
		public static bool IgnoreItemConsuming
		{
			get { return InScriptedMission; }
		}

		public static bool SkipMissionObjectiveAtStart
		{
			get { return InScriptedMission; }
		}

		public static bool HideForfeitInPause
		{
			get { return InScriptedMission; }
		}

		public static bool CanShowBaseOverhelmWarning
		{
			get { return !InProgress; }
		}

		/// <summary>
		/// The map's chapters open when the tutorial first waits for a mission of the second chapter.
		/// </summary>
		public static bool CanUseChapterSelection
		{
			get { return !Before(TutorialData.Step.Until_After_Mission_006); }
		}

		#endregion

		#region Store and upgrades

		public static bool StoreLocked
		{
			get { return Before(TutorialData.Step.After_Mission_001); }
		}

		/// <summary>
		/// Outside the assault purchase the tutorial buys for the player itself, so the currency it
		/// needs is not spent in the store.
		/// </summary>
		public static bool DoNotShowBuyButtons
		{
			get { return InProgress && Chapter != TutorialData.Step.After_Mission_001; }
		}

		public static bool HideWeaponUpgrade
		{
			get { return Before(TutorialData.Step.After_Mission_003); }
		}

		/// <summary>
		/// The tutorial points at the upgrade to select itself.
		/// </summary>
		public static bool SkipAutoselectUpgrade
		{
			get { return InProgress; }
		}

		public static bool BaseUpgradeLockedOnScreen
		{
			get { return Before(TutorialData.Step.Base); }
		}

		public static bool TrapsLocked
		{
			get { return InProgress; }
		}

		public static bool SkinStoreLocked
		{
			get { return InProgress; }
		}

		public static bool BankDisabled
		{
			get { return InProgress; }
		}

		public static bool BlockThirdCurrency
		{
			get { return InProgress; }
		}

		public static bool IgnoreEnergyButton
		{
			get { return InProgress; }
		}

		public static bool CollectSupplyPromotionLocked
		{
			get { return Before(TutorialData.Step.Collect); }
		}

		public static bool EarlyUnlockPromotionLocked
		{
			get { return InProgress; }
		}

		#endregion

		#region Other modes and social

		public static bool PvPLocked
		{
			get { return Before(TutorialData.Step.PVP); }
		}

		/// <summary>
		/// The tutorial's PvP match costs nothing.
		/// </summary>
		public static bool PVPIsFree
		{
			get { return InProgress && Env.play.rules.gameState.TutorialData.PVPIsFree(); }
		}

		public static bool EndlessModeRedirectLocked
		{
			get { return InProgress; }
		}

		public static bool SocialLocked
		{
			get { return InProgress; }
		}

		public static bool FacebookLocked
		{
			get { return InProgress; }
		}

		public static bool ChatLocked
		{
			get { return InProgress; }
		}

		#endregion

		/// <summary>
		/// The saved step of the main tutorial.
		/// </summary>
		private static TutorialData.Step Chapter
		{
			get { return Env.play.rules.gameState.TutorialData.GetCurrentStep(); }
		}

		private static bool InScriptedMission
		{
			get { return InProgress && Array.IndexOf(MissionChapters, Chapter) >= 0; }
		}

		/// <summary>
		/// The main tutorial runs and has not saved the chapter yet.
		/// </summary>
		private static bool Before(TutorialData.Step chapter)
		{
			return InProgress && Array.IndexOf(ChaptersInPlayOrder, Chapter) < Array.IndexOf(ChaptersInPlayOrder, chapter);
		}

		private static bool CurrentStepIs(Type stepType)
		{
			Type current = Env.tutorial.CurrentStepType;
			return current != null && stepType.IsAssignableFrom(current);
		}
	}
}
