using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player plays on alone until the mission stored under "tutorial_mission_006" in the play
	/// reference is completed; completes back in the menu.
	/// </summary>
	public class TutorialStep_Until_After_Mission_006 : TutorialStep
	{
		private const string MISSION_PARAM = "tutorial_mission_006";

		private string _missionId;

		public TutorialStep_Until_After_Mission_006() : base(TutorialData.Step.Until_After_Mission_006) {}

		protected override void OnStart()
		{
			_missionId = RefUtils.GetString(Env.play.reference, MISSION_PARAM);
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return ScreensManager.Exists() && Env.play.rules.IsMissionCompleted(_missionId);
		}
	}
}
