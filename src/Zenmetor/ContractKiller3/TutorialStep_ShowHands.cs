using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the swiping hands and completes when the player turns the camera (the protagonist's
	/// look, which the HUD's swipe turns).
	/// </summary>
	public class TutorialStep_ShowHands : TutorialStep_InMission
	{
		private Quaternion _look;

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
			_look = Look;
		}

		protected override bool IsComplete()
		{
			return base.IsComplete() || Look != _look;
		}

		private static Quaternion Look
		{
			get { return GameplayController.PlayerController.Protagonist.aimingBehaviour.lookOrientation; }
		}
	}
}
