namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// On the opponent's screen: points at the attack button and completes when the match's
	/// gameplay starts.
	/// </summary>
	public class TutorialStep_PVP_WaitForAttack : TutorialStep
		, Message.ISubscriber
		, MessageGame.ISubscriber
	{
		private object _storedCollidersState;
		private UIWidget _attackButton;
		private bool _gameplayStarted;

		protected override void OnStart()
		{
			_gameplayStarted = false;
			GameMessenger.Get<MessageGame>().Subscribe(this);

			_storedCollidersState = TutorialColliders.Disable();
			_attackButton = PointAt(TutorialElements.ItemType.PVPAttack, UIWidget.Pivot.TopLeft);
			ShowMessage("LID_TUT_ATTACK");
		}

		protected override void OnFinish()
		{
			StopPointing(_attackButton);
			HideMessage();
			// The menu's colliders are gone with the menu by now; Restore skips them.
			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
			_attackButton = null;
		}

		protected override bool IsComplete()
		{
			return _gameplayStarted;
		}

		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.GameplayStarted)
			{
				_gameplayStarted = true;
				// The arrow and the blinking belonged to the menu, which is gone.
				_attackButton = null;
			}
		}
	}
}
