using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to a screen through a tutorial element of the screen shown now.
	/// </summary>
	public class TutorialStep_ElementButton : TutorialStep_WaitForScreen
	{
		private readonly TutorialElements.ItemType _element;
		private readonly UIWidget.Pivot _arrowPivot;

		private UIWidget _pointedWidget;

		public TutorialStep_ElementButton(TutorialElements.ItemType element, UIWidget.Pivot arrowPivot, Type screenType, string messageId)
			: base(screenType, messageId)
		{
			_element = element;
			_arrowPivot = arrowPivot;
		}

		protected override void PointToTheWay()
		{
			_pointedWidget = PointAt(_element, _arrowPivot);
		}

		protected override void StopPointingToTheWay()
		{
			StopPointing(_pointedWidget);
			_pointedWidget = null;
		}
	}
}
