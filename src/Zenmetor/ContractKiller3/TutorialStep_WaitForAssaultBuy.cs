using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// In the store: selects the tutorial's assault weapon and completes when its SC buy button is
	/// tapped. The tap buys nothing here; the next saved step buys the weapon for the player.
	/// </summary>
	public class TutorialStep_WaitForAssaultBuy : TutorialStep
	{
		private object _storedCollidersState;
		private StoreScreen _store;
		private UIWidget _buyButton;
		private bool _buyPressed;

		protected override void OnStart()
		{
			_buyPressed = false;
			_storedCollidersState = TutorialColliders.Disable();

			_store = (StoreScreen)ScreensManager.Instance.GetCurrentScreen();
			_store.Select(PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference));
			_store.SetSCBuyOverride(OnBuyPressed);

			ShowMessage("LID_TUT_BUY_ASSAULT");
			// The buy buttons of the selected weapon are made on the selection; they are pointed
			// at on the next frame.
			DelayedCall.ExecuteOnNextFrame(PointAtBuyButton);
		}

		protected override void OnFinish()
		{
			StopPointing(_buyButton);
			HideMessage();
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			if (_store != null)
				_store.SetSCBuyOverride(null);
			_store = null;
			_buyButton = null;
		}

		protected override bool IsComplete()
		{
			return _buyPressed;
		}

		private void PointAtBuyButton()
		{
			if (_store != null && !_buyPressed)
				_buyButton = PointAt(TutorialElements.ItemType.SCBuy, UIWidget.Pivot.TopLeft);
		}

		private void OnBuyPressed()
		{
			_buyPressed = true;
		}
	}
}
