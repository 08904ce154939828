using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial of a new game: waits until the menu is up, so the first mission can be led to.
	/// </summary>
	public class TutorialStep_Start : TutorialStep
	{
		public TutorialStep_Start() : base(TutorialData.Step.Start) {}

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
			return ScreensManager.Exists();
		}
	}
}
