using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Saving this step buys the weapon upgrade for the player (PlayRulesTutorial).
	/// </summary>
	public class TutorialStep_After_Mission_003_WithUpgrade : TutorialStep_CampaignScreen
	{
		public TutorialStep_After_Mission_003_WithUpgrade() : base(TutorialData.Step.After_Mission_003_WithUpgrade) {}
	}
}
