/*
 * Bundles several store items. Caching resolves the listed ids into a set of StoreItemRef objects
 * and then drops the id list. Refresh looks up the pack's category.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model {
	public class ItemPackRef : StoreItemRef, IAlwaysAddableRef
	{
		public List<string> store_item_ids = new List<string>();
		public CategoryRef category;
		public HashSet< StoreItemRef > storeItems = new HashSet< StoreItemRef >();

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// The set is emptied before refilling, and ids that resolve to the same object
			// collapse to one entry.
			storeItems.Clear();
			storeItems.TrimExcess();
			for (int i = 0; i < store_item_ids.Count; i++)
			{
				storeItems.Add(iReference.Get<StoreItemRef>(store_item_ids[i]));
			}
			// From here on, storeItems is the only record of the pack's contents. The loop above
			// needs the id list, so this method expects to run once per instance.
			store_item_ids = null;
		}

		public override void Refresh()
		{
			base.Refresh();
			// Find is used rather than Get, so category can be null when no category matches the
			// id.
			this.category = this.reference.Find<CategoryRef>(this.Get_category_id());
		}
	}
}
