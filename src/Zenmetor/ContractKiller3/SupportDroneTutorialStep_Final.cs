namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Ends the support drone tutorial: the drone goes back to its state from before the tutorial,
	/// and the tutorial's result (the equipped and fused weapon) is applied by completing the
	/// tutorial on the server. Completes when the server has confirmed.
	/// </summary>
	public class SupportDroneTutorialStep_Final : TutorialStep
	{
		protected override void OnStart()
		{
			Env.supportDroneTutorial.RestoreDroneState();
			Env.play.CompleteSupportDroneTutorial();
		}

		protected override void OnFinish()
		{
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return Env.play.rules.gameState.SupportDroneTutorialCompleted;
		}
	}
}
