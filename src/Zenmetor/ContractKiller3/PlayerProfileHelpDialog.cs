/*
 * Shows player profile help: a content prefab named in reference data goes into the scroll view,
 * its first label gets the daily challenge count, and all labels are refreshed with the screen's
 * font provider.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PlayerProfileHelpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PlayerProfileHelpDialog";
		private const string CONTENT_PATH_ID = "player_profile_help_dialog_content_path";

		public UIScrollView ScrollView;

		private System.Action _oneTimeButtonHandler;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static PlayerProfileHelpDialog Create()
		{
			PlayerProfileHelpDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileHelpDialog;

			dialog.InitContent();
			dialog.Init();
			return dialog;
		}

		private void InitContent()
		{
			string contentPathId = RefUtils.GetString(Env.play.reference, CONTENT_PATH_ID);

			if (!string.IsNullOrEmpty(contentPathId))
			{
				GameObject content = Utils.LoadAndInstantiate(contentPathId);
	            var label = content.GetComponentInChildren<LabelLocalization>();
	            // The label's own localization id is used as the format, with challengePerDay
	            // filling its first placeholder.
	            label.nonLocalizedText = Strings.GetStringFormat(label.localizedText.Id, Env.play.rules.consts.challengePerDay);
				Utils.PlaceUnder(content, ScrollView.transform);
			}

			LabelLocalization[] labels = this.GetComponentsInChildren<LabelLocalization>(true);
			foreach (LabelLocalization label in labels)
			{
				label.fontProvider = ScreensManager.Instance.FontProvider;
				label.HandleLocaleChanged(string.Empty);
			} 

			// Widgets are marked static and the panel refreshed once, after all content is in
			// place, before the scroll position is reset.
			ScrollView.panel.widgetsAreStatic = true;
			ScrollView.panel.Refresh();
			ScrollView.ResetPosition();
		}

		public void OnButtonPressed()
		{
			Destroy();
		}
	}
}
