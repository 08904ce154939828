/*
 * Reward record of currency amounts, xp and store item ids, which resolves those ids to
 * StoreItemRef objects when cached.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class RewardRef : EntityRef
	{
		public List<string> store_item_ids = new List<string>();
		
		public long sc;
		public long hc;
		public long tc;
	    public long fc;
		public int xp;
		public int vp;
		public string reward_dialog_prefab_path;

		public List<StoreItemRef> store_items = new List<StoreItemRef>();

      
        public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			// Clearing first lets caching run again without duplicating items, and the list keeps
			// the order of store_item_ids.
			store_items.Clear();
			foreach (string itemId in store_item_ids)
			{
				StoreItemRef item = reference.Find<StoreItemRef>(itemId);
				store_items.Add(item);
			}
		}
	}
}
