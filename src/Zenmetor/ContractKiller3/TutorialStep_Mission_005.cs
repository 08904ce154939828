using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The rocket mission ("tutorial_mission_005"), which the player starts from its briefing
	/// (TutorialStep_Wait_For_Mission_005).
	/// </summary>
	public class TutorialStep_Mission_005 : TutorialStep_Mission
	{
		public TutorialStep_Mission_005() : base(TutorialData.Step.Mission_005) {}
	}
}
