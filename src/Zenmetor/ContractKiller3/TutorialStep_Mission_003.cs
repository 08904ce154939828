using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The third scripted mission ("tutorial_mission_003").
	/// </summary>
	public class TutorialStep_Mission_003 : TutorialStep_Mission
	{
		public TutorialStep_Mission_003() : base(TutorialData.Step.Mission_003) {}
	}
}
