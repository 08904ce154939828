/*
 * Runs the store page for player body skins, used for store items whose item is a
 * PlayerBodySkinRef and that are not flagged coming soon. On activation it fills in the name,
 * banner icon and description, subscribes to leaderboard and watchdog messages that trigger
 * Refresh, and lays out the controls. UpdateButtons reads inventory, craft and level state to
 * choose among redirect, locked plate, buy buttons, equip and craft. A purchase goes through
 * Env.play.TryToBuy, whose callback Buy records the skin, equips it if allowed and refreshes.
 * Clear unloads the skin's content pack when the page moves to an item from another pack.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentSkin : StoreScreenContent, 
		Message.ISubscriber, 
		MessageLeaderboardsUpdated.ISubscriber, 
		MessageLocalWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization ItemName;

		public Color PowerColor;
		public Color UpgradedPowerColor;

		public GameObject ParametersBlock;

		public LabelLocalization DescriptionLabel;

		public GameObject EquipButton;
		public GameObject EquippedPlate;
		public GameObject CraftButton;

		public GameObject RedirectButton;
		public LabelLocalization RedirectButtonLabel;

		public LabelLocalization OrLabel;

		public LabelLocalization InfoLabel;

		public GameObject LockedPlate;
		public LabelLocalization LockedLabel;

		public Transform TopButtonPosition;
		public Transform BottomButtonPosition;

		public Transform CraftProgressOffset;

		public Transform IconContainer;

		/// <summary>
		/// Set by GetRedirectInfo during UpdateButtons and reset to null at the start of every run,
		/// so OnRedirect uses the action from the latest layout.
		/// </summary>
		private Action _redirect;

		/// <summary>
		/// Created once in Awake under CraftProgressOffset, then re-initialised with the current
		/// item on each activation and refresh.
		/// </summary>
		private CraftProgressPlate _craftProgressPlate;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is PlayerBodySkinRef && !storeItem.Get_coming_soon();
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

			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

			PlayerBodySkinRef item = this._storeItem.item as PlayerBodySkinRef;

			this.ItemName.nonLocalizedText = Env.play.GetLocalizedName(this._storeItem);

			// Old banners are destroyed before a new one is added, so switching items never stacks
			// icons; without bundle content the container is left empty.
			IconContainer.DestroyChildren();
			if (IsBundleContentAvailable())
			{
				GameObject icon = Utils.LoadAndInstantiate(item.storeBannerPrefab);
				Utils.PlaceUnderAndApplyLayer(icon, this.IconContainer);
			}

			DescriptionLabel.nonLocalizedText = Strings.GetString(item.lid_description);

			UpdateCraftParts();
			UpdateButtons();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override void Clear(StoreItemRef nextItem)
		{
			base.Clear(nextItem);

			if (_storeItem == null)
			{
				return;
			}

			PlayerBodySkinRef body = _storeItem.item as PlayerBodySkinRef;
			if (body == null)
			{
				return;
			}

			// The pack stays loaded when the next item is the same skin, or any pack item that
			// shares this skin's pack_id.
			if (nextItem != null && nextItem.item.id == body.id)
			{
				return;
			}

			if (nextItem != null && nextItem.item is IPackRef && (nextItem.item as IPackRef).pack_id == body.pack_id)
			{
				return;
			}

			
			InventoryData inventory = Env.play.rules.gameState.Inventory;
			// The equipped skin is looked up so the pack of the skin currently worn is never
			// unloaded.
			PlayerBodySkinRef equippedBodySKin = (PlayerBodySkinRef)Env.play.reference.Get<PlayerBodySkinRef>(inventory.GetEquippedBodySkin());
			if (!string.IsNullOrEmpty(body.pack_id) && body.pack_id != equippedBodySKin.pack_id)
			{
				Env.dlc.dlc.TryUnloadPack(body.pack_id);
			}
		}

		protected override Transform GetBuyButtonPosition()
		{
			// The first buy button goes to the top slot and later ones to the bottom. With SC and
			// HC prices, the first button is placed at TopButtonPosition and the second at
			// BottomButtonPosition.
			return (_buyButtons.Count == 0) ? TopButtonPosition : BottomButtonPosition;
		}

		protected override void OnBuy(CountableItemType currency, Int64 price)
		{
			Env.play.TryToBuy(this._storeItem, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef item, CountableItemType currency, Int64 price, bool withConversion)
		{
			Env.play.BuyBodySkin(item, currency, price, withConversion);
			// The skin is recorded before equipping, because EquipIfPossible asks the store
			// whether the item can be equipped. The refresh then shows the new owned and equipped
			// state before the purchase message goes out.
			EquipIfPossible();
			Refresh();
			OnRefreshInvoked();

			GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));
		}

		protected override void Awake()
		{
			base.Awake();

			_craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
		}

		private void UpdateCraftParts()
		{
			_craftProgressPlate.Init(this._storeItem);
		}

		private void UpdateButtons()
		{
			string itemId = _storeItem.item.id;

			InventoryData inventory = Env.play.rules.gameState.Inventory;

			bool has = inventory.HasBodySkin(itemId);
			bool equipped = string.Equals(inventory.GetEquippedBodySkin(), itemId);

			bool canBeCrafted = Env.store.CanBeCrafted(_storeItem);
			// Ingredients only count when the item has a usable craft path at all.
			bool isEnoughIngredients = canBeCrafted && Env.store.IsEnoughIngredients(_storeItem.craftRecipe);

			_redirect = null;
			bool needRedirect = false;
			// A redirect is only considered for an unowned skin that can't be crafted yet.
			// GetRedirectInfo's result decides whether the button appears.
			if (!has && !isEnoughIngredients)
			{
				if (canBeCrafted || _storeItem.Get_redirect_enabled())
				{
					string title;
					needRedirect = GetRedirectInfo(_storeItem, out title, out _redirect);
					RedirectButtonLabel.nonLocalizedText = title;
				}
			}
			RedirectButton.SetActive(needRedirect);

			if (!needRedirect && canBeCrafted)
			{
				InfoLabel.nonLocalizedText = (isEnoughIngredients) ? Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW") : Strings.GetString("LID_CRAFT_PART_UNAVAILABLE");
			}
			else
			{
				InfoLabel.nonLocalizedText = string.Empty;
			}

			Int32 unlockLevel = Env.play.GetUnlockLevel(_storeItem);
			Int32 unlockClanLevel = Env.play.GetUnlockClanLevel(_storeItem);
			bool isLocked = unlockLevel > _level;
			bool isClanLocked = unlockClanLevel > _clanLevel;
			// Example: unlockLevel 10 and _level 7 give isLocked. An unowned skin with no redirect
			// and no craft path then shows the plate with level 10 and no buy buttons. A
			// player-level lock takes precedence over a clan lock in the label.
			bool showLocked = !has && (isLocked || isClanLocked) && !needRedirect && !canBeCrafted;

			LockedPlate.SetActive(showLocked);
			if (showLocked)
			{
				if (isLocked)
				{
					LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", unlockLevel);
				}
				else
				{
					LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", unlockClanLevel); 
				}
				HideBuyButtons();
			}
			else if (Env.store.CanBeAdded(itemId, string.Empty) && !needRedirect && !canBeCrafted)
			{
				GenerateBuyButtons();
			}
			else
			{
				HideBuyButtons();
			}

			bool showEquip = has && !equipped;
			EquipButton.SetActive(showEquip);
			// The Equip button is re-enabled on every pass because HideAllControls may have
			// disabled it on an earlier one.
			SetButtonEnabled(EquipButton, true);
			
			EquippedPlate.SetActive(equipped);

			CraftButton.SetActive(canBeCrafted);
			SetButtonEnabled(CraftButton, isEnoughIngredients);


			// The "or" label only makes sense between exactly two buy buttons.
			OrLabel.gameObject.SetActive(_buyButtons.Count == 2);

			// When the bundle content is missing, the layout chosen above stays visible but every
			// control is disabled or hidden.
			bool needActivateControls = IsBundleContentAvailable();
			if (!needActivateControls)
			{
				HideAllControls();
			}
		}

		protected override void HideBuyButtons()
		{
			base.HideBuyButtons();

			OrLabel.gameObject.SetActive(false);
		}

		private void HideAllControls()
		{
			EquippedPlate.SetActive(false);
			LockedPlate.SetActive(false);
			SetButtonEnabled(CraftButton, false);
			SetButtonEnabled(EquipButton, false);
			_buyButtons.ForEach(b => b.SetEnabled(false));
		}

		protected override void OnEquipPressed()
		{
			EquipIfPossible();
			Refresh();
			OnRefreshInvoked();
		}

		private void EquipIfPossible()
		{
			EquipIfPossible(_storeItem.item.id, _storeItem.inventoryIndex);
		}

		private void EquipIfPossible(string item_id, Int32 inventory_index)
		{
			bool canBeEquipped = Env.store.CanItemBeEquipped(item_id, inventory_index);
			// Equipping needs both the store's permission and loaded bundle content.
			if (canBeEquipped == true && IsBundleContentAvailable())
			{
				Env.play.EquipItem(item_id, inventory_index);
			}
		}

		protected override void OnCraftPressed()
		{
			if (_storeItem.craftRecipe != null)
			{
				if (Env.store.IsEnoughIngredients(_storeItem.craftRecipe))
				{
					// The item and category are copied to locals, so the callbacks passed to
					// SwitchTo use the values from the moment the button was pressed.
					StoreItemRef sItem = _storeItem;
					string categoryId = _storeItem.Get_category_id();

					// Weapons are filed under the store category for their weapon type, not under
					// the item's own category id.
					if (sItem.item is PlayerWeaponRef)
					{
						categoryId = Env.play.GetStoreCategoryForWeaponType((sItem.item as PlayerWeaponRef).Get_type()).id;
					}

					Env.play.CraftItem(_storeItem);

					// When the store screen already shows the target category, it only reselects
					// the item; otherwise it switches screens and sets that category as the
					// default.
					if (ScreensManager.Instance.GetCurrentScreen() is StoreScreen && StoreScreen.displaySettings.categoryId == categoryId)
					{
						(ScreensManager.Instance.GetCurrentScreen() as StoreScreen).SelectAfterUpdate(sItem.item.id);
					}
					else
					{
						ScreensManager.Instance.SwitchTo<StoreScreen>(
							(s) => { StoreScreen.SetupAsDefault(categoryId); },
							(s) => { (s as StoreScreen).SelectAfterUpdate(sItem.item.id); });
					}
				}
			}
		}

		public void OnRedirect()
		{
			LangUtils.InvokeEvent(_redirect);
		}

		public void OnLeaderboardsUpdated()
		{
			Refresh();
		}

		public void OnLocalWatchdogItemExpired(string itemId)
		{
			if (_storeItem != null)
			{
				// The page refreshes only when the expired watchdog item is the chapter that locks
				// this store item.
				if (string.Equals(_storeItem.Get_locked_by_chapter(), itemId))
				{
					Refresh();
				}
			}
		}
	}
}
