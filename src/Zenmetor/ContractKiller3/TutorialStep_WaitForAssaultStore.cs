using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the store, where the assault weapon is bought, through the landing screen's empty
	/// assault slot, which opens the store on the assault category (the bottom board's store button
	/// opens the categories).
	/// </summary>
	public class TutorialStep_WaitForAssaultStore : TutorialStep_WaitForScreen
	{
		private UIWidget _slot;

		public TutorialStep_WaitForAssaultStore()
			: base(typeof(StoreScreen), "LID_TUT_OPEN_STORE")
		{
		}

		protected override void PointToTheWay()
		{
			LandingScreen landing = (LandingScreen)ScreensManager.Instance.GetCurrentScreen();
			WeaponPlateEmpty slot = (WeaponPlateEmpty)landing.WeaponPanel.GetPlateForType(WeaponType.Assault);
			slot.SetEnabled();
			_slot = slot.GetComponentInChildren<UIWidget>();
			PointAt(_slot, UIWidget.Pivot.Top);
		}

		protected override void StopPointingToTheWay()
		{
			StopPointing(_slot);
			_slot = null;
		}
	}
}
