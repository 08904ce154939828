/*
 * Describes an in-app purchase entry. Its store-facing fields are read through getters that return
 * an override when one exists and the stored value otherwise. Refresh first runs the segment
 * refresh. It then resolves the linked store item and, when a reward id is set, the reward's item
 * pack through reference.Get. The per-platform hidden flags are read directly by RefUtils when it
 * filters purchases by platform.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model{
	public class IAPRef : SegmentatedEntityRef {
		
		public string iap_reference_name; // optional

		public string product_id; // optional

		public string store_item_id; // optional

		public float default_price; // optional

		public float sale_ratio; // optional

		public float bonus_percent; // optional

		public string most_popular_text_lid; // optional

		public bool hidden_if_donator; // optional

		public string reward_id; // optional

		/// <summary>
		/// Has no override getter, so FindAllIAPRefsByPlatform always sees the stored value.
		/// </summary>
		public bool hidden_for_android;

		public bool hidden_for_ios;

		public string Get_iap_reference_name() {
			return GetOverrideOrDefault("iap_reference_name", iap_reference_name);
		}

		public string Get_product_id() {
			return GetOverrideOrDefault("product_id", product_id);
		}

		public string Get_store_item_id() {
			return GetOverrideOrDefault("store_item_id", store_item_id);
		}

		public float Get_default_price() {
			return GetOverrideOrDefault("default_price", default_price);
		}

		public float Get_sale_ratio() {
			return GetOverrideOrDefault("sale_ratio", sale_ratio);
		}

		public float Get_bonus_percent() {
			return GetOverrideOrDefault("bonus_percent", bonus_percent);
		}

		public string Get_most_popular_text_lid() {
			return GetOverrideOrDefault("most_popular_text_lid", most_popular_text_lid);
		}

		public bool Get_hidden_if_donator() {
			return GetOverrideOrDefault("hidden_if_donator", hidden_if_donator);
		}

		public string Get_reward_id() {
			return GetOverrideOrDefault("reward_id", reward_id);
		}

		/// <summary>
		/// The base call runs first, so the part-count conditions are reparsed before the item and
		/// reward lookups.
		/// </summary>
		public override void Refresh() {
			base.Refresh();

			CheckItem();
			CheckReward();
		}

		private void CheckItem() {
			var itemId = Get_store_item_id();
			var item = reference.Get<StoreItemRef>(itemId);
		}

		private void CheckReward() {
			var rewardId = Get_reward_id();
			// The reward is looked up as an IAPRewardRef, and its pack_id is then resolved as an
			// ItemPackRef.
			if (rewardId != null) {
				var iapReward = reference.Get<IAPRewardRef>(rewardId);
				var reward = reference.Get<ItemPackRef>(iapReward.pack_id);
			}
		}
	}

	/// <summary>
	/// Links a purchase reward to an item pack id and a count.
	/// </summary>
	public class IAPRewardRef : EntityRef
	{
		public string pack_id; // optional

		public int count; // optional
	}
}
