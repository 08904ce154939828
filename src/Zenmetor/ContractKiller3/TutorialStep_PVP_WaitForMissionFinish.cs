namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial's PvP match: completes when the level is over; the game goes back to the menu
	/// as after any match.
	/// </summary>
	public class TutorialStep_PVP_WaitForMissionFinish : TutorialStep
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
