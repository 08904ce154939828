/*
 * Shows a modal clan contribution level-up dialog from its prefab; the Next tap closes it. The
 * label, image and indicator fields are inspector references that this class never touches.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class ClanContributionLevelUp : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanContributionLevelUp";
		
		public LabelLocalization Title;
		public LabelLocalization Message;
		
		public GameObject TextContent;
		public GameObject ImageContent;
		public UITexture Image;
		public GameObject LoadingIndicator;
		public UIWidget line;
		
		public void OnNextTap()
		{
			Destroy();
		}
		
		public static ClanContributionLevelUp Create()
		{
			// Init runs after the prefab is instantiated, the same order the other dialogs use.
			ClanContributionLevelUp result = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanContributionLevelUp;
			result.Init();
			return result;
		}
	}
}
