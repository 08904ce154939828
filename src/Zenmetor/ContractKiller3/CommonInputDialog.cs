/*
 * Shows a modal dialog for text input. The caller sets the title and text, configures the UIInput
 * through a callback, and receives the entered string when OK is pressed.
 */
using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class CommonInputDialog: ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/CommonInputDialog";
		
		public UIInput Input;
		public LabelLocalization Title;
		public LabelLocalization Text;
		public UnityEngine.GameObject CancelButton;
		
		private Action<string> _onClose;
		
		public static CommonInputDialog Create(string title, string text, Action<UIInput> setupInput, Action<string> onClose)
		{
			// This overload hides the cancel button.
			return CommonInputDialog.Create(title, text, setupInput, onClose, false);
		}
		
		public static CommonInputDialog Create(string title, string text, Action<UIInput> setupInput, Action<string> onClose, bool withCancelButton)
		{
			CommonInputDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CommonInputDialog;
			dialog.Init();
			dialog.Title.nonLocalizedText = title;
			dialog.Text.nonLocalizedText = text;
			// Called directly after the labels are set, so setupInput must not be null.
			setupInput(dialog.Input);
			dialog._onClose = onClose;
			
			// Prefabs without a cancel button are allowed.
			if(dialog.CancelButton != null)
			{
				dialog.CancelButton.SetActive(withCancelButton);
			}
			
			return dialog;
		}
		
		public void OnOKClicked()
		{
			// The value is read and passed to the callback before the dialog is destroyed.
			LangUtils.InvokeEvent(_onClose, Input.value);
			Destroy();
		}
	}
}
