namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 004: move forward to the bomb's place.
	/// </summary>
	public class TutorialStep_Mission_004_ChangeCoverForward : TutorialStep_ChangeCover
	{
		public TutorialStep_Mission_004_ChangeCoverForward()
			: base("LID_TUT_CHANGE_COVER_FORWARD", TutorialElements.ItemType.ForwardButton)
		{
		}
	}
}
