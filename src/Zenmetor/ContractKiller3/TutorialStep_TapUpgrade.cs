namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the upgrades screen: points at the plate of the tutorial's upgrade and completes when the
	/// player has selected it. Only that plate can be tapped meanwhile.
	/// </summary>
	public abstract class TutorialStep_TapUpgrade : TutorialStep
	{
		private object _storedCollidersState;
		private UpgradesScreen _screen;
		private TreeNodePlate _plate;
		private UIWidget _plateWidget;

		/// <summary>
		/// The id of the upgrade to select.
		/// </summary>
		protected abstract string UpgradeId { get; }

		protected override void OnStart()
		{
			_screen = (UpgradesScreen)ScreensManager.Instance.GetCurrentScreen();
			_storedCollidersState = TutorialColliders.Disable();
			ShowMessage("LID_TUT_SELECT_UPGRADE");
			TryToPointAtPlate();
		}

		protected override void OnFinish()
		{
			StopPointing(_plateWidget);
			HideMessage();
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			_screen = null;
			_plate = null;
			_plateWidget = null;
		}

		protected override bool IsComplete()
		{
			// The screen may build its plates after it opened.
			if (_plate == null)
				TryToPointAtPlate();

			return _plate != null && _plate.Selected;
		}

		private void TryToPointAtPlate()
		{
			_plate = _screen.GetPlateForUpgradeId(UpgradeId);
			if (_plate == null)
				return;

			_plateWidget = UnlockAndPointAt(_plate.gameObject, UIWidget.Pivot.BottomRight);
		}
	}
}
