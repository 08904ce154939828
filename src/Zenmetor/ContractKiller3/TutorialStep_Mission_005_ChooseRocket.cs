namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 005: take the rocket launcher.
	/// </summary>
	public class TutorialStep_Mission_005_ChooseRocket : TutorialStep_TapElement
	{
		public TutorialStep_Mission_005_ChooseRocket()
			: base("LID_TUT_CHOOSE_ROCKET", TutorialElements.ItemType.RocketButton, UIWidget.Pivot.TopRight)
		{
		}
	}
}
