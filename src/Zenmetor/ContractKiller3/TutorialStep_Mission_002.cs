using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The second scripted mission ("tutorial_mission_002").
	/// </summary>
	public class TutorialStep_Mission_002 : TutorialStep_Mission
	{
		public TutorialStep_Mission_002() : base(TutorialData.Step.Mission_002) {}
	}
}
