using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The PvP chapter starts on the landing screen; the tutorial's match is free.
	/// </summary>
	public class TutorialStep_PVP_Map : TutorialStep_LandingScreen
	{
		public TutorialStep_PVP_Map() : base(TutorialData.Step.PVP) {}
	}
}
