namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: move forward to the next cover.
	/// </summary>
	public class TutorialStep_ChangeCoverForward02 : TutorialStep_ChangeCover
	{
		public TutorialStep_ChangeCoverForward02()
			: base("LID_TUT_CHANGE_COVER_FORWARD", TutorialElements.ItemType.ForwardButton)
		{
		}
	}
}
