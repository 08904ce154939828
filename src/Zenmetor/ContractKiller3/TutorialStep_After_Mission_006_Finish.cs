namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads to the campaign screen for the first mission of the next chapter.
	/// </summary>
	public class TutorialStep_After_Mission_006_Finish : TutorialStep_BottomBoardButton
	{
		public TutorialStep_After_Mission_006_Finish()
			: base(TutorialBottomBoard.Button.Campaign, typeof(PVECampaignScreen), "LID_TUT_TO_CAMPAIGN")
		{
		}
	}
}
