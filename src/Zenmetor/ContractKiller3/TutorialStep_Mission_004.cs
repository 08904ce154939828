using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The knife and bomb mission ("tutorial_mission_004").
	/// </summary>
	public class TutorialStep_Mission_004 : TutorialStep_Mission
	{
		public TutorialStep_Mission_004() : base(TutorialData.Step.Mission_004) {}
	}
}
