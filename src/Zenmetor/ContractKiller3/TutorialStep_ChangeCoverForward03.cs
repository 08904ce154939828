namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: move forward to the cover after that.
	/// </summary>
	public class TutorialStep_ChangeCoverForward03 : TutorialStep_ChangeCover
	{
		public TutorialStep_ChangeCoverForward03()
			: base("LID_TUT_CHANGE_COVER_FORWARD", TutorialElements.ItemType.ForwardButton)
		{
		}
	}
}
