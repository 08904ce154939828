using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The first mission after the first chapter ("tutorial_mission_1001").
	/// </summary>
	public class TutorialStep_Mission_1001 : TutorialStep_Mission
	{
		public TutorialStep_Mission_1001() : base(TutorialData.Step.Mission_1001) {}
	}
}
