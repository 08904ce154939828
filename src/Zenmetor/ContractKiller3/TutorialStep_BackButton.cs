using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads back to a screen through the top board's back button, which the steps before may
	/// have turned off.
	/// </summary>
	public class TutorialStep_BackButton : TutorialStep_WaitForScreen
	{
		private UIWidget _backButton;

		public TutorialStep_BackButton(Type screenType, string messageId)
			: base(screenType, messageId)
		{
		}

		protected override void PointToTheWay()
		{
			TopBoard topBoard = ScreensManager.Instance.TopBoard;
			topBoard.SetBackButtonEnabled(true);
			topBoard.SetBackAction(ScreensManager.Instance.GoBack);
			_backButton = UnlockAndPointAt(topBoard.BackButton, UIWidget.Pivot.BottomRight);
		}

		protected override void StopPointingToTheWay()
		{
			StopPointing(_backButton);
			_backButton = null;
		}
	}
}
