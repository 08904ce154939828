/*
 * On the landing screen, this turns off the tutorial colliders, points at the supply with a
 * message, and completes once the screen's one-time collect action fires.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the landing screen: points at the supply and completes when the player collects it.
	/// </summary>
	public class TutorialStep_Collect_WaitForButton : TutorialStep
	{
		private object _storedCollidersState;
		private LandingScreen _screen;
		private UIWidget _collectButton;
		private bool _collected;

		protected override void OnStart()
		{
			_collected = false;
			// Finish restores this saved state, and PointAt then unlocks only the supply's
			// colliders.
			_storedCollidersState = TutorialColliders.Disable();

			_screen = (LandingScreen)ScreensManager.Instance.GetCurrentScreen();
			_screen.SetOneTimeCollectAction(OnCollected);

			_collectButton = PointAt(TutorialElements.ItemType.Collect, UIWidget.Pivot.TopLeft);
			ShowMessage("LID_TUT_COLLECT_SUPPLY");
		}

		protected override void OnFinish()
		{
			StopPointing(_collectButton);
			HideMessage();
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			// If the supply was not collected, the one-time action is cleared so that a later
			// collect cannot reach this step after cleanup.
			if (_screen != null && !_collected)
				_screen.SetOneTimeCollectAction(null);
			_screen = null;
			_collectButton = null;
		}

		protected override bool IsComplete()
		{
			return _collected;
		}

		private void OnCollected()
		{
			_collected = true;
		}
	}
}
