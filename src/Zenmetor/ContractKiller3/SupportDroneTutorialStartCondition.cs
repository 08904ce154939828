/*
 * Decides each frame whether the support drone tutorial may begin. Update first accumulates menu
 * time, which resets to zero whenever ScreensManager is absent. It then recomputes Succeed from
 * scratch, so Succeed can flip back to false. Every check must pass: no other tutorial in
 * progress, a menu present for more than MIN_TIME_IN_MENU seconds, no dialogs, screen switching
 * enabled, the campaign screen not reorganizing, the required mission completed and the chat panel
 * closed.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStartCondition
	{
		private const float MIN_TIME_IN_MENU = 2f;
		private const string REQUIRED_MISSION_PARAM_NAME = "support_drone_mission";

		private bool _succeed;

		public bool Succeed { get; private set; }

		private float _timeInMenu;

		public void Init()
		{			
		}

		public void Update()
		{
			UpdateTimeInMenu();
			Succeed = CanStart();
		}

		public void Destroy()
		{
		}
	
		private void UpdateTimeInMenu()
		{
			if (HaveMenu())
				_timeInMenu += UnityEngine.Time.deltaTime;
			else
				_timeInMenu = 0f;
		}

		private bool CanStart()
		{
			if (TutorialProps.InProgress) 
				return false;

			// Checked before the ScreensManager.Instance lookups below, which assume a menu
			// exists.
			if (!HaveMenu()) 
				return false;

			if (!HaveEnoughTimeInMenu()) 
				return false;

			if (HaveAnyDialogs()) 
				return false;

			if (ScreenSwitchLocked()) 
				return false;

			if (OnCampaignScreenAndItAnimates()) 
				return false;

			if (!RequiredMissionCompleted()) 
				return false;

			if (ChatPanelOpened())
				return false;

			return true;
		}

		private bool HaveMenu()
		{
			return ScreensManager.Exists();
		}

		private bool HaveEnoughTimeInMenu()
		{
			return _timeInMenu > MIN_TIME_IN_MENU;
		}

		private bool ScreenSwitchLocked()
		{
			return !ScreensManager.Instance.IsSwitchEnabled;
		}

		private bool HaveAnyDialogs()
		{
			return Singleton.Instance.AreAnyDialogs();
		}

		private bool OnCampaignScreenAndItAnimates()
		{
			PVECampaignScreen campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			return campaignScreen && campaignScreen.IsReorganizing;
		}

		private bool RequiredMissionCompleted()
		{
			// The mission id is read from the play reference under a fixed parameter name on every
			// check.
			string missionId = RefUtils.GetString(Env.play.reference, REQUIRED_MISSION_PARAM_NAME);
			return Env.play.rules.IsMissionCompleted(missionId);
		}

		private bool ChatPanelOpened()
		{
			return Env.chat.IsPanelOpened();
		}
	}
}
