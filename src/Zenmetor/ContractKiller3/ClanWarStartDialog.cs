/*
 * Shows a modal clan war start notice with a title, message and button label supplied by the
 * caller. The main button runs OnOk and then closes; the close button closes without running it.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class ClanWarStartDialog: ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanWarStartDialog";
		
		public LabelLocalization Title;
		public LabelLocalization Message;
		public LabelLocalization ButtonLabel;

		/// <summary>
		/// Hidden in the inspector because Create assigns it in code.
		/// </summary>
		[UnityEngine.HideInInspector]
		public Action OnOk;

		public static ClanWarStartDialog Create(string title, string message, string buttonLabel, Action onOk)
		{
			ClanWarStartDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanWarStartDialog;
			dialog.Title.nonLocalizedText = title;
			dialog.Message.nonLocalizedText = message;
			dialog.ButtonLabel.nonLocalizedText = buttonLabel;
			dialog.OnOk = onOk;
			dialog.Init();
			
			return dialog;
		}
		
		public void OnButtonTapped()
		{
			LangUtils.InvokeEvent(OnOk);
			Destroy();
		}
		
		public void OnCloseTapped()
		{
			Destroy();
		}

	}


}
