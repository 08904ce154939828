/*
 * Menu tile for one store category, or for the support drone when that flag is set. Awake resolves
 * the category from its id and caches the visual. OnActivate labels the visual, refreshes its
 * badge, plays its appear animation and unlocks the tile. A click on an unlocked tile opens the
 * support drone screen, the equipment store, or the store screen set up for crafting or default
 * browsing. Outside crafting, the store screen preselects the owned item with the highest shown
 * power.
 */
using Zenmetor.ContractKiller3.Model;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(CategoryPlateVisual))]
	public class CategoryPlate : MonoBehaviour
	{
		public string CategoryRefId;
		public bool Craft;
		public bool SupportDrone;

		public string CategoryId { get { return Category.id;}}
		public CategoryRef Category { get; private set; }

		protected bool _locked = false;
		protected CategoryPlateVisual _visual;

		public virtual void OnActivate()
		{
			_visual.Init( SwitchToStore, SupportDrone ? "LID_SUPPORT_DRONE" : Category.lid );
			RefreshBadge();
			_visual.PlayAppearAnimation();

			SetLocked( false );
		}

		public virtual void SetLocked( bool locked )
		{
			_locked = locked;
		}

		public void OnOverrideChanged()
		{
			RefreshBadge();
		}

		void Awake()
		{
			// An empty id leaves Category null.
			Category = string.IsNullOrEmpty( CategoryRefId )
				? null
				: Env.play.reference.Find<CategoryRef>( CategoryRefId );

			_visual = GetComponent<CategoryPlateVisual>();
		}

		public void RefreshBadge()
		{
			// Craft and support drone tiles never show a category badge.
			var storeItem = !Craft && !SupportDrone ? Env.play.GetStoreItemWithCategoryBadgeInCategory( Category ) : null;
			if( storeItem != null )
			{
				_visual.RefreshBadge( storeItem.Get_lid_category_badge_text(), storeItem.Get_category_badge_color(), storeItem.Get_category_badge_text_color() );
			}
			else
			{
				_visual.RefreshBadge( null, null, null );
			}
		}


		protected virtual void SwitchToStore()
		{
			if( _locked )
			{
				return;
			}

			if( SupportDrone )
			{
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>( s => ( s as SupportDroneScreen ).Init() );
			}
			else if( CategoryRefId == Config.EQUIPMENT_CATEGORY_ID )
			{
				ScreensManager.Instance.SwitchTo<EquipmentStoreScreen>();
			}
			else
			{
				var inventory = Env.play.rules.gameState.Inventory;
				// Collects the owned items that pass this category's custom filter.
				var items = Env.play.GetStoreItemsInStore( si => Env.play.GetCustomCategoryFilter( Category.id ).Invoke( si ) && inventory.HasItem( si.item.id ) ).ToList();

				// Items are sorted by shown power in ascending order, so the last one is the
				// strongest. On a tie, the item later in the list wins.
				var bestChoice = items.Count <= 0 ? null : items.OrderBy( si => Env.play.GetShownPower( si.item, si.inventoryIndex ) ).LastOrDefault();

				ScreensManager.Instance.SwitchTo<StoreScreen>( s => 
					{
						if( Craft )
						{
							StoreScreen.SetupAsCraft( Category.id );
						}
						else
						{
							StoreScreen.SetupAsDefault( Category.id );
						}
					}, s =>
					{
						if( !Craft )
						{
							if( bestChoice != null )
							{
								( s as StoreScreen ).SelectAfterUpdate( bestChoice.item.id );
								// Cleared so that any further call of this callback selects
								// nothing.
								bestChoice = null;
							}
						}
					});
			}
		}
	}
}
