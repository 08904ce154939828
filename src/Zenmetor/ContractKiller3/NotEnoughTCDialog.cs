/*
 * Shows the not-enough-currency dialog in one of three prefab variants and offers a jump to the
 * PVP landing screen.
 */
namespace Zenmetor.ContractKiller3
{
	public class NotEnoughTCDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH                = "GUI/Common/Prefabs/NotEnoughTCDialog";
		private const string RESOURCE_PATH_AFTER_FIND     = "GUI/Common/Prefabs/NotEnoughTCDialogAfterFind";
		private const string RESOURCE_PATH_IN_TUTORIAL    = "GUI/Common/Prefabs/NotEnoughTCDialogInTutorial";

		public static NotEnoughTCDialog Create(bool findingOpponent)
		{
			NotEnoughTCDialog dialog = ModalDialog.CreateFrom(GetResorcePath(findingOpponent)) as NotEnoughTCDialog;
			dialog.Init();
			return dialog;
		}

		public void OnGoToPVPPressed()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
		}

		private static string GetResorcePath(bool findingOpponent)
		{
			// The tutorial variant wins over the after-find one: while the tutorial flag is set,
			// findingOpponent is ignored.
			if (TutorialProps.BlockThirdCurrency)
			{
				return RESOURCE_PATH_IN_TUTORIAL;
			}

			if (findingOpponent)
			{
                return RESOURCE_PATH_AFTER_FIND;
			}

			return RESOURCE_PATH;
		}
	}
}
