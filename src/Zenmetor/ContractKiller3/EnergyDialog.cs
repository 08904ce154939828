namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Offered when the player has no energy left: the energy items to use or buy (its
	/// EnergyItemPlates set themselves up).
	/// </summary>
	public class EnergyDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/EnergyDialog";

		public static EnergyDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EnergyDialog;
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
	}
}
