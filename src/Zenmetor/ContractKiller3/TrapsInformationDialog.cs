namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Explains the traps of the player's base.
	/// </summary>
	public class TrapsInformationDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/TrapsInformationDialog";

		public static TrapsInformationDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as TrapsInformationDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// The CloseButton of the prefab.
		/// </summary>
		public void OnClose()
		{
			Destroy();
		}
	}
}
