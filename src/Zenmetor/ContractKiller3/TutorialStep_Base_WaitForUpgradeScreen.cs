namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Among the base categories: leads to the base's upgrades through the base plate.
	/// </summary>
	public class TutorialStep_Base_WaitForUpgradeScreen : TutorialStep_WaitForScreen
	{
		private UIWidget _basePlate;

		public TutorialStep_Base_WaitForUpgradeScreen()
			: base(typeof(UpgradesScreen), "LID_TUT_OPEN_BASE_UPGRADES")
		{
		}

		protected override void PointToTheWay()
		{
			BaseCategoriesScreen screen = (BaseCategoriesScreen)ScreensManager.Instance.GetCurrentScreen();
			_basePlate = UnlockAndPointAt(screen.BasePlate.gameObject, UIWidget.Pivot.TopRight);
		}

		protected override void StopPointingToTheWay()
		{
			StopPointing(_basePlate);
			_basePlate = null;
		}
	}
}
