using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The base chapter starts on the landing screen.
	/// </summary>
	public class TutorialStep_Base_Map : TutorialStep_LandingScreen
	{
		public TutorialStep_Base_Map() : base(TutorialData.Step.Base) {}
	}
}
