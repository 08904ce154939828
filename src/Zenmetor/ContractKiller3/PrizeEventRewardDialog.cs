using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A prize the server gave the player (Env.rewardEvents keeps it until it is shown): the message
	/// that comes with it and its reward cards, at most three. Claiming it drops the saved prize, so
	/// it is not shown again; a preview leaves it saved.
	/// </summary>
	public class PrizeEventRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/PrizeEventRewardDialog";

		public LabelLocalization Message;
		public EventRewards Rewards;
		public GameObject RewardPlatePrefab;

		private int _refId;
		private bool _preview;

		public static PrizeEventRewardDialog Create(int refId, List<string> rewardIds, string message, bool preview)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PrizeEventRewardDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog._refId = refId;
			dialog._preview = preview;
			dialog.Message.nonLocalizedText = message;
			dialog.Rewards.Init(rewardIds, false, dialog.RewardPlatePrefab);

			dialog.Init();
			return dialog;
		}

		public void OnClaim()
		{
			if (!_preview)
			{
				Env.rewardEvents.RemoveRewardingEvent(_refId);
			}
			Destroy();
		}
	}
}
