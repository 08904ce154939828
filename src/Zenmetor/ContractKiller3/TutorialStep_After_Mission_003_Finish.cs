namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Makes sure the campaign screen is open for the fourth mission.
	/// </summary>
	public class TutorialStep_After_Mission_003_Finish : TutorialStep_BottomBoardButton
	{
		public TutorialStep_After_Mission_003_Finish()
			: base(TutorialBottomBoard.Button.Campaign, typeof(PVECampaignScreen), "LID_TUT_TO_CAMPAIGN")
		{
		}
	}
}
