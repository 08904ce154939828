/*
 * Highlights one bottom-board button and aims the tutorial arrow above it, then removes the focus
 * and hides the arrow when told to stop pointing.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to a screen through a button of the bottom board.
	/// </summary>
	public class TutorialStep_BottomBoardButton : TutorialStep_WaitForScreen
	{
		private readonly TutorialBottomBoard.Button _button;

		public TutorialStep_BottomBoardButton(TutorialBottomBoard.Button button, Type screenType, string messageId)
			: base(screenType, messageId)
		{
			_button = button;
		}

		protected override void PointToTheWay()
		{
			TutorialBottomBoard.SetButtonFocus(_button, true);
			// The button gets focus instead of blinking, and the arrow is anchored at the widget's
			// top pivot.
			TutorialArrow.Instance.PointAt(TutorialBottomBoard.GetButtonWidget(_button), UIWidget.Pivot.Top);
		}

		protected override void StopPointingToTheWay()
		{
			TutorialBottomBoard.SetButtonFocus(_button, false);
			TutorialArrow.Instance.Hide();
		}
	}
}
