using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the way to a screen and completes when a screen of that type opens (at once, when it
	/// is open already). While the step runs only the way can be tapped.
	/// </summary>
	public abstract class TutorialStep_WaitForScreen : TutorialStep
	{
		private readonly Type _screenType;
		private readonly string _messageId;

		private object _storedCollidersState;
		private bool _screenOpened;

		protected TutorialStep_WaitForScreen(Type screenType, string messageId)
		{
			_screenType = screenType;
			_messageId = messageId;
		}

		protected override void OnStart()
		{
			_screenOpened = _screenType.IsInstanceOfType(ScreensManager.Instance.GetCurrentScreen());
			if (_screenOpened)
				return;

			BaseScreen.OnScreenOpened += OnScreenOpened;

			_storedCollidersState = TutorialColliders.Disable();
			PointToTheWay();
			ShowMessage(_messageId);
		}

		protected override void OnFinish()
		{
			if (_storedCollidersState == null)
				return;

			StopPointingToTheWay();
			HideMessage();
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = null;
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _screenOpened;
		}

		/// <summary>
		/// Makes the button that leads to the screen blink and tappable (after all colliders were
		/// turned off).
		/// </summary>
		protected abstract void PointToTheWay();

		protected abstract void StopPointingToTheWay();

		private void OnScreenOpened(BaseScreen screen)
		{
			if (_screenType.IsInstanceOfType(screen))
				_screenOpened = true;
		}
	}
}
