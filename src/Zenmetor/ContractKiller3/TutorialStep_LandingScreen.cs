using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Brings the player to the landing screen (the main map) and completes once it is open.
	/// </summary>
	public class TutorialStep_LandingScreen : TutorialStep
	{
		private bool _landingScreenOpened;
		private bool _switchPending;

		public TutorialStep_LandingScreen(TutorialData.Step tutorialStep)
			: base(tutorialStep)
		{
		}

		protected TutorialStep_LandingScreen()
		{
		}

		protected override void OnStart()
		{
			_landingScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;

			// Only the menu has screens; outside it (at boot, after a mission) the switch waits for
			// the menu's first screen.
			_switchPending = !ScreensManager.Exists();
			if (_switchPending)
				return;

			if (ScreensManager.Instance.GetCurrentScreen() is LandingScreen)
				_landingScreenOpened = true;
			else
				ScreensManager.Instance.SwitchTo<LandingScreen>();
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
			return _landingScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			if (screen is LandingScreen)
				_landingScreenOpened = true;
			else if (_switchPending)
				DelayedCall.ExecuteOnNextFrame(() => ScreensManager.Instance.SwitchTo<LandingScreen>());
			_switchPending = false;
		}
	}
}
