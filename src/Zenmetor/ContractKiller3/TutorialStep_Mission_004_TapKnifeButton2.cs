namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 004: take the knife again.
	/// </summary>
	public class TutorialStep_Mission_004_TapKnifeButton2 : TutorialStep_TapElement
	{
		public TutorialStep_Mission_004_TapKnifeButton2()
			: base("LID_TUT_TAP_KNIFE", TutorialElements.ItemType.KnifeButton, UIWidget.Pivot.TopRight)
		{
		}
	}
}
