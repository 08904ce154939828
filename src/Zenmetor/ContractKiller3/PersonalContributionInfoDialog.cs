/*
 * Explains personal contribution: a message with the player's XP and level, followed by one plate
 * per level stacked down the scroll view.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PersonalContributionInfoDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PersonalContributionInfoDialog";
		private const string PLATE_RESOURCE_PATH = "GUI/Common/Prefabs/PersonalContributionLevelInfoPlate";

		public LabelLocalization firstMessageLabel;
		public UIScrollView scrollView;
		public float offset;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static PersonalContributionInfoDialog Create()
		{
			PersonalContributionInfoDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PersonalContributionInfoDialog;

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Create calls this override, so the content is built right after the base initialization.
		/// </summary>
		public override void Init()
		{
			base.Init();
			long contributionXP = Env.play.rules.GetPersonalRules().GetContributionXP();
			PersonalContributionLevelRef levelRef = Env.play.rules.GetPersonalRules().GetContributionLevelRef();

			// The "n0" format groups digits with no decimals, so 12345 becomes "12,345" under an
			// English culture.
			firstMessageLabel.nonLocalizedText = Strings.GetStringFormat("LID_PERSONAL_CONTRIBUTION_INFO_MESSAGE", contributionXP.ToString("n0"), levelRef.level);

			Vector3 infoLabelPosition = firstMessageLabel.transform.localPosition + Vector3.down * (firstMessageLabel.label.height + offset);

			int index = 0;
			foreach (var pair in Env.play.rules.GetPersonalRules().GetContributionLevelRefs())
			{
				// Levels needing no XP get no plate; index counts only placed plates, so
				// background stripes alternate without gaps.
				if (pair.Value.xp_req <= 0)
				{
					continue;
				}
				GameObject plate = Utils.LoadAndInstantiate(PLATE_RESOURCE_PATH);
				PersonalContributionLevelInfoPlate infoPlate = plate.GetComponent<PersonalContributionLevelInfoPlate>();
				infoPlate.Init(pair.Value);

				infoPlate.EnableBG(index % 2 == 0);
				Utils.PlaceUnder(plate, scrollView.transform);
				infoPlate.transform.localPosition = infoLabelPosition;
				// Anchors are updated before the height is read, so the next plate starts right
				// below this one's final size.
				infoPlate.background.UpdateAnchors();
				infoLabelPosition = infoLabelPosition + Vector3.down * infoPlate.background.height;
				index++;
			}
			scrollView.ResetPosition();
			scrollView.UpdatePosition();
		}

		public void OnCloseTapped()
		{
			Destroy();
		}
	}
}
