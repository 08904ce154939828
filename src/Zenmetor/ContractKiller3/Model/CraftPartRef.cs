/*
 * Describes a craftable part and lazily finds the store items whose crafting recipe uses it.
 * linkedStoreItems scans every StoreItemRef in the reference store, follows each item's recipe id
 * to its CraftRecipeRef, and keeps the items with an ingredient whose craftPartId equals this id.
 * The list is cached until Refresh clears it. IsWeaponPart and IsBodySkinPart test the item types
 * in that cached list.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.Model
{
	public class CraftPartRef : EntityRef, IAlwaysAddableRef, ICountableRef, IFusedItemRef, IOverridableRef
	{
		public string icon_path;
		
		public string lid_part_category;
		
		private List<StoreItemRef> _linkedStoreItems;
		
		public CraftPartRef() : base()
		{
		}
		
		public long fusion_value_for_drone { get; set; }

		public long fusion_value_for_drone_weapon { get; set; }

		public virtual void Refresh()
		{
			// Dropping the cache makes the next read of linkedStoreItems rebuild the list, so a
			// changed or overridden recipe id is picked up.
			this._linkedStoreItems = null;
		}

		public List<StoreItemRef> linkedStoreItems
		{
			get
			{
				if (this._linkedStoreItems == null)
				{
					// Store items with a null or empty recipe id are filtered out before any
					// recipe lookup is attempted.
					this._linkedStoreItems = Enumerable.ToList(Enumerable.Where(this.reference.GetAll<StoreItemRef>(), (StoreItemRef s) => !string.IsNullOrEmpty(s.Get_recipe_id()) && Enumerable.Any(this.reference.Get<CraftRecipeRef>(s.Get_recipe_id()).ingredients, (CraftRecipeRef.Ingredient i) => i.craftPartId == this.id)));
				}
				return this._linkedStoreItems;
			}
		}
		
		/// <summary>
		/// True if at least one linked store item sells a PlayerWeaponRef; an empty list gives
		/// false.
		/// </summary>
		public bool IsWeaponPart()
		{
			bool result = Enumerable.Any(this.linkedStoreItems, (StoreItemRef s) => s.item is PlayerWeaponRef);
			return result;
		}

        public bool IsBodySkinPart()
        {
            bool result = Enumerable.Any(this.linkedStoreItems, (StoreItemRef s) => s.item is PlayerBodySkinRef);
            return result;
        }
	}
}
