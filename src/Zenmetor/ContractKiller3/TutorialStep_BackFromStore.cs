namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads from the store back to the landing screen.
	/// </summary>
	public class TutorialStep_BackFromStore : TutorialStep_BottomBoardButton
	{
		public TutorialStep_BackFromStore()
			: base(TutorialBottomBoard.Button.Home, typeof(LandingScreen), "LID_TUT_BACK_HOME")
		{
		}
	}
}
