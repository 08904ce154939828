using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads from the weapon upgrades back to the campaign screen through the top board's back
	/// button, which the upgrade steps had turned off.
	/// </summary>
	public class TutorialStep_BackFromWeaponUpgrade : TutorialStep_WaitForScreen
	{
		private UIWidget _backButton;

		public TutorialStep_BackFromWeaponUpgrade()
			: base(typeof(PVECampaignScreen), "LID_TUT_BACK_TO_CAMPAIGN")
		{
		}

		protected override void PointToTheWay()
		{
			TopBoard topBoard = ScreensManager.Instance.TopBoard;
			topBoard.SetBackButtonEnabled(true);
			topBoard.SetBackAction(ScreensManager.Instance.GoBack);

			foreach (Collider collider in topBoard.BackButton.GetComponentsInChildren<Collider>(true))
				collider.enabled = true;

			_backButton = topBoard.BackButton.GetComponentInChildren<UIWidget>();
			PointAt(_backButton, UIWidget.Pivot.BottomRight);
		}

		protected override void StopPointingToTheWay()
		{
			StopPointing(_backButton);
			_backButton = null;
		}
	}
}
