using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The result of a challenge duel: after the player's own challenge (won or lost, the reward
	/// and the items dropped), or pushed by the server when another player has challenged the
	/// player's base (who, and whether the base held; the player may take revenge).
	/// </summary>
	public class ResultChallengeDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/ResultChallengeDialog";

		public GameObject WinTitle;
		public GameObject LoseTitle;
		public LabelLocalization OpponentName;
		public Transform OpponentIconOffset;
		public GameObject RewardBlock;
		public LabelLocalization SoftCurrency;
		public LabelLocalization Experience;
		public LabelLocalization VictoryPoints;
		public EventRewards DroppedItems;
		public GameObject DroppedItemPlatePrefab;
		public GameObject RevengeButton;

		private Action _onClose;

		/// <summary>
		/// After a challenge the player made (attacker) or defended.
		/// </summary>
		public static ResultChallengeDialog Create(RewardData reward, bool attacker, string opponentName, string mailId, List<string> droppedItems, string opponentSkinId, Action onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultChallengeDialog;
			if (dialog == null)
			{
				onClose.InvokeEvent();
				return null;
			}

			bool win = reward != null && reward.Win;
			dialog.Fill(win, opponentName, opponentSkinId, onClose);

			dialog.RewardBlock.SetActive(reward != null);
			if (reward != null)
			{
				dialog.SoftCurrency.nonLocalizedText = reward.SoftCurrency.ToShortString();
				dialog.Experience.nonLocalizedText = reward.Experience.ToShortString();
				dialog.VictoryPoints.nonLocalizedText = reward.VictoryPoints.ToString();
			}
			Game.Gameplay.ResultPVPDialog.ShowDroppedItems(dialog.DroppedItems, dialog.DroppedItemPlatePrefab, droppedItems);

			// Only a defender can take revenge.
			dialog.RevengeButton.SetActive(!attacker && !string.IsNullOrEmpty(mailId));

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Another player challenged the player's base: the push says whether the base held.
		/// </summary>
		public static ResultChallengeDialog Create(ServerPushPacket packet)
		{
			ChallengeDefensePushBody body = JSONCodec.Decode<ChallengeDefensePushBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
			string opponentName = packet.fromPlayerInfo != null ? packet.fromPlayerInfo.nickName : string.Empty;

			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultChallengeDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Fill(body.hadWin, opponentName, body.opponentSkinId, null);
			dialog.RewardBlock.SetActive(false);
			Game.Gameplay.ResultPVPDialog.ShowDroppedItems(dialog.DroppedItems, dialog.DroppedItemPlatePrefab, null);
			dialog.RevengeButton.SetActive(!string.IsNullOrEmpty(body.mailId));

			dialog.Init();
			return dialog;
		}

		private void Fill(bool win, string opponentName, string opponentSkinId, Action onClose)
		{
			WinTitle.SetActive(win);
			LoseTitle.SetActive(!win);
			OpponentName.nonLocalizedText = opponentName;
			_onClose = onClose;

			// The opponent is shown in the skin they fought in.
			PlayerBodySkinRef skin = string.IsNullOrEmpty(opponentSkinId) ? null : Env.play.reference.Find<PlayerBodySkinRef>(opponentSkinId);
			if (skin != null && OpponentIconOffset != null)
			{
				GameObject icon = Utils.LoadAndInstantiate(skin.skinAsOpponentIconPrefab);
				if (icon != null)
				{
					icon.PlaceUnderAndApplyLayer(OpponentIconOffset);
				}
			}
		}

		/// <summary>
		/// The ContinueButton of the prefab.
		/// </summary>
		public void OnContinue()
		{
			Action onClose = _onClose;
			_onClose = null;
			Destroy();
			onClose.InvokeEvent();
		}

		/// <summary>
		/// Opens the social screen's challenge log, where the challenger can be challenged back.
		/// </summary>
		public void OnRevenge()
		{
			OnContinue();
			if (ScreensManager.Exists() && ScreensManager.IsInMenu())
			{
				ScreensManager.Instance.SwitchTo<SocialScreen>(s => (s as SocialScreen).Init(0, 1));
			}
		}
	}
}
