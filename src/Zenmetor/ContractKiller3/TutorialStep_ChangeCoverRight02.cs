namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: move to the cover on the right.
	/// </summary>
	public class TutorialStep_ChangeCoverRight02 : TutorialStep_ChangeCover
	{
		public TutorialStep_ChangeCoverRight02()
			: base("LID_TUT_CHANGE_COVER_RIGHT", TutorialElements.ItemType.RightButton)
		{
		}
	}
}
