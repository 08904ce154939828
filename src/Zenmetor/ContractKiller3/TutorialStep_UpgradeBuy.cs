namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the upgrades screen: points at the buy button and completes when it is tapped. The tap
	/// buys nothing here; the next saved step buys the upgrade for the player.
	/// </summary>
	public class TutorialStep_UpgradeBuy : TutorialStep
	{
		private object _storedCollidersState;
		private UpgradesScreen _screen;
		private UIWidget _buyButton;
		private bool _buyPressed;

		protected override void OnStart()
		{
			_buyPressed = false;
			_screen = (UpgradesScreen)ScreensManager.Instance.GetCurrentScreen();
			_screen.BuyButtonOverrideHandler = OnBuyPressed;

			_storedCollidersState = TutorialColliders.Disable();
			_buyButton = PointAt(TutorialElements.ItemType.UpgradeBuy, UIWidget.Pivot.TopLeft);
			ShowMessage("LID_TUT_BUY_UPGRADE");
		}

		protected override void OnFinish()
		{
			StopPointing(_buyButton);
			HideMessage();
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			// The handler runs once; it is removed here when the step ends without it.
			if (_screen != null && _screen.BuyButtonOverrideHandler == (System.Action)OnBuyPressed)
				_screen.BuyButtonOverrideHandler = null;
			_screen = null;
			_buyButton = null;
		}

		protected override bool IsComplete()
		{
			return _buyPressed;
		}

		private void OnBuyPressed()
		{
			_buyPressed = true;
		}
	}
}
