using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Saves the end of the tutorial; the last step, it passes at once.
	/// </summary>
	public class TutorialStep_Completed : TutorialStep
	{
		public TutorialStep_Completed() : base(TutorialData.Step.Completed) {}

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
