/*
 * One row in the contribution level list: level and XP required, plus the level's description
 * split into lines, each shown in a copy of a template row.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PersonalContributionLevelInfoPlate : MonoBehaviour
	{
		public UIWidget background;
		public LabelLocalization levelLabel;
		public LabelLocalization xpLabel;
		public List<UIWidget> highlightedBackgrounds;
		public Color highlightedBGColor = Color.gray;
		public Color defaultBGColor = Color.black;
		public Transform bottomOfRewardBlock;
		public GameObject infoLabelPlate;

		public void Init(PersonalContributionLevelRef levelRef)
		{
			xpLabel.nonLocalizedText = levelRef.xp_req.ToString("n0");
			levelLabel.nonLocalizedText = levelRef.level.ToString();

			string infoString = Strings.GetString(levelRef.lid);
			string[] infoStrings = infoString.Split("\n".ToCharArray());

			for (int i = 0; i < infoStrings.Length; i++)
			{
				// Each copy is stacked i background heights below the template, so three lines sit
				// at 0, 1 and 2 heights down.
				GameObject newInfoPlate = Utils.Instantiate(infoLabelPlate);
				LabelLocalization infoLabel = newInfoPlate.GetComponentInChildren<LabelLocalization>();
				UISprite background = newInfoPlate.GetComponentInChildren<UISprite>();
				Utils.PlaceUnder(newInfoPlate, infoLabelPlate.transform.parent);

				newInfoPlate.transform.localPosition = infoLabelPlate.transform.localPosition + Vector3.down * i * background.height;

				// Even rows keep their background and are recorded for coloring; odd rows lose it,
				// giving alternating stripes.
				if (i % 2 == 0)
				{
					highlightedBackgrounds.Add(background);
				}
				else
				{
					Object.DestroyImmediate(background.gameObject);
				}

				infoLabel.nonLocalizedText = infoStrings[i];

				Vector3 newPosition = bottomOfRewardBlock.localPosition;
				// The bottom marker follows the lowest row, since y decreases downward.
				if (newPosition.y > newInfoPlate.transform.localPosition.y)
				{
					bottomOfRewardBlock.localPosition = newInfoPlate.transform.localPosition;
				}
				newInfoPlate.gameObject.SetActive(true);
			}
			background.UpdateAnchors();
		}

		/// <summary>
		/// Disabling paints the main background black and the stripes highlightedBGColor; enabling
		/// leaves the main background as it is and uses defaultBGColor.
		/// </summary>
		public void EnableBG(bool enabled)
		{
			if (!enabled)
			{
				background.color = Color.black;
			}
			UpdatePlatesBackgrounds(enabled);
		}

		private void UpdatePlatesBackgrounds(bool enabled)
		{
			foreach (UIWidget bg in highlightedBackgrounds)
			{
				bg.color = enabled ? defaultBGColor : highlightedBGColor;
			}
		}
	}
}
