namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the swiping hands and completes when the player turns the camera.
	/// </summary>
	public class TutorialStep_ShowHands : TutorialStep_InMission
		, MessagePlayerControllCamera.ISubscriber
	{
		public TutorialStep_ShowHands()
			: base("LID_TUT_LOOK_AROUND")
		{
		}

		protected override void OnStart()
		{
			base.OnStart();

			if (hud != null && hud.Hands != null)
				hud.Hands.Show();
		}

		protected override void OnFinish()
		{
			if (hud != null && hud.Hands != null)
				hud.Hands.Hide();

			base.OnFinish();
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessagePlayerControllCamera>().Subscribe(this);
		}

		public void OnPlayerControllCamera(bool controlled)
		{
			if (controlled)
				Done();
		}
	}
}
