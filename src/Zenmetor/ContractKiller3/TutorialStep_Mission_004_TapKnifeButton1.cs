/*
 * Mission 004 step: points at the knife button with the tap-knife message and completes once that
 * button is tapped.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 004: take the knife.
	/// </summary>
	public class TutorialStep_Mission_004_TapKnifeButton1 : TutorialStep_TapElement
	{
		public TutorialStep_Mission_004_TapKnifeButton1()
			: base("LID_TUT_TAP_KNIFE", TutorialElements.ItemType.KnifeButton, UIWidget.Pivot.TopRight)
		{
		}
	}
}
