namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An Interim step during a scripted mission: shows its message and points at its HUD button
	/// (if it has them) and completes when the subclass has seen the player do it (Done). Should the
	/// mission end first, the rest of the mission's steps are skipped and the level is left as
	/// usual.
	/// </summary>
	public abstract class TutorialStep_InMission : TutorialStep
		, Message.ISubscriber
		, MessageGame.ISubscriber
	{
		private readonly string _messageId;
		private readonly TutorialElements.ItemType _button;
		private readonly bool _hasButton;
		private readonly UIWidget.Pivot _arrowPivot;

		private UIWidget _pointedButton;
		private bool _done;

		protected TutorialStep_InMission(string messageId)
		{
			_messageId = messageId;
		}

		protected TutorialStep_InMission(string messageId, TutorialElements.ItemType button, UIWidget.Pivot arrowPivot)
		{
			_messageId = messageId;
			_button = button;
			_hasButton = true;
			_arrowPivot = arrowPivot;
		}

		protected override void OnStart()
		{
			_done = false;

			GameMessenger.Get<MessageGame>().Subscribe(this);
			SubscribeToAction();

			if (_messageId != null)
				ShowMessage(_messageId);
			if (_hasButton)
				_pointedButton = PointAt(_button, _arrowPivot);
		}

		protected override void OnFinish()
		{
			StopPointing(_pointedButton);
			_pointedButton = null;
			HideMessage();

			// A skipped step gets no Cleanup, so it unsubscribes here too.
			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override void OnCleanup()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override bool IsComplete()
		{
			return _done;
		}

		/// <summary>
		/// Subscribes to the messages that tell the step the player did what it asks.
		/// </summary>
		protected abstract void SubscribeToAction();

		protected void Done()
		{
			_done = true;
		}

		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.GameplayFinished && !_done)
				SkipToTheNextChapter();
		}
	}
}
