using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The supply chapter starts on the landing screen.
	/// </summary>
	public class TutorialStep_Collect_Map : TutorialStep_LandingScreen
	{
		public TutorialStep_Collect_Map() : base(TutorialData.Step.Collect) {}
	}
}
