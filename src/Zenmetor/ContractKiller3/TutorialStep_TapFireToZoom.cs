namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the hint on the fire button and completes when the player has zoomed in.
	/// </summary>
	public class TutorialStep_TapFireToZoom : TutorialStep_InMission
		, MessageViewChangeFinished.ISubscriber
	{
		public TutorialStep_TapFireToZoom()
			: base("LID_TUT_TAP_FIRE_TO_ZOOM", TutorialElements.ItemType.ZoomButton, UIWidget.Pivot.TopLeft)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
		}

		public void OnViewChangeFinished(ViewType viewType)
		{
			if (viewType == ViewType.FirstPersonZooming)
				Done();
		}
	}
}
