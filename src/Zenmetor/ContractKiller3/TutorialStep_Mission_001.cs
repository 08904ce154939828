using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The first scripted mission ("tutorial_mission_001").
	/// </summary>
	public class TutorialStep_Mission_001 : TutorialStep_Mission
	{
		public TutorialStep_Mission_001() : base(TutorialData.Step.Mission_001) {}
	}
}
