/*
 * Store panel for one clan war map: it shows a zoomable map preview and decides which buy, craft,
 * redirect and equip controls and lock plates appear. On activation it finds the preview,
 * subscribes to leaderboard and watchdog-expiry messages, initialises the preview and runs
 * UpdateButtons. Refreshes, purchases and those messages run UpdateButtons again. UpdateButtons
 * reads the clan inventory and access rights, then picks _purchasedItem before the button logic,
 * which compares that item's id with the map id. Zooming swaps between a scrollable map and a
 * fitted overview using three UI animations. Update leaves the screen once the player is no longer
 * in a clan.
 */
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentClanMaps : StoreScreenContent, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization ItemName;

		public LabelLocalization ItemDescription;

		public GameObject EquipButton;

		public GameObject EquippedPlate;

		public GameObject CraftButton;

		public GameObject RedirectButton;

		public LabelLocalization RedirectButtonLabel;

		public LabelLocalization OrLabel;

		public LabelLocalization InfoLabel;

		public GameObject LockedPlate;

		public LabelLocalization LockedLabel;

		public GameObject LockedPlateAdditional;

		public LabelLocalization LockedLabelAdditional;

		public Transform TopButtonPosition;

		public Transform BottomButtonPosition;

		public Transform CraftProgressOffset;

		public Transform CommonOffset;

		public Transform IconContainer;

		public GameObject overlayContainer;

		public GameObject cheatButtons;

		public TwoStatesTab zoomButton;

		public UIAnimationRotation rotateAnimation;

		public UIAnimationScaleAbsolute zoomAnimation;

		public UIAnimationMoveAbsolute mapMoveAnimation;

		public UIWidget previewArea;

		public CustomPanelClipRect scrollClipUpdater;

		public Camera modelCamera;

		public UIHintMessage hint;

		/// <summary>
		/// Set by UpdateRedirectInfo through GetRedirectInfo and run by OnRedirect; it is cleared
		/// on every button update so an old redirect is not reused.
		/// </summary>
		private Action _redirect;

		private CraftProgressPlate _craftProgressPlate;

		/// <summary>
		/// The item the buy buttons sell: the map itself, or a store item for the recipe's first
		/// craft part when the map can't be crafted yet.
		/// </summary>
		private StoreItemRef _purchasedItem;

		private MapPreview _mapPreview;

		private UIScrollView _mapScroll;

		/// <summary>
		/// Claims clan war map items, except those flagged coming soon.
		/// </summary>
		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is ClanWarFieldRef && !storeItem.Get_coming_soon();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();
			UpdateCraftParts();
			UpdateButtons();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// The preview and its scroll view are looked up only on first activation; selecting
			// the zoom button makes zoomed-in the starting state.
			if (_mapPreview == null)
			{
				_mapPreview = base.GetComponentsInChildren<MapPreview>(true).FirstOrDefault();
				_mapScroll = _mapPreview.gameObject.GetComponent<UIScrollView>();
				zoomButton.SetSelected(true);
			}
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);
			// Init needs _mapPreview, so it runs after the lookup above.
			Init(storeItem.item as ClanWarFieldRef);
			ItemName.nonLocalizedText = Env.play.GetLocalizedName(storeItem);
			ItemDescription.nonLocalizedText = Strings.GetString(storeItem.Get_lid_info());
			UpdateCraftParts();
			UpdateButtons();
			cheatButtons.SetActive(false);
			StartCoroutine(ActivateCoroutine());
		}

		private IEnumerator ActivateCoroutine()
		{
			// Puts the overlay on the HUD layer and turns it off for one frame, then back on.
			NGUITools.SetLayer(overlayContainer, LayerMask.NameToLayer("HUD"));
			overlayContainer.SetActive(false);
			yield return null;
			overlayContainer.SetActive(true);
		}

		protected override void OnDeactivate()
		{
			// Resetting the button here means the next activation's Init, which reads
			// zoomButton.selected, starts zoomed in.
			zoomButton.SetSelected(true);
			base.OnDeactivate();
			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override Transform GetBuyButtonPosition()
		{
			// With buy buttons present the layout uses the bottom anchor, otherwise the top one.
			if (_buyButtons.Count != 0)
			{
				return BottomButtonPosition;
			}
			return TopButtonPosition;
		}

		protected override void OnBuy(CountableItemType currency, long price)
		{
			// Buys _purchasedItem, which may be a craft part rather than the map; Buy runs as the
			// success callback.
			Env.play.TryToBuy(_purchasedItem, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
		{
			Env.clan.inventoryRules.BuyClanItem(storeItem, currency, price, withConversion);
			// Refresh rebuilds the controls from the new inventory before the purchase message is
			// sent.
			Refresh();
			OnRefreshInvoked();
			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
		}

		private IEnumerator Start()
		{
			SetZoom(value: true, instant: true);
			// The scroll position is reset only after the frame has finished drawing.
			yield return new WaitForEndOfFrame();
			_mapScroll.ResetPosition();
		}

		protected override void Awake()
		{
			base.Awake();
			_craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
		}

		protected void Update()
		{
			// Checked every frame, so leaving the clan closes the screen while it is open.
			if (!Env.clan.rules.IsInClan())
			{
				ScreensManager.Instance.GoBack();
			}
		}

		private void Init(ClanWarFieldRef mapRef)
		{
			IconContainer.DestroyChildren();
			_mapPreview.Init(mapRef);
			SetZoom(zoomButton.selected, instant: true);
		}

		private void UpdateCraftParts()
		{
			_craftProgressPlate.Init(storeItem);
		}

		private void UpdateButtons()
		{
			// Without bundle content, controls are disabled or hidden and no inventory state is
			// read.
			if (!IsBundleContentAvailable())
			{
				HideAllControls();
				return;
			}
			string id = storeItem.item.id;
			bool inClan = Env.clan.rules.IsInClan();
			// Outside a clan a new ClanInventoryData stands in for the clan state, and
			// hasEnoughAccess is false.
			ClanInventoryData clanInventoryData = (inClan ? Env.clan.rules.GetClanState().clanInventory : new ClanInventoryData());
			bool hasEnoughAccess = inClan && Env.clan.rules.ICanEquipClanMapBase(Env.clan.rules.GetCurrentMember());
			bool obtained = clanInventoryData.HasBaseMap(id);
			// Equipped requires the map to be owned and its id to equal the clan's equipped base
			// map.
			bool equipped = obtained && string.Equals(clanInventoryData.GetEquippedBaseMap(), id);
			bool canBeCraftedNow = Env.store.CanBeCraftedNow(storeItem);
			// Must run first: UpdateBuyAndCraftButtons detects part sales by comparing
			// _purchasedItem's id with the map id.
			UpdatePurchasedItem(obtained, canBeCraftedNow);
			UpdateBuyAndCraftButtons(id, obtained, equipped, canBeCraftedNow, hasEnoughAccess);
			UpdateEquipButton(id, obtained, equipped, hasEnoughAccess);
		}

		private void UpdatePurchasedItem(bool obtained, bool canBeCraftedNow)
		{
			_purchasedItem = storeItem;
			// Only for an unowned map with a recipe that can't be crafted now: the first store
			// item in the same category selling the first ingredient's part and available to buy
			// replaces the map; if none is found the map stays.
			if (!obtained && !canBeCraftedNow && storeItem.craftRecipe != null)
			{
				List<StoreItemRef> storeItemsInCategoryFor = Env.play.GetStoreItemsInCategoryFor(Env.play.reference.Get<EntityRef>(storeItem.craftRecipe.ingredients[0].craftPartId), storeItem.Get_category_id());
				StoreItemRef storeItemRef = storeItemsInCategoryFor.Find((StoreItemRef si) => Env.play.IsCraftPartStoreItemAvailableForBuy(si));
				if (storeItemRef != null)
				{
					_purchasedItem = storeItemRef;
				}
			}
		}

		private bool UpdateRedirectInfo(bool obtained, bool equipped, bool canBeCrafted, bool canBeCraftedNow, bool purchaseCraftItem, bool hasEnoughAccess)
		{
			_redirect = null;
			bool hasRedirect = false;
			// A redirect is looked up only when the map is unowned, not craftable now, no part is
			// on sale, and it is either craftable in principle or has redirect enabled.
			if (!obtained && !canBeCraftedNow && !purchaseCraftItem && (canBeCrafted || storeItem.Get_redirect_enabled()))
			{
				string redirectText;
				hasRedirect = GetRedirectInfo(_purchasedItem, out redirectText, out _redirect, null);
				RedirectButtonLabel.nonLocalizedText = redirectText;
			}
			RedirectButton.SetActive(hasRedirect);
			if (!hasRedirect && !purchaseCraftItem)
			{
				string infoText = string.Empty;
				if (canBeCrafted)
				{
					// For a craftable map: not craftable now gives the unavailable text, craftable
					// now without access gives the leader-only text, otherwise the
					// all-parts-gathered text.
					infoText = ((!canBeCraftedNow) ? Strings.GetString("LID_CRAFT_PART_UNAVAILABLE") : ((!hasEnoughAccess) ? Strings.GetString("LID_ONLY_CLAN_LEADER_CAN_CRAFT_MAP") : Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW")));
				}
				// An owned, unequipped map without access overrides that text with the leader-only
				// equip message.
				if (obtained && !equipped && !hasEnoughAccess)
				{
					infoText = Strings.GetString("LID_ONLY_CLAN_LEADER_CAN_EQUIP_MAP");
				}
				InfoLabel.nonLocalizedText = infoText;
			}
			else
			{
				InfoLabel.nonLocalizedText = string.Empty;
			}
			return hasRedirect;
		}

		private void UpdateBuyAndCraftButtons(string itemId, bool obtained, bool equipped, bool canBeCraftedNow, bool hasEnoughAccess)
		{
			bool canBeCrafted = Env.store.CanBeCrafted(storeItem);
			// True when UpdatePurchasedItem swapped in a craft part.
			bool purchaseCraftItem = _purchasedItem.item.id != itemId;
			bool hasRedirect = UpdateRedirectInfo(obtained, equipped, canBeCrafted, canBeCraftedNow, purchaseCraftItem, hasEnoughAccess);
			int unlockLevel = Env.play.GetUnlockLevel(_purchasedItem);
			int unlockClanLevel = Env.play.GetUnlockClanLevel(_purchasedItem);
			// Unlock levels come from _purchasedItem, e.g. unlockLevel 12 with _level 10 locks by
			// player level.
			bool lockedByLevel = unlockLevel > _level;
			bool lockedByClanLevel = unlockClanLevel > _clanLevel;
			// The lock plates appear only for an unowned map with no redirect that cannot be
			// crafted.
			bool locked = !obtained && (lockedByLevel || lockedByClanLevel) && !hasRedirect && !canBeCrafted;
			LockedPlate.SetActive(locked);
			LockedPlateAdditional.SetActive(locked);
			if (locked)
			{
				// When both locks apply, the player-level text wins.
				string lockText = ((!lockedByLevel) ? Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", unlockClanLevel) : Strings.GetStringFormat("LID_LOCK_LEVEL", unlockLevel));
				LockedLabel.nonLocalizedText = lockText;
				LockedLabelAdditional.nonLocalizedText = lockText;
				HideBuyButtons();
			}
			else if (!hasRedirect && (!canBeCrafted || purchaseCraftItem) && Env.store.CanBeAdded(itemId, string.Empty))
			{
				// Buy buttons appear when there is no redirect, the map is not craftable or a part
				// is on sale, and the store can add the map id.
				GenerateBuyButtons(_purchasedItem);
			}
			else
			{
				HideBuyButtons();
			}
			// Crafting is offered only to members with access, for a craftable map, when the map
			// itself is the sale; it is clickable only when craftable now.
			CraftButton.SetActive(hasEnoughAccess && canBeCrafted && !purchaseCraftItem);
			SetButtonEnabled(CraftButton, canBeCraftedNow);
			// The "or" label shows only between exactly two buy buttons.
			OrLabel.gameObject.SetActive(_buyButtons.Count == 2);
		}

		private void UpdateEquipButton(string itemId, bool obtained, bool equipped, bool hasEnoughAccess)
		{
			// The equip button starts hidden; it is shown only for an owned, unequipped map with
			// access, no clan-level lock, and store permission.
			EquipButton.SetActive(value: false);
			EquippedPlate.SetActive(equipped);
			if (!obtained || equipped)
			{
				return;
			}
			if (storeItem.item is ClanWarFieldRef && Env.clan.rules.IsInClan() && !hasEnoughAccess)
			{
				return;
			}
			int clanLevelToUnlockItem = Env.clan.inventoryRules.GetClanLevelToUnlockItem(itemId);
			// A clan-level lock on an owned map reuses the lock plates with the clan-level text.
			bool lockedByClanLevel = Env.clan.inventoryRules.IsItemLockedByClanLevel(itemId, storeItem.inventoryIndex);
			string lockText = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", clanLevelToUnlockItem);
			if (lockedByClanLevel)
			{
				LockedPlate.SetActive(value: true);
				LockedPlateAdditional.SetActive(value: true);
				LockedLabel.nonLocalizedText = lockText;
				LockedLabelAdditional.nonLocalizedText = lockText;
			}
			else if (Env.store.CanItemBeEquipped(itemId, storeItem.inventoryIndex))
			{
				EquipButton.SetActive(value: true);
				SetButtonEnabled(EquipButton, true);
			}
		}

		protected override void HideBuyButtons()
		{
			base.HideBuyButtons();
			OrLabel.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Only the equipped and lock plates are hidden; craft, equip and buy buttons stay visible
		/// but disabled.
		/// </summary>
		private void HideAllControls()
		{
			EquippedPlate.SetActive(value: false);
			LockedPlate.SetActive(value: false);
			SetButtonEnabled(CraftButton, false);
			SetButtonEnabled(EquipButton, false);
			_buyButtons.ForEach(delegate(StoreBuyButton b)
			{
				b.SetEnabled(false);
			});
		}

		private void OnZoomAnimationFinished()
		{
			// Scrolling and markers are on only in the zoomed-in state.
			_mapScroll.enabled = zoomButton.selected;
			_mapPreview.SetShowMarkers(zoomButton.selected);
		}

		/// <summary>
		/// Computes zoom-out targets: the map is measured on screen through the model camera
		/// against the preview area measured through the UI camera. Scale is the area's smaller
		/// side over the map's larger side, e.g. area 800x600 and map 1200x900 give 600/1200 = 0.5.
		/// The scale is applied briefly to find the map centre, then rotation and zoom return to
		/// their first frames for playback.
		/// </summary>
		private void SetupZoomoutAnimations()
		{
			mapMoveAnimation.from = Vector2.zero;
			mapMoveAnimation.SetFirstFrame();
			zoomAnimation.SetFirstFrame();
			// The map is measured with rotation at its last frame and zoom at its first.
			rotateAnimation.SetLastFrame();
			Transform scrollTransform = _mapScroll.transform;
			_mapScroll.UpdateScrollbars();
			Bounds bounds = _mapScroll.bounds;
			Vector3 mapMin = scrollTransform.TransformPoint(bounds.min);
			Vector3 mapMax = scrollTransform.TransformPoint(bounds.max);
			mapMin = modelCamera.WorldToScreenPoint(mapMin);
			mapMax = modelCamera.WorldToScreenPoint(mapMax);
			Vector3[] worldCorners = previewArea.worldCorners;
			Vector3 areaMin = worldCorners[0];
			Vector3 areaMax = worldCorners[2];
			areaMin = UICamera.mainCamera.WorldToScreenPoint(areaMin);
			areaMax = UICamera.mainCamera.WorldToScreenPoint(areaMax);
			Vector3 areaSize = areaMax - areaMin;
			Vector3 mapSize = mapMax - mapMin;
			float scale = Math.Min(areaSize.x, areaSize.y) / Mathf.Max(mapSize.x, mapSize.y);
			zoomAnimation.to = new Vector2(scale, scale);
			zoomAnimation.SetLastFrame();
			Vector3 centerOfCorners = Utils.GetCenterOfCorners(worldCorners);
			Vector3 screenCenter = UICamera.mainCamera.WorldToScreenPoint(centerOfCorners);
			// Uses the map's own depth so ScreenToWorldPoint returns a point in the map's plane.
			screenCenter.z = mapMoveAnimation.cachedTransform.position.z;
			Vector3 targetPosition = modelCamera.ScreenToWorldPoint(screenCenter);
			mapMoveAnimation.from = mapMoveAnimation.cachedTransform.localPosition;
			_mapScroll.UpdateScrollbars();
			Vector3 mapCenter = scrollTransform.TransformPoint(_mapScroll.bounds.center);
			// The gap between the area centre and the map centre becomes the move target in the
			// parent's local space.
			targetPosition -= mapCenter;
			mapMoveAnimation.to = mapMoveAnimation.cachedTransform.parent.InverseTransformPoint(targetPosition);
			rotateAnimation.SetFirstFrame();
			zoomAnimation.SetFirstFrame();
		}

		/// <summary>
		/// Instant mode snaps the animations to their end poses; otherwise it plays them. True
		/// means zoomed in.
		/// </summary>
		private void SetZoom(bool value, bool instant)
		{
			if (instant)
			{
				if (value)
				{
					rotateAnimation.SetFirstFrame();
					zoomAnimation.SetFirstFrame();
					mapMoveAnimation.to = Vector2.zero;
					mapMoveAnimation.SetLastFrame();
				}
				else
				{
					// The move is reset to zero before measuring, so the zoom-out is computed from
					// the centred map.
					mapMoveAnimation.to = Vector2.zero;
					mapMoveAnimation.SetLastFrame();
					SetupZoomoutAnimations();
					rotateAnimation.SetLastFrame();
					zoomAnimation.SetLastFrame();
					mapMoveAnimation.SetLastFrame();
				}
				OnZoomAnimationFinished();
				return;
			}
			// Applies the new state's marker visibility at once; scrolling stays off until the
			// animation ends, and the handler is removed before adding so it is attached only
			// once.
			OnZoomAnimationFinished();
			_mapScroll.enabled = false;
			zoomAnimation.onFinish -= OnZoomAnimationFinished;
			zoomAnimation.onFinish += OnZoomAnimationFinished;
			if (value)
			{
				rotateAnimation.PlayBackwards();
				zoomAnimation.PlayBackwards();
				mapMoveAnimation.from = mapMoveAnimation.cachedTransform.localPosition;
				mapMoveAnimation.to = Vector2.zero;
				mapMoveAnimation.Play();
			}
			else
			{
				SetupZoomoutAnimations();
				rotateAnimation.Play();
				zoomAnimation.Play();
				mapMoveAnimation.Play();
			}
		}

		public void OnZoomButtonPressed()
		{
			// Presses are ignored while the zoom animation is playing.
			if (!zoomAnimation.isPlaying)
			{
				zoomButton.SetSelected(!zoomButton.selected);
				SetZoom(zoomButton.selected, instant: false);
			}
		}

		protected override void OnEquipPressed()
		{
			// Access is checked again at press time; without it a warning appears and the panel
			// refreshes.
			if (!Env.clan.rules.ICanEquipClanMapBase(Env.clan.rules.GetCurrentMember()))
			{
				ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL);
				Refresh();
			}
			else
			{
				EquipIfPossible();
			}
		}

		private void EquipIfPossible()
		{
			EquipIfPossible(storeItem.item.id, storeItem.inventoryIndex);
		}

		private void EquipIfPossible(string item_id, int inventory_index)
		{
			bool canBeEquipped = Env.store.CanItemBeEquipped(item_id, inventory_index);
			// Equips only when the store allows it and bundle content is present; on success it
			// refreshes and posts to clan chat, and of the errors only BASE_LOCKED is shown, as a
			// hint.
			if (canBeEquipped && IsBundleContentAvailable())
			{
				Env.clan.inventoryRules.EquipMapToBase(item_id, delegate
				{
					Refresh();
					OnRefreshInvoked();
					SendClanChatSwitchedNewMap(item_id);
				}, delegate(ClanWarRules.ErrorCode err)
				{
					if (err == ClanWarRules.ErrorCode.BASE_LOCKED)
					{
						hint.Show(Strings.GetString("LID_CANT_EQUIP_MAP_IS_LOCKED"));
					}
				});
			}
		}

		private void SendClanChatSwitchedNewMap(string mapId)
		{
			// The chat notice is sent only when the id resolves to a map reference.
			ClanWarFieldRef mapRef = Env.play.reference.Get<ClanWarFieldRef>(mapId);
			if (mapRef != null)
			{
				string message = Strings.GetString("LID_CHAT_CLAN_SWITCHED_NEW_MAP");
				Env.chat.SendClanChatNotification(message, true);
			}
		}

		protected override void OnCraftPressed()
		{
			// Crafts only with a recipe and enough ingredients, then posts to clan chat and
			// reopens the current store screen.
			if (storeItem.craftRecipe != null && Env.store.IsEnoughIngredients(storeItem.craftRecipe))
			{
				Env.play.CraftItem(storeItem);
				Env.clan.inventoryRules.SendClanChatOfAddMap(storeItem.item.id);
				(ScreensManager.Instance.GetCurrentScreen() as StoreScreen).Reopen(null);
			}
		}

		private void AddCountableItem(int count)
		{
		}

		public void AddCountableItem1()
		{
			AddCountableItem(1);
		}

		public void AddCountableItem10()
		{
			AddCountableItem(10);
		}

		public void AddCountableItem100()
		{
			AddCountableItem(100);
		}

		public void AddCountableItem1000()
		{
			AddCountableItem(1000);
		}

		public void OnRedirect()
		{
			// _redirect stays null when no redirect was found.
			LangUtils.InvokeEvent(_redirect);
		}

		public void OnLeaderboardsUpdated()
		{
			// Any leaderboard update triggers a full Refresh.
			Refresh();
		}

		public void OnLocalWatchdogItemExpired(string itemId)
		{
			// Refreshes only when the expired id matches this item's locked_by_chapter value.
			if (storeItem != null && string.Equals(storeItem.Get_locked_by_chapter(), itemId))
			{
				Refresh();
			}
		}
	}
}
