using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Back on the landing screen after the second mission.
	/// </summary>
	public class TutorialStep_After_Mission_002 : TutorialStep_LandingScreen
	{
		public TutorialStep_After_Mission_002() : base(TutorialData.Step.After_Mission_002) {}
	}
}
