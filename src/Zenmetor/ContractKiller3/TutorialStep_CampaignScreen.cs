using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Brings the player to the campaign screen and completes once it is open. Subclasses build on
	/// the screen (CampaignScreenOpened) and usually wait for more.
	/// </summary>
	public class TutorialStep_CampaignScreen : TutorialStep
	{
		private bool _campaignScreenOpened;
		private bool _switchPending;

		public TutorialStep_CampaignScreen(TutorialData.Step tutorialStep)
			: base(tutorialStep)
		{
		}

		protected override void OnStart()
		{
			_campaignScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;

			// Only the menu has screens; outside it (at boot, after a mission) the switch waits for
			// the menu's first screen.
			_switchPending = !ScreensManager.Exists();
			if (_switchPending)
				return;

			PVECampaignScreen campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			if (campaignScreen != null)
				OnScreenOpened(campaignScreen);
			else
				ScreensManager.Instance.SwitchTo<PVECampaignScreen>();
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _campaignScreenOpened;
		}

		protected virtual void CampaignScreenOpened(PVECampaignScreen screen)
		{
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
			if (campaignScreen != null)
			{
				_campaignScreenOpened = true;
				CampaignScreenOpened(campaignScreen);
			}
			else if (_switchPending)
			{
				DelayedCall.ExecuteOnNextFrame(() => ScreensManager.Instance.SwitchTo<PVECampaignScreen>());
			}
			_switchPending = false;
		}
	}
}
