using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Saving this step buys the assault weapon for the player (PlayRulesTutorial).
	/// </summary>
	public class TutorialStep_After_Mission_001_WithAssault : TutorialStep_LandingScreen
	{
		public TutorialStep_After_Mission_001_WithAssault() : base(TutorialData.Step.After_Mission_001_WithAssault) {}
	}
}
