namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The last step of a scripted mission: waits until the level is over (its result closed) and
	/// then leaves it for the menu itself, which GameplayController leaves to the tutorial while
	/// this step runs (TutorialProps.MissionFinishedByTutorial).
	/// </summary>
	public class TutorialStep_MissionFinish : TutorialStep
		, Message.ISubscriber
		, MessageGame.ISubscriber
	{
		private bool _levelFinished;

		protected override void OnStart()
		{
			_levelFinished = false;
			GameMessenger.Get<MessageGame>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			Env.netflow.EnableExceptionsHandling();
			LevelLoader.LoadMenu();
		}

		protected override void OnCleanup()
		{
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _levelFinished;
		}

		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.LevelFinished)
				_levelFinished = true;
		}
	}
}
