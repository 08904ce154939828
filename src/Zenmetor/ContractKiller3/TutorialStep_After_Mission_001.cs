using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Back on the landing screen after the first mission; the store opens now.
	/// </summary>
	public class TutorialStep_After_Mission_001 : TutorialStep_LandingScreen
	{
		public TutorialStep_After_Mission_001() : base(TutorialData.Step.After_Mission_001) {}
	}
}
