using System;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A bank pack that comes with a reward pack: before the purchase it asks to buy at the given
	/// price and shows what comes with it; after the purchase it names the reward received.
	/// </summary>
	public class IAPPurchaseRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/IAPPurchaseRewardDialog";

		public enum Type
		{
			BeforeBuy,
			AfterBuy
		}

		public GameObject BeforeBuyBlock;
		public GameObject AfterBuyBlock;
		public LabelLocalization RewardName;
		public LabelLocalization Price;
		public EventRewards RewardItems;
		public GameObject RewardItemPlatePrefab;

		private Action _onBuy;
		private Action _onClose;

		public static IAPPurchaseRewardDialog Create(Type type, IAPRef iap, IAPRewardRef reward, string price, Action onBuy, Action onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaseRewardDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.BeforeBuyBlock.SetActive(type == Type.BeforeBuy);
			dialog.AfterBuyBlock.SetActive(type == Type.AfterBuy);
			dialog.Price.nonLocalizedText = price;

			ItemPackRef pack = reward != null ? Env.play.reference.Find<ItemPackRef>(reward.pack_id) : null;
			dialog.RewardName.nonLocalizedText = pack != null ? Strings.GetString(pack.Get_lid()) : string.Empty;
			if (dialog.RewardItems != null)
			{
				dialog.RewardItems.gameObject.SetActive(pack != null);
				if (pack != null)
				{
					// The pack's id list is dropped once the reference is cached; its items remain.
					dialog.RewardItems.Init(pack.storeItems.Select(i => i.id).ToList(), false, dialog.RewardItemPlatePrefab);
				}
			}

			dialog._onBuy = onBuy;
			dialog._onClose = onClose;
			dialog.Init();
			return dialog;
		}

		public void OnBuy()
		{
			Action onBuy = _onBuy;
			_onBuy = null;
			_onClose = null;
			Destroy();
			onBuy.InvokeEvent();
		}

		/// <summary>
		/// The CloseButton of the prefab.
		/// </summary>
		public void OnClose()
		{
			Action onClose = _onClose;
			_onBuy = null;
			_onClose = null;
			Destroy();
			onClose.InvokeEvent();
		}
	}
}
