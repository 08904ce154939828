namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Points at a movement button and completes when the player has reached the next cover.
	/// </summary>
	public abstract class TutorialStep_ChangeCover : TutorialStep_InMission
		, MessagePlayerNodeChangeFinished.ISubscriber
	{
		protected TutorialStep_ChangeCover(string messageId, TutorialElements.ItemType button)
			: base(messageId, button, UIWidget.Pivot.TopLeft)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		public void OnPlayerNodeChangeFinished(PlayerNode targetNode)
		{
			Done();
		}
	}
}
