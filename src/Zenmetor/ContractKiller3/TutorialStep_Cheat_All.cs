using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The cheat that skips the whole tutorial (TutorialSteps.CheatComplete_All).
	/// Saving this step replaces the game state with a cheated one and restarts the game
	/// (PlayTutorial); continued from the saved state, it passes on to the next step at once.
	/// </summary>
	public class TutorialStep_Cheat_All : TutorialStep, ITutorialStepSeekOnly
	{
		public TutorialStep_Cheat_All() : base(TutorialData.Step.Cheat_All) {}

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
