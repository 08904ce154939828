/*
 * A store item whose contents are weighted entries, parsed from a packed string that can be
 * overridden. CacheReference links a free box to a free-spin entry that names it. Refresh resolves
 * the category, reparses the entries and rebuilds the set of items they grant.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class MysteryBoxRef : StoreItemRef, IAlwaysAddableRef
	{
		public CategoryRef category;
		public HashSet< EntityRef > storeItemsItems;
		private MysteryBoxFreeSpinRef _freeSpin;
		public bool is_free;
		public string FreeSpinCountableId;
		public string convertedList;
		
		public List<MysteryBoxItem> items = new List<MysteryBoxItem>();

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			if (this.is_free)
			{
				// Takes the first free-spin entry whose mystery_box_id contains this box's id. The
				// result is null if none does.
				MysteryBoxFreeSpinRef freeSpin = iReference.GetAll<MysteryBoxFreeSpinRef>().Find(fsRef =>
					fsRef.mystery_box_id.Contains(this.id));
				this._freeSpin = freeSpin;
			}
			else
			{
				this._freeSpin = null;
			}
		}

		public override void Refresh()
		{
			base.Refresh();

			this.category = this.reference.Get<CategoryRef>(this.Get_category_id());

			// Reparsed on every Refresh, so an override of convertedList takes effect here. Each
			// entry consumes two name-value pairs, one for the store item id and one for the
			// weight.
			this.items = RefUtils.ReadAll<MysteryBoxItem>(this.Get_convertedList());

			// Holds the .item of each entry's store item. Entries pointing at the same item
			// collapse to one.
			this.storeItemsItems = new HashSet<EntityRef>();
			for (int i = 0; i < this.items.Count; i++)
			{
				this.storeItemsItems.Add(this.reference.Get<StoreItemRef>(this.items[i].storeItemId).item);
			}
		}

		/// <summary>
		/// Returns null when the box is not free or no free-spin entry names it.
		/// </summary>
		public MysteryBoxFreeSpinRef GetFreeSpinCountableRef()
		{
			return this._freeSpin;
		}

		public string Get_convertedList()
		{
			return this.GetOverrideOrDefault("convertedList", this.convertedList);
		}

		public class MysteryBoxItem
		{
			public string storeItemId;
			public float weight;
		}
	}
}
