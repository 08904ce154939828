namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the campaign screen for the third mission.
	/// </summary>
	public class TutorialStep_After_Mission_002_Finish : TutorialStep_BottomBoardButton
	{
		public TutorialStep_After_Mission_002_Finish()
			: base(TutorialBottomBoard.Button.Campaign, typeof(PVECampaignScreen), "LID_TUT_TO_CAMPAIGN")
		{
		}
	}
}
