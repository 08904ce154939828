/*
 * Shows a modal story dialog with a localized title and text, and pauses play while it is open.
 * Init pushes a time scale of 0 and sends a pause-started message. DestroyContent sends
 * pause-finished and pops the time scale, so each dialog that is shown must be destroyed to keep
 * that stack balanced. OnContinue closes the dialog, either when called directly or when Update
 * sees Env.isContinue set.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class StoryDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/StoryDialog";

		public LabelLocalization Title;
		public LabelLocalization Text;

		private Action _onClose;

		public static StoryDialog Create(StoryDialogRef dialogRef)
		{
			StoryDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
			dialog.Init(dialogRef);

			return dialog;
		}

		public static StoryDialog Create(String title, String text)
		{
			StoryDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
			dialog.Init(title, text);

			return dialog;
		}

		public void SetOnCloseAction(Action onClose)
		{
			_onClose = onClose;
		}

		void Update()
		{
		    // Clears the shared flag after handling it, so a single continue request closes only
		    // one dialog.
		    if (Env.isContinue)
		    {
                OnContinue();
                Env.isContinue = false;
		    }
		}

		public void OnContinue()
		{
			LangUtils.InvokeEvent(_onClose);
			Destroy();
		}

		public override void DestroyContent()
		{
			GameMessenger.Get<MessagePauseFinished>().Send();
			Env.playTime.PopTimeScale();
			// The close action is dropped so that it cannot be invoked again after destruction.
			_onClose = null;
			base.DestroyContent();
		}

		private void Init(StoryDialogRef dialogRef)
		{
			Init(Localization.Strings.GetString(dialogRef.lid_title), Localization.Strings.GetString(dialogRef.lid_text));
		}

		private void Init(String title, String text)
		{
			base.Init();

			Title.nonLocalizedText = Localization.Strings.GetString(title);
			Text.nonLocalizedText = Localization.Strings.GetString(text);

			Env.playTime.PushTimeScale(0.0f);
			GameMessenger.Get<MessagePauseStarted>().Send();
		}
	}
}
