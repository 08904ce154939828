using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial is done: on the landing screen the achievement is counted.
	/// </summary>
	public class TutorialStep_Complete : TutorialStep_LandingScreen
	{
		public TutorialStep_Complete() : base(TutorialData.Step.Complete) {}

		protected override void OnFinish()
		{
			base.OnFinish();
			Env.achievements.Process(AchievementType.CompleteTutorial);
		}
	}
}
