using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player plays on alone until he has completed the number of missions stored under
	/// "tutorial_some_missions" in the play reference (DEFAULT_MISSIONS_COUNT when it is not
	/// there); completes back in the menu.
	/// </summary>
	public class TutorialStep_WaitForSomeMissions : TutorialStep
	{
		private const string MISSIONS_COUNT_PARAM = "tutorial_some_missions";
		private const int DEFAULT_MISSIONS_COUNT = 8;

		private int _missionsCount;

		public TutorialStep_WaitForSomeMissions() : base(TutorialData.Step.WaitForSomeMissions) {}

		protected override void OnStart()
		{
			_missionsCount = RefUtils.GetIntOrDefault(Env.play.reference, MISSIONS_COUNT_PARAM, DEFAULT_MISSIONS_COUNT);
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return ScreensManager.Exists() && Env.play.rules.gameState.PlayerData.CompletedMissions_02.Count >= _missionsCount;
		}
	}
}
