namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads from the store back to the landing screen through the top board's back button (the
	/// store hides the bottom board).
	/// </summary>
	public class TutorialStep_BackFromStore : TutorialStep_BackButton
	{
		public TutorialStep_BackFromStore()
			: base(typeof(LandingScreen), "LID_TUT_BACK_HOME")
		{
		}
	}
}
