using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the campaign screen after the third mission, where the next briefing leads to the weapon
	/// upgrades.
	/// </summary>
	public class TutorialStep_After_Mission_003 : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_003() : base(TutorialData.Step.After_Mission_003) {}
	}
}
