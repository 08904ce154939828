using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Back on the landing screen once mission 006 is done.
	/// </summary>
	public class TutorialStep_After_Mission_006 : TutorialStep_LandingScreen
	{
		public TutorialStep_After_Mission_006() : base(TutorialData.Step.After_Mission_006) {}
	}
}
