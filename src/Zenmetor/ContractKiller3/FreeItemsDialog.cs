namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Offers free items for watching a video (Env.freeItems).
	/// </summary>
	public class FreeItemsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/FreeItemsDialog";

		public static FreeItemsDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FreeItemsDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Init();
			return dialog;
		}

		public void OnWatchVideo()
		{
			// The dialog closes once the video request has been handled, shown or not.
			Env.freeItems.Open(Destroy);
		}

		/// <summary>
		/// The ButtonClose of the prefab.
		/// </summary>
		public void OnClose()
		{
			Destroy();
		}
	}
}
