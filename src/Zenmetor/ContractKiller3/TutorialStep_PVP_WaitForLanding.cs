namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the PvP screen.
	/// </summary>
	public class TutorialStep_PVP_WaitForLanding : TutorialStep_BottomBoardButton
	{
		public TutorialStep_PVP_WaitForLanding()
			: base(TutorialBottomBoard.Button.PVP, typeof(PVPLandingScreen), "LID_TUT_OPEN_PVP")
		{
		}
	}
}
