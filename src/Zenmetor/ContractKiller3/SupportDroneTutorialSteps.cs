/*
 * Two minimal steps: one that never completes, and a landing-screen step typed Interim.
 */
namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_Empty : TutorialStep
	{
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
			// Never true, so TutorialSteps cannot advance past this step through completion.
			return false;
		}
	}

	public class SupportDroneTutorialStep_LandingScreen : TutorialStep_LandingScreen
	{
		public SupportDroneTutorialStep_LandingScreen()
			: base(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.Interim)
		{
		}
	}
}
