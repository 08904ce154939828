/*
 * Shows the rules for a PVP event under the clan or regular title, and on OK leads to the PVP
 * landing screen.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRulesDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRulesDialog";
		public const string DEFAULT_CONTENT_PATH_ID = "pvp_event_default_rules_dialog_content_path";

		public LabelLocalization Title;
		public UIScrollView ScrollView;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static PVPEventRulesDialog Create(PVPEventRef pvpEvent, bool clan)
		{
			PVPEventRulesDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRulesDialog;

			dialog.Title.nonLocalizedText = Strings.GetString(clan ? pvpEvent.clan_lid_rules_title : pvpEvent.lid_rules_title);

			string defaultContentPath = RefUtils.GetString(Env.play.reference, DEFAULT_CONTENT_PATH_ID);
			// The event's own rules prefab wins; otherwise the default path from reference data is
			// used, and if both are empty the dialog shows no content.
			string contentPathId = string.IsNullOrEmpty(pvpEvent.rules_prefab) ? defaultContentPath : pvpEvent.rules_prefab;

			if (!string.IsNullOrEmpty(contentPathId))
			{
				GameObject content = Utils.LoadAndInstantiate(contentPathId);
				content.GetComponent<PVPEventRulesDialogContent>().Init(pvpEvent.id, dialog.ScrollView);
			}

			dialog.Init();
			return dialog;
		}

		public void OnOKTapped()
		{
			Destroy();
			// Skipped when there is no screens manager or the landing screen is already current.
			if (ScreensManager.Exists() && !(ScreensManager.Instance.GetCurrentScreen() is PVPLandingScreen))
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
			}
		}
	}
}
