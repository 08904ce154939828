using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The cheat that skips the tutorial up to the supply, base and PvP chapters (TutorialSteps.CheatComplete_BeforePVP).
	/// Saving this step replaces the game state with a cheated one and restarts the game
	/// (PlayTutorial); continued from the saved state, it passes on to the next step at once.
	/// </summary>
	public class TutorialStep_Cheat_BeforePVP : TutorialStep, ITutorialStepSeekOnly
	{
		public TutorialStep_Cheat_BeforePVP() : base(TutorialData.Step.Cheat_BeforePVP) {}

		protected override void OnStart()
		{
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return true;
		}
	}
}
