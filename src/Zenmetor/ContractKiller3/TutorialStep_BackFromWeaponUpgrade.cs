namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Leads from the weapon upgrades back to the campaign screen through the top board's back
	/// button, which the upgrade steps had turned off.
	/// </summary>
	public class TutorialStep_BackFromWeaponUpgrade : TutorialStep_BackButton
	{
		public TutorialStep_BackFromWeaponUpgrade()
			: base(typeof(PVECampaignScreen), "LID_TUT_BACK_TO_CAMPAIGN")
		{
		}
	}
}
