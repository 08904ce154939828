/*
 * Decides which store items, categories, chapters, mystery boxes, item packs and limited-time
 * offers are visible or badged, based on reference data, inventory, clan state and mission
 * progress. Most lookups filter through IsHiddenInStore. Each badge predicate pairs a non-empty
 * badge text with CanHaveBadge, which requires the item to be craftable, or buyable and addable.
 * Category and craft badge lookups scan _overridenBadgedStoreItems and return the first match in
 * list order. Store-wide picks take the lowest sale order. Markable badge marks are stored per
 * item in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// The play's model for managing the play data. This class is a wrapper of <see cref="PlayRules"/>.
	/// </summary>
	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// Checks is the specific weapon or drone weapon is upgraded.
		/// </summary>
		/// <returns><c>true</c>, if weapon upgraded, <c>false</c> otherwise.</returns>
		/// <param name="id">Specified weapon id or support drone weapon id.</param>
		/// <param name="inventoryIndex">The inventory index for drone weapon.</param>
		public bool IsWeaponUpgraded(string id, int inventoryIndex)
		{
			// An owned weapon id is answered here and never reaches the drone branch; any upgrade
			// count above zero counts as upgraded.
			if(rules.gameState.Inventory.HasWeapon(id))
			{
				PlayerWeaponDescriptor weapon = Env.player.GetWeapon(id);
				return weapon.GetUpgradesCount() > 0;
			}
			else if(rules.gameState.Inventory.HasSupportDroneWeaponsWithId(id) && rules.gameState.Inventory.HasSupportDroneWeapon(inventoryIndex))
			{
				// Drone weapons have no upgrade count, so the level is derived from the XP stored
				// at inventoryIndex. Only a level above 1 counts; a null level (XP matching no
				// level) also returns false.
				EntityRef coruptPart = reference.Get<EntityRef>(id);
				long xp = rules.gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
				SupportDroneWeaponLevelRef level = rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(coruptPart, xp);
				return level != null && level.level > 1;
			}
			return false;
		}

		public CategoryRef GetItemCategory(StoreItemRef item)
		{
			string categoryId = item.Get_category_id();
			// Items without a category id return null instead of looking up an empty key.
			if(string.IsNullOrEmpty(categoryId)) {
				return null;
			}
			CategoryRef category = Env.play.reference.Get<CategoryRef>(categoryId);
			return category;
		}

		public CategoryRef GetStoreCategoryForWeaponType(WeaponType type)
		{
			CategoryRef category = null;
			List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
			List<PlayerWeaponRef> playerWees = Env.play.reference.GetAll<PlayerWeaponRef>();
			// Takes weapons of the given type in reference order and returns the category of the
			// first one whose store item has a non-empty category id. Weapons with no store item
			// or no category are skipped, and null is returned if nothing matches.
			foreach(PlayerWeaponRef playerWeaponRef in playerWees) {
				if(playerWeaponRef.Get_type() == type) {
					// This linear search runs once per matching weapon, so the cost grows with
					// weapons times store items.
					StoreItemRef storeItem = storeItems.Find(i => i.item.id == playerWeaponRef.id);
					if(storeItem != null) {
						string categoryId = storeItem.Get_category_id();
						if(!string.IsNullOrEmpty(categoryId)) {
							category = reference.Get<CategoryRef>(categoryId);
							break;
						}
					}
				}
			}
			return category;
		}

		public IEnumerable<StoreItemRef> GetOrderedStoreItemsInStore(Func<StoreItemRef, bool> filter)
		{
			// _orderedStoreItems, when set, supplies the display order; otherwise reference order
			// is used. Because of &&, IsHiddenInStore runs only for items that pass the filter,
			// and evaluation is deferred until the result is enumerated.
			if(_orderedStoreItems != null) {
				return _orderedStoreItems.Where(i => filter(i) && !IsHiddenInStore(i));
			}
			return GetStoreItemsInStore(filter);
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStore(Func<StoreItemRef, bool> filter)
		{
			return reference.GetAll<StoreItemRef>().Where(i => filter(i) && !IsHiddenInStore(i));
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStoreCraftCategory()
		{
			return GetStoreItemsInStore(GetCraftCategoryFilter());
		}

		public Func<StoreItemRef, bool> GetCraftCategoryFilter()
		{
			// The all-category craft filter accepts only weapons. The per-category overload below
			// also accepts body skins and excludes ONLY_IN_STORE items.
			return s => s.item is PlayerWeaponRef && Env.store.CanBeCrafted(s);
		}
		
		public Func<StoreItemRef, bool> GetCraftCategoryFilter(string categoryId)
		{
			return s => (s.item is PlayerWeaponRef || s.item is PlayerBodySkinRef) && Env.store.CanBeCrafted(s) && s.Get_category_id() == categoryId && s.visibilityType != StoreItemVisibilityType.ONLY_IN_STORE;
		}

		public Func<StoreItemRef, bool> GetCustomCategoryFilter(string categoryId)
		{
			return s => s.Get_category_id() == categoryId;
		}

		private bool IsItemArmor(StoreItemRef sItem)
		{
			return sItem.item is ArmorRef;
		}

		public bool IsUpgradeHidden(UpgradeRef upgrade)
		{
			// Only base upgrades of the tier parameter are hidden; every other upgrade kind is
			// shown.
			return (upgrade is BaseUpgradeRef) && (upgrade as BaseUpgradeRef).parameter_id == UpgradeType.base_parameter_tier;	   
		}

		public bool IsOnSale(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			// Any of the four currencies having a new price above zero marks a sale, but the item
			// must also be buyable and addable for the given pair.
			bool isOnSale = HasNewPrice(sItemRef, CountableItemType.sc) || HasNewPrice(sItemRef, CountableItemType.hc) || HasNewPrice(sItemRef, CountableItemType.tc) || HasNewPrice(sItemRef, CountableItemType.fc);
			bool bable = Env.store.CanBeBought(sItemRef) && Env.store.CanBeAdded(buyingItem.id, mainItem.id);
			return (isOnSale && bable);
		}

		public bool CanHaveBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			// && binds tighter than ||, so the item qualifies if it is craftable, or if it is both
			// buyable and addable.
			var craftable = rules.CanCraftItem(sItemRef.item) || Env.store.CanBeBought(sItemRef) && Env.store.CanBeAdded(buyingItem.id, mainItem.id);
			var mboxWithMoreValueTiedToBadge = false;
			// A mystery box loses its own badge when any content would show a box badge. Contents
			// are checked through IsWithBoxBadge, which calls back into CanHaveBadge for each
			// content item.
			if (sItemRef is MysteryBoxRef)
			{
				mboxWithMoreValueTiedToBadge = (sItemRef as MysteryBoxRef).items.Any(i => IsWithBoxBadge(reference.Get<StoreItemRef>(i.storeItemId)));
			}
			return craftable && !mboxWithMoreValueTiedToBadge;
		}
		
		public bool IsWithItemBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			// The badge kinds differ only in which badge text must be non-empty; all of them share
			// the CanHaveBadge condition.
			return !string.IsNullOrEmpty(sItemRef.Get_lid_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithCategoryBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_category_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithStoreBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_store_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithCraftBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_craft_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithBoxBadge(StoreItemRef sItemRef)
		{
			// Box contents have no separate buying or main item, so the store item's own entity is
			// passed as both.
			return !string.IsNullOrEmpty(sItemRef.Get_lid_box_badge_text()) && CanHaveBadge(sItemRef.item, sItemRef.item, sItemRef);
		}

		public StoreItemRef GetStoreItemWithCategoryBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category.id, si => IsWithCategoryBadge(si.item, si.item, si));
		}

		public StoreItemRef GetStoreItemWithStoreBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category.id, si => IsWithStoreBadge(si.item, si.item, si));
		}

		private StoreItemRef GetStoreItemWithBadgeInCategory(string categoryId, Func<StoreItemRef, bool> badgeCheckFunction)
		{
			// Only items in _overridenBadgedStoreItems are candidates. This compares the raw
			// category_id field, not Get_category_id.
			for(int i = 0; i < _overridenBadgedStoreItems.Count; i++) {
				StoreItemRef storeItem = _overridenBadgedStoreItems[i];
				if(storeItem.category_id == categoryId && badgeCheckFunction(storeItem) && !IsHiddenInStore(storeItem)) {
					return storeItem;
				}
			}
			return null;
		}

		public StoreItemRef GetSkinStoreItemWithBadgeInStore()
		{
			// No badge check is applied here: the result is the visible body_skin item with the
			// lowest sale order, or null.
			var storeSkins = GetStoreItemsInStore(si => Env.play.GetCustomCategoryFilter("body_skin")(si)).ToList();
			return storeSkins.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}
		
		public StoreItemRef GetStoreItemWithBadgeInStore()
		{
			// Picks at most one store-badged item per in-store category, drops categories without
			// one, then returns the lowest sale order among them.
			IEnumerable<StoreItemRef> storeItems = reference.GetAll<CategoryRef>().Where(c => c.in_store).Select(c => GetStoreItemWithStoreBadgeInCategory(c)).Where(i => i != null);
			return storeItems.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		public StoreItemRef GetStoreItemWithBadgeInCraft()
		{
			for(int i = 0; i < _overridenBadgedStoreItems.Count; i++) {
				StoreItemRef storeItem = _overridenBadgedStoreItems[i];
				// Craft badges are only considered on weapon items.
				if(storeItem.item is PlayerWeaponRef && IsWithCraftBadge(storeItem.item, storeItem.item, storeItem) && !IsHiddenInStore(storeItem)) {
					return storeItem;
				}
			}
			return null;
		}

		public bool IsWithBadge(ChapterRef chapter)
		{
			bool chapterHasBadge = !string.IsNullOrEmpty(chapter.Get_lid_badge_text());
			AssetBundlePack.Status packStatus = chapter.GetStatus();
			// UpToDate and Unloaded both count as a ready pack. A badge shows when the text is set
			// and the pack is not ready, or the chapter is a promo. Example: a non-promo chapter
			// whose pack is UpToDate gets no badge.
			bool hasReadyPack = packStatus == AssetBundlePack.Status.UpToDate || packStatus == AssetBundlePack.Status.Unloaded;
			bool isPromo = chapter.Get_promo();
			return chapterHasBadge && (!hasReadyPack || isPromo);
		}

		public ChapterRef GetChapterWithBadge()
		{
			return reference.GetAll<ChapterRef>().FirstOrDefault(c => IsWithBadge(c));
		}

		
		/// Markable badge


		public bool IsItemMarked(StoreItemRef item)
		{
			// A missing PlayerPrefs key reads as 0, so unmarked is the default until
			// ToggleItemMark writes 1.
			return PlayerPrefs.GetInt(STORE_ITEM_MARK_PREFIX + item.id) > 0;
		}

		public void ToggleItemMark(StoreItemRef item, bool mark)
		{
			PlayerPrefs.SetInt(STORE_ITEM_MARK_PREFIX + item.id, mark ? 1 : 0);
		}

		public bool IsMarkableBadgeSupported(StoreItemRef item)
		{
			return false;
		}

		private bool IsMarkableBadgeTriggered(StoreItemRef item)
		{
			return false;
		}

		public bool IsWithMarkableBadge(StoreItemRef item)
		{
			if(IsMarkableBadgeSupported(item)) {
				return IsMarkableBadgeTriggered(item) && !IsItemMarked(item);
			}
			return false;
		}

		public void RefreshMarkableBadge(StoreItemRef item, bool selected)
		{
			// While the badge is triggered, selecting the item marks it and deselecting leaves the
			// mark. When it is not triggered, the mark is cleared, so a later trigger shows the
			// badge again.
			if(IsMarkableBadgeSupported(item)) {
				if(IsMarkableBadgeTriggered(item)) {
					if(selected) {
						ToggleItemMark(item, true);
					}
				} else {
					ToggleItemMark(item, false);
				}
			}
		}

		public bool HasNewPrice(StoreItemRef item, CountableItemType currency)
		{
			// A new price of zero or less means no discounted price in that currency.
			return (rules.GetNewPrice(item, currency) > 0);
		}

		/// <summary>
		/// Determines whether a specific store item is hidden in store
		/// </summary>
		/// <returns><c>true</c> if a specific store item is hidden in store; otherwise, <c>false</c>.</returns>
		/// <param name="sItem">specific store item.</param>
		public bool IsHiddenInStore(StoreItemRef sItem)
		{
			// Clan item
			if(sItem.item is IClanItem && !Env.clan.rules.IsInClan()) {
				// Clan items are hidden from players outside a clan before any other rule is
				// checked. The checks that follow run in order: the first three can only hide, the
				// next three can only force visibility and override the hidden flags at the end.
				return true;
			}

			// Item pack
			if(sItem is ItemPackRef) {
				// An item pack stays visible only while it holds a weapon the player does not own.
				var isItemPackAvailable = IsItemPackAvailable(sItem as ItemPackRef);
				if (!isItemPackAvailable)
				{
					return true;
				}
			}
			
			// Mbox
			if (sItem is MysteryBoxRef)
			{
				var mboxItems = (sItem as MysteryBoxRef).items;
				bool hasAvailableItemInMbox = false;
				// The loop stops at the first content that can still be added. A box with no
				// contents, or with nothing addable, is hidden.
				for (int i = 0; i < mboxItems.Count && !hasAvailableItemInMbox; i++)
				{
					var itemInMbox = reference.Get<StoreItemRef>(mboxItems[i].storeItemId);
					hasAvailableItemInMbox |= Env.store.CanBeAdded(itemInMbox.item.id, string.Empty);
				}
				if (!hasAvailableItemInMbox)
				{
					return true;
				}
			}
			
			// If item available
			if(!(sItem.item is SupportDroneWeaponRef) && rules.gameState.Inventory.HasItem(sItem.item.id)) {
				// Owned items are shown whatever their hidden flags say. Support drone weapons
				// skip this shortcut and go on to the later checks.
				return false;
			}
			
			// Holding any ingredient of the item's craft recipe keeps the item visible.
			if(sItem.craftRecipe != null && Env.store.GetAmountOfIngredients(sItem.craftRecipe) > 0) {
				return false;
			}
			
			string info;
			Action action;
			// Only the success of the redirect lookup matters here; the info and action outputs
			// are ignored.
			if(sItem.Get_redirect_enabled() && StoreScreenContent.GetRedirectInfo(sItem, out info, out action)) {
				return false;
			}
			
			string missionAfterId = sItem.Get_hidden_after_mission();
			string missionBeforeId = sItem.Get_hidden_before_mission();
			int clanLevelAfter = sItem.Get_hidden_after_clan_level();
			int clanLevelBefore = sItem.Get_hidden_before_clan_level();
			
			// An empty mission id disables that rule. The item is hidden once the "after" mission
			// is completed, and stays hidden until the "before" mission is completed.
			return sItem.Get_hidden() ||
				(!string.IsNullOrEmpty(missionAfterId) && rules.IsMissionCompleted(missionAfterId)) ||
				(!string.IsNullOrEmpty(missionBeforeId) && !rules.IsMissionCompleted(missionBeforeId)) ||
				!IsVisibleByClanLevel(clanLevelBefore, clanLevelAfter);
		}

		private bool IsVisibleByClanLevel(int before, int after)
		{
			// Zero means no bound, and players outside a clan count as level 0. "before" works as
			// a minimum level and "after" as a maximum. Example: before=3 hides the item at level
			// 2 and shows it at level 3; after=5 hides it at level 6.
			if(before == 0 && after == 0) {
				return true;
			}
			int clanLevel = Env.clan.rules.IsInClan() ? Env.clan.rules.GetClanLevel() : 0;
			bool beforeResult = (before == 0 || clanLevel >= before);
			bool afterResult = (after == 0 || clanLevel <= after);
			return beforeResult && afterResult;
		}

		public bool IsCraftPartStoreItemAvailableForBuy(StoreItemRef storeItem)
		{
			// Lock state is evaluated at the current server time. After that come visibility and
			// addability, and finally at least one positive price is required, so items with no
			// positive price in any of the four currencies are not buyable here.
			if(Env.play.rules.IsStoreItemLockedByChapter(storeItem, Env.serverTime.UtcNow)) {
				return false;
			}
			
			if(Env.play.IsHiddenInStore(storeItem)) {
				return false;
			}
			
			if(!Env.store.CanBeAdded(storeItem.item.id, string.Empty)) {
				return false;
			}
			
			return (Env.play.rules.GetPrice(storeItem, CountableItemType.hc) > 0 || 
				Env.play.rules.GetPrice(storeItem, CountableItemType.sc) > 0 || 
				Env.play.rules.GetPrice(storeItem, CountableItemType.tc) > 0 ||
				Env.play.rules.GetPrice(storeItem, CountableItemType.fc) > 0);
		}

		public MysteryBoxRef GetAnyMysteryBox()
		{
			// Returns the first box in reference order whose category is in the store and which is
			// not hidden.
			foreach(var mbox in reference.GetAll<MysteryBoxRef>()) {
				if(!reference.Get<CategoryRef>(mbox.Get_category_id()).in_store) {
					continue;
				}
				if(IsHiddenInStore(mbox)) {
					continue;
				}
				return mbox;
			}
			return null;
		}
		
		private bool CheckMBoxContainsFuseComponents(EntityRef fusableItem, MysteryBoxRef box)
		{
			// A box qualifies if any content's fused item gives a positive fusion value for the
			// fusable item's kind. Entities that are neither drones nor drone weapons never match.
			for (int i = 0; i < box.items.Count; ++i)
			{
				StoreItemRef storeItem = reference.Get<StoreItemRef>(box.items[i].storeItemId);
				IFusedItemRef fusedItem = rules.GetFusedItem(storeItem.item, storeItem.inventoryIndex);
				if (fusedItem == null)
				{
					continue;
				}

				if (fusableItem is SupportDroneRef && fusedItem.fusion_value_for_drone > 0)
				{
					return true;
				}

				if (fusableItem is SupportDroneWeaponRef && fusedItem.fusion_value_for_drone_weapon > 0)
				{
					return true;
				}
			}

			return false;
		}

		public MysteryBoxRef GetMysteryBoxForFusableItem(EntityRef fusableItem)
		{
			foreach (var mbox in reference.GetAll<MysteryBoxRef>())
			{
				if (!reference.Get<CategoryRef>(mbox.Get_category_id()).in_store)
				{
					continue;
				}

				if (IsHiddenInStore(mbox))
				{
					continue;
				}

				if (CheckMBoxContainsFuseComponents(fusableItem, mbox))
				{
					return mbox;
				}
			}

			return null;
		}

		/// <summary>
		/// Get the current PVP event which includes the specified item in its rewards, or null if none of the events contains it.
		/// The allowed item should be the one could not be mbox content or item pack content.
		/// </summary>
		/// <returns>The current event with reward.</returns>
		/// <param name="item">The specified item.</param>
		public PVPEventRef GetCurrentEventWithReward(StoreItemRef item)
		{
			// Containers are rejected up front. A missing leaderboards service is treated as
			// having no events, and the first event whose rewards list the item's id wins.
			if(item is MysteryBoxRef || item is ItemPackRef) {
				return null;
			}
			List<PVPEventRef> events = Env.leaderboards == null ? new List<PVPEventRef>() : Env.leaderboards.GetCurrentPVPEventsRefs();
			if(events.Count > 0) {
				foreach(PVPEventRef pvpEvent in events) {
					if(pvpEvent.rewards.Exists(r => r.store_item_ids.Contains(item.id))) {
						return pvpEvent;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the current Clan event which includes the specified item in its rewards, or null if none of the events contains it.
		/// The allowed item should be the one could not be mbox content or item pack content.
		/// </summary>
		/// <returns>The current event with reward.</returns>
		/// <param name="item">The specified item.</param>
		public ClanWarSeasonRef GetCurrentClanEventWithReward(StoreItemRef item)
		{
			if(item is MysteryBoxRef || item is ItemPackRef) {
				return null;
			}

			// A clan event needs both an active season and a non-empty season ref. Find can return
			// null for an unknown id, and that case is checked.
			if (!Env.clan.rules.HasActiveClanSeason())
			{
				return null;
			}

			var clanClanWarSeasonId = Env.clan.rules.GetClanState().seasonRef;
			if (!string.IsNullOrEmpty(clanClanWarSeasonId))
			{
				var seasonRef = rules.reference.Find<ClanWarSeasonRef>(clanClanWarSeasonId);
				if (seasonRef != null && seasonRef.rewards != null && seasonRef.rewards.Exists(r => r.store_item_ids.Contains(item.id)))
				{
					return seasonRef;
				}
			}
			return null;
		}

		public bool IsItemInCurrentVIPGoals(StoreItemRef item)
		{
			// Only the reward tier at the next goal's level is searched. Matching compares
			// underlying entity ids, so a different store item for the same entity also counts.
			var vipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if(vipEvent == null) {
				return false;
			}
			VIPEventRewardRef rewardRef = GetNextVIPGoal();
			if(rewardRef == null) {
				return false;
			}
			foreach(var reward in vipEvent.rewards) {
				if(reward.level == rewardRef.level) {
					foreach(var storeItem in reward.store_items) {
						if(storeItem.item.id == item.item.id) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Get the item pack which contains the specified item, or null if the item pack not found.
		/// The allowed item should be the one could not be mbox content or item pack content.
		/// </summary>
		/// <returns>The item pack with content.</returns>
		/// <param name="item">The specified item.</param>
		public ItemPackRef GetItemPackWithContent(StoreItemRef item)
		{
			if(item is MysteryBoxRef || item is ItemPackRef) {
				return null;
			}

			// Returns the first pack in reference order that is in an in-store category, contains
			// the item, is not hidden and is available.
			foreach(var itemPack in reference.GetAll<ItemPackRef>()) {
				if(!itemPack.category.in_store) {
					continue;
				}

				if(!itemPack.storeItems.Contains(item)) {
					continue;
				}
				
				if(IsHiddenInStore(itemPack)) {
					continue;
				}

				if(!Env.store.IsItemAvailable(itemPack)) {
					continue;
				}

				return itemPack;
			}
			return null;
		}

		/// <summary>
		/// Determines whether a specific item pack is available.
		/// </summary>
		/// <returns><c>true</c> if this instance is item pack available the specified itemPack; otherwise, <c>false</c>.</returns>
		/// <param name="itemPack">Item pack.</param>
		public bool IsItemPackAvailable(ItemPackRef itemPack)
		{
			// Only a weapon the player does not own makes a pack available. Other content types
			// never do, and an empty pack is unavailable.
			foreach(var csi in itemPack.storeItems)
			{
				EntityRef item = csi.item;
				if( (item is PlayerWeaponRef && !rules.gameState.Inventory.HasWeapon(item.id)) )
				{
					return true;
				}
			}
			return false;
		}

		public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
		{
			// Walks watchdog items from last to first and returns the first limited-time offer
			// whose two item packs are both available. Ids that Find cannot resolve, and offers
			// with an unavailable pack, are skipped.
			for(int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; --i) 
			{
				WatchdogItem watchdogItem = rules.gameState.WatchdogItems[i];
				EntityRef watchdogEntity = reference.Find<EntityRef>(watchdogItem.Id);
				if(watchdogEntity is LimitedTimeOfferRef)
				{
					var limitedOffer = watchdogEntity as LimitedTimeOfferRef;
					var itemPack1 = reference.Get<ItemPackRef>(limitedOffer.item_pack_1);
					var itemPack2 = reference.Get<ItemPackRef>(limitedOffer.item_pack_2);
					if (IsItemPackAvailable(itemPack1) && IsItemPackAvailable(itemPack2))
					{
						// Exposed only if items from item pack are exposed
						return watchdogEntity as LimitedTimeOfferRef;
					}
				}
			}
			return null;
		}
	}
}
