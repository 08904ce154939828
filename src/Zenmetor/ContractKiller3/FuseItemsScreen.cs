/*
 * Lets the player choose which items to feed into a fuse of one target item: it gathers eligible
 * craft parts and owned drone weapons, shows them a page at a time as plates, and keeps the chosen
 * counts. Init collects candidates through TryAddFuseItem, works out the page count and builds the
 * first page. The paging handlers rebuild plates through CreatePlatesForPage. Each plate reports
 * changes to OnChangePlate, which updates _selectedFuseItems before RefreshPlates recomputes plate
 * states and the total XP label. OnFuse hands the selection to the drone or drone weapon screen.
 * Init must run first, since every other path reads the fields it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class FuseItemsScreen : BaseScreen
	{		
		public UIScrollView ScrollView;
		public UIGrid ItemsContainer;
		public LabelLocalization TotalXpLabel;
		public GameObject NothingAvailable;
		public GameObject CampaignBlock;
		public GameObject PVPBlock;
		public GameObject MBoxBlock;
		public GameObject BottomBlock;
		public UIGrid ButtonGrid;

		public GameObject PagesBlock;
		public GameObject NextPageButton;
		public GameObject PrevPageButton;
		public LabelLocalization PageMaxCountLabel;
		public LabelLocalization PageNumberLabel;
		public UIAnimationAutoPlay FusePowerExceedHint;
		private int _pageSize = 1;
		private int _pageNumber;
		private int _totalPagesCount = 1;

		private EntityRef _itemForFuse;
		private int _itemInventoryIndex;
		/// <summary>
		/// Init replaces this with the caller's list object, so additions and removals made here
		/// also show up in that caller's list and in the list OnFuse passes on. An entry is matched
		/// by id plus inventoryIndex.
		/// </summary>
		private List<FuseItemData> _selectedFuseItems = new List<FuseItemData>();
		
		/// <summary>
		/// Candidates in display order. Value is the inventory index, which is -1 for craft parts.
		/// </summary>
		private List<KeyValuePair<EntityRef, int>> _availableFuseItems = new List<KeyValuePair<EntityRef, int>>();
		private List<FuseItemPlate> _plates = new List<FuseItemPlate>();

		public override string TopPanelTitle { get { return "LID_FUSE_ITEMS_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }

		protected override void OnActivate()
		{		
		}

		protected override void OnDeactivate()
		{
		}

		public List<FuseItemPlate> Plates { get { return _plates; } }

		public void Init(EntityRef itemForFuse, int inventoryIndex, List<FuseItemData> fuseItems)
		{
			_itemForFuse = itemForFuse;
			_itemInventoryIndex = inventoryIndex;
			_selectedFuseItems = fuseItems;
			_pageSize = RefUtils.GetIntOrDefault(Env.play.reference, "fuse_items_screen_pase_size", 30);
			_pageNumber = 0;
			
			// Craft parts come from every reference entry, while drone weapons come from the
			// inventory with their own index, so one weapon ref can appear once per owned
			// instance.
			foreach (CraftPartRef cpRef in Env.play.rules.reference.GetAll<CraftPartRef>())
			{
				TryAddFuseItem(cpRef, -1);
			}
			
			foreach (SupportDroneWeaponData64 item in Env.play.rules.gameState.Inventory.GetSupportDroneWeapons())
			{
				var weaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(item.Id);
				TryAddFuseItem(weaponRef, item.Inventory_index);
			}

			// Ceiling division: 65 items at size 30 gives 2 + 1 = 3 pages, and 60 gives 2. With no
			// items it gives 0, and CreatePlatesForPage then hides both page buttons.
			_totalPagesCount = _availableFuseItems.Count / _pageSize + (_availableFuseItems.Count % _pageSize == 0 ? 0 : 1);
			PagesBlock.SetActive(_availableFuseItems.Count > _pageSize);
			PageMaxCountLabel.nonLocalizedText = _totalPagesCount.ToString();
			CreatePlatesForPage();

			bool nothingAvailable = _availableFuseItems.Count == 0;
			UpdateRedirects();
			NothingAvailable.SetActive(nothingAvailable);
			BottomBlock.SetActive(!nothingAvailable);

            if (SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2"))
            {
                GameObject background_flower = GameObject.Find("StoreBackground2");
                Debug.Log("DDD: StoreBackground craft " + background_flower.transform.position.z);
                background_flower.transform.position = new Vector3(background_flower.transform.position.x, background_flower.transform.position.y, 0.0f);
            }
		}

		/// <summary>
		/// Only drone and drone-weapon targets carry redirect lists. Any other target keeps the
		/// empty list, which hides all three blocks. The mystery box block also needs an actual box
		/// for the item.
		/// </summary>
		private void UpdateRedirects()
		{
			var fuse_redirects = new List<RedirectType>();
			if (_itemForFuse is SupportDroneRef)
			{
				fuse_redirects = (_itemForFuse as SupportDroneRef).fuse_redirects;
			}

			if (_itemForFuse is SupportDroneWeaponRef)
			{
				fuse_redirects = (_itemForFuse as SupportDroneWeaponRef).fuse_redirects;
			}

			CampaignBlock.SetActive(fuse_redirects.Contains(RedirectType.PVE));
			PVPBlock.SetActive(fuse_redirects.Contains(RedirectType.PVP));
			MBoxBlock.SetActive(fuse_redirects.Contains(RedirectType.DEALS) && Env.play.GetMysteryBoxForFusableItem(_itemForFuse) != null);
			ButtonGrid.Reposition();
		}

		public void OnFuse()
		{
			// Any target that is not a SupportDroneRef is handed over as a drone weapon together
			// with its inventory index.
			if (_itemForFuse is SupportDroneRef)
			{
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>(s => (s as SupportDroneScreen).Init(_selectedFuseItems));
			}
			else
			{
				ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>(s => (s as SupportDroneWeaponScreen).Init(_itemForFuse as SupportDroneWeaponRef, _itemInventoryIndex, _selectedFuseItems));				
			}
			// Delete Screens from historyStack
			ScreensManager.Instance.PopGoBackAction();
			ScreensManager.Instance.PopGoBackAction();
		}

		public void OnGoToPVP()
		{
			ScreensManager.Instance.SwitchTo<PVPLandingScreen>(null);
		}

		public void OnGoToCampaign()
		{
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, true);
		}

		public void OnGoToMBox()
		{
			MysteryBoxRef mbox = Env.play.GetMysteryBoxForFusableItem(_itemForFuse);
			if(mbox != null)
				ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault(mbox.Get_category_id()),
				                                              s => (s as StoreScreen).SelectAfterUpdate(mbox.item.id));
		}

		public void OnNextPage()
		{
			// Clamps paging so _pageNumber stays within 0 and _totalPagesCount - 1.
			if (_pageNumber >= _totalPagesCount - 1)
				return;
			_pageNumber++;
			CreatePlatesForPage();
		}

		public void OnPrevPage()
		{
			if (_pageNumber <= 0)
				return;
			_pageNumber--;
			CreatePlatesForPage();
		}

		/// <summary>
		/// Repeats the scroll reset after the current frame ends, following the immediate reset
		/// done in CreatePlatesForPage.
		/// </summary>
		private IEnumerator DelayedScrollFix()
		{
			yield return new WaitForEndOfFrame();
			ScrollView.ResetPosition();
			ScrollView.UpdateScrollbars();
		}

		private void TryAddFuseItem(EntityRef entity, int inventoryIndex)
		{			
			// During the drone tutorial, only the one item named in the reference data is offered.
			if (TutorialProps.SupportDroneTutorialInProgress && !ItemCanBeFusedInTutorial(entity))
				return;
			
			// An item is listed only when the rules give it a positive maximum fuse count and
			// positive XP for this target.
			if (Env.play.rules.GetItemFuseCountMax(_itemInventoryIndex, entity, inventoryIndex) > 0
				&& Env.play.rules.GetItemFuseXp(_itemForFuse, entity, inventoryIndex) > 0)
			{
				_availableFuseItems.Add(new KeyValuePair<EntityRef, int>(entity, inventoryIndex));				
			}
		}

		private void CreatePlatesForPage()
		{
			NextPageButton.SetActive(_pageNumber < _totalPagesCount - 1);
			PrevPageButton.SetActive(_pageNumber > 0);
			PageNumberLabel.nonLocalizedText = (_pageNumber + 1).ToString();

			// _plates only ever holds the current page. Choices made on other pages survive only
			// in _selectedFuseItems.
			ItemsContainer.transform.DestroyChildren();
			_plates.Clear();

			int start = _pageNumber * _pageSize;
			// Example: page index 1, size 30, 45 items gives i from 30 up to min(60, 45) = 45.
			for (int i = start, last = Mathf.Min(_pageNumber * _pageSize + _pageSize, _availableFuseItems.Count); i < last; i++)
			{
				CreatePlate(_availableFuseItems[i].Key, _availableFuseItems[i].Value);
			}

			// Adds each saved selection count onto the fresh plate's own starting count, restoring
			// choices after a page change.
			foreach (var item in _selectedFuseItems)
			{
				var selected = _plates.Find(p => p.FuseItem.id == item.id && p.FuseItem.inventoryIndex == item.inventoryIndex);	
				if (selected != null)
					selected.SetCount(selected.FuseItem.count + item.count);
			}
			
			ItemsContainer.Reposition();
			ScrollView.ResetPosition();
			ScrollView.UpdateScrollbars();
			StartCoroutine(DelayedScrollFix());

			RefreshPlates();
		}

		private void CreatePlate(EntityRef entityRef, int inventoryIndex)
		{
			var go = Utils.LoadAndInstantiate("GUI/Common/Prefabs/FuseItemPlate");
			Utils.PlaceUnderAndApplyLayer(go, ItemsContainer.transform);
			var plate = go.GetComponent<FuseItemPlate>();
			plate.Init(_itemForFuse, _itemInventoryIndex, entityRef, inventoryIndex, OnChangePlate);
			_plates.Add(plate);
		}

		private void OnChangePlate(FuseItemPlate plate)
		{
			// A new entry is created only when the count is positive, it is removed at zero, and
			// otherwise its count is copied. A zero-count plate with no entry changes nothing.
			var fuseItem = _selectedFuseItems.Find(i => i.id == plate.FuseItem.id && i.inventoryIndex == plate.FuseItem.inventoryIndex);
			if (fuseItem == null && plate.FuseItem.count > 0)
			{
				fuseItem = new FuseItemData 
				{  
					id = plate.FuseItem.id, 
					inventoryIndex = plate.FuseItem.inventoryIndex,
					count = plate.FuseItem.count
				};
				_selectedFuseItems.Add(fuseItem);
			}
			else if (fuseItem != null)
			{
				if (plate.FuseItem.count == 0)
				{
					_selectedFuseItems.Remove(fuseItem);
				}
				else
				{
					fuseItem.count = plate.FuseItem.count;
				}
			}

			RefreshPlates(plate);
		}

		private void RefreshPlates(FuseItemPlate lastPlateChanged = null)
		{
			// Check the type count limitation:
			int typeCountLimit = Env.play.rules.GetMaxCountOfItemTypesForFuse(_itemForFuse);
			// Once the number of distinct entries reaches the limit, plates at zero are disabled.
			// Plates that already have a count stay enabled so they can still be lowered. Two
			// instances of one weapon count as two entries.
			bool canAddMore = _selectedFuseItems.Count() < typeCountLimit;
			// Check if next item will overpower the target:
			_plates.ForEach(p =>
			{
				// ToList copies only the list, so existing entries are the same objects as in the
				// selection. The +1 below therefore touches the real entry, and the -1 after the
				// restriction check restores it.
				var temp = _selectedFuseItems.ToList();
				// One more of this plate's item is marked as overpowering when the rules say so
				// directly, or when a trial selection with it raised by one fails the restriction
				// check.
				bool nextWillOverpower = Env.play.rules.WillNextItemOverpowerFuseItem(_itemForFuse, _itemInventoryIndex, temp, p.FuseItem);
				if (!nextWillOverpower)
				{
					var current = temp.Find(fid => fid.id == p.FuseItem.id && fid.inventoryIndex == p.FuseItem.inventoryIndex);
					if (current == null)
					{
						current = new FuseItemData { id = p.FuseItem.id, inventoryIndex = p.FuseItem.inventoryIndex, count = p.FuseItem.count + 1 };
						temp.Add(current);
					}
					else
					{
						current.count += 1;
					}

					nextWillOverpower = !Env.play.rules.CanFuseItemsByRestriction(_itemForFuse, _itemInventoryIndex, temp);
					current.count -= 1;
				}

				// The hint plays only for the plate the player just changed, not for every plate
				// the check flags.
				if (p == lastPlateChanged &&  (nextWillOverpower)) 
				{
					if (FusePowerExceedHint != null)
						FusePowerExceedHint.Play();
				}
				
				// A plate stays usable if more types may be added or it already has a count. It
				// also gets the overpower flag.
				p.Refresh(canAddMore || p.FuseItem.count > 0, nextWillOverpower);
			});

			long totalXp = 0;
			_selectedFuseItems.ForEach(item =>
			{
				// Each entry adds its per-item XP times its count, for example 120 × 3 = 360,
				// summed as a long.
				var itemXp = Env.play.rules.GetItemFuseXp(_itemForFuse, Env.play.reference.Get<EntityRef>(item.id), item.inventoryIndex);
				totalXp += itemXp * item.count;
			});
			
			UIAnimationPresets.SetCountAndAnimate(TotalXpLabel, totalXp, f => UIUtil.ToShortString((long)f));
		}

		private static bool ItemCanBeFusedInTutorial(EntityRef entity)
		{
			// Matches the entity id exactly against the tutorial item id from the reference data.
			var requiredId = RefUtils.GetString(Env.play.reference, "fuse_item_to_use_in_tutorial");
			return entity.id.Equals(requiredId);
		}
	}
}
