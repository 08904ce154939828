namespace Zenmetor.ContractKiller3.Game.Gameplay
{
	/// <summary>
	/// Shown once, before the support drone tutorial, to a player who has a drone weapon or parts to
	/// fuse into the drone: what the support drone is and where to find it.
	/// </summary>
	public class SupportDroneExplanationDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/SupportDroneExplanationDialog";

		public static SupportDroneExplanationDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as SupportDroneExplanationDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Init();
			return dialog;
		}

		public void OnClose()
		{
			Destroy();
		}

		/// <summary>
		/// Closes the explanation and opens the support drone screen.
		/// </summary>
		public void OnGoToDrone()
		{
			Destroy();
			if (ScreensManager.Exists())
			{
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>(s => (s as SupportDroneScreen).Init());
			}
		}
	}
}
