namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the hint on the cover button and completes when the player takes cover.
	/// </summary>
	public class TutorialStep_TapCoverButton : TutorialStep_InMission
		, MessageInput.ISubscriber
	{
		public TutorialStep_TapCoverButton()
			: base("LID_TUT_TAP_COVER", TutorialElements.ItemType.CoverButton, UIWidget.Pivot.TopRight)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageInput>().Subscribe(this);
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (inputType == MessageInput.Type.Crouch && pressed)
				Done();
		}
	}
}
