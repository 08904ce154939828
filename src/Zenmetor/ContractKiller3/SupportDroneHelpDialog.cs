using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The support drone screen's help. The tutorial may hand it a one-time handler that runs when
	/// the help is closed.
	/// </summary>
	public class SupportDroneHelpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/SupportDroneHelpDialog";

		private Action _oneTimeButtonHandler;

		public static SupportDroneHelpDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as SupportDroneHelpDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Init();
			return dialog;
		}

		public void SetOneTimeButtonHandler(Action handler)
		{
			_oneTimeButtonHandler = handler;
		}

		/// <summary>
		/// The OkButton of the prefab.
		/// </summary>
		public void OnOk()
		{
			Action handler = _oneTimeButtonHandler;
			_oneTimeButtonHandler = null;
			Destroy();
			handler.InvokeEvent();
		}
	}
}
