/*
 * Shows a store category's icon and a sale badge. Start resolves the category from CategoryRefId,
 * subscribes to override-change messages, instantiates the icon under IconParent and then draws
 * the badge. Each override change redraws the badge, and OnDestroy drops the subscription.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentCategoryPlate : MonoBehaviour, MessageOverrideChanged.ISubscriber
	{
		public string CategoryRefId;

		public BadgeVisual Badge;
		public Transform IconParent;

		private CategoryRef _category;

		public void OnOverrideChanged()
		{
			RefreshSale();
		}

		private void RefreshSale()
		{
			// The badge shows only when a store item with a category badge exists in this
			// category, and it takes its text and both colors from that item. _category must
			// already be resolved, which Start does first.
			StoreItemRef saleStoreItem = Env.play.GetStoreItemWithCategoryBadgeInCategory(_category);
			if (saleStoreItem != null)
			{
				Badge.Refresh(Zenmetor.Localization.Strings.GetString(saleStoreItem.Get_lid_category_badge_text()),
					saleStoreItem.Get_category_badge_color(), saleStoreItem.Get_category_badge_text_color());
				Badge.gameObject.SetActive(true);
			}
			else
			{
				Badge.gameObject.SetActive(false);
			}
		}

		public virtual void Start()
		{
			_category = Env.play.reference.Get<CategoryRef>(CategoryRefId);

			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			
			GameObject icon = Utils.LoadAndInstantiate(_category.icon_path);
			icon.PlaceUnderAndApplyLayer(IconParent);
			
			RefreshSale();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
