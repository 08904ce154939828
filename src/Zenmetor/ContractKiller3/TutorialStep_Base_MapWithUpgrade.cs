using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Saving this step buys the base upgrade for the player (PlayRulesTutorial); back to the
	/// landing screen.
	/// </summary>
	public class TutorialStep_Base_MapWithUpgrade : TutorialStep_LandingScreen
	{
		public TutorialStep_Base_MapWithUpgrade() : base(TutorialData.Step.BaseWithUpgrade) {}
	}
}
