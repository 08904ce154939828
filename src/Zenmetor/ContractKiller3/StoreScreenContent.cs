/*
 * Drives a store panel that shows one store item and the buttons to buy it. Init binds an item and
 * its bundle status, and the panel switches on only if the subclass accepts the item through
 * IsForStoreItem; it also caches the player and clan levels used to lock buttons.
 * GenerateBuyButtons builds one of two kinds of buttons: currency buttons from rule prices, or a
 * single in-app purchase button once the product is validated, with load and retry parts shown
 * while validation runs. Button presses go through optional override callbacks, each cleared after
 * one use, or through virtual hooks for subclasses. The static GetRedirectInfo finds the first
 * source where an item can be obtained and returns a localized label and a screen-switching
 * action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Subclasses decide which items they show through IsForStoreItem and add their behaviour
	/// through the virtual On* hooks and Clear.
	/// </summary>
	public abstract class StoreScreenContent : MonoBehaviour
	{
		/// <summary>
		/// Set by AddIAPButton; OnTryValidateIAPs reads it without a null check, so it must be
		/// resolved first.
		/// </summary>
		private IAPRef _iap;

		/// <summary>
		/// Filled by AddButton and Fill; HideBuyButtons destroys every entry and empties the list.
		/// </summary>
		protected List<StoreBuyButton> _buyButtons = new List<StoreBuyButton>();

		protected StoreItemRef _item;

		public GameObject Blocker;

		public UISprite FadeSprite;

		public GameObject CraftDoneEffect;

		public StoreScreenModelRotator ModelRotator;

		public GameObject LoadPart;

		public GameObject RetryPart;

		/// <summary>
		/// Cached by GenerateBuyButtons and read again when a button is pressed, so OnBuy gets the
		/// price that was shown when the buttons were built.
		/// </summary>
		protected long _priceSC;

		protected long _priceHC;

		protected long _priceTC;

		protected long _priceFC;

		/// <summary>
		/// Read once in Init; the clan level is 0 when the player is not in a clan, so any positive
		/// clan lock stays shown.
		/// </summary>
		protected int _level;

		protected int _clanLevel;

		/// <summary>
		/// True from an accepted Init until Deactivate; Awake and PlayFlameEffect branch on it.
		/// </summary>
		private bool _active;

		private AssetBundlePack.Status _bundleStatus;

		/// <summary>
		/// Each of these three overrides runs at most once: the press handler clears it after
		/// calling it.
		/// </summary>
		private Action _scBuyOverride;

		private Action<StoreScreenContent> _craftOverride;

		private Action<StoreScreenContent> _equipOverride;

		private Action _onRefreshInvoked;

		private Action<StoreItemRef> _onReopenInvoked;

		public StoreItemRef ItemRef
		{
			get
			{
				return _item;
			}
		}

		protected StoreItemRef StoreItem => _item;

		protected StoreItemRef _storeItem => _item;

		protected StoreItemRef storeItem => _item;

		public void Init(StoreItemRef item, AssetBundlePack.Status status, Action onRefreshInvoked, Action<StoreItemRef> onReopenInvoked)
		{
			// Clear runs while _item still holds the previous item, so a subclass can compare old
			// and next.
			Clear(item);
			_item = item;
			_bundleStatus = status;
			_onRefreshInvoked = onRefreshInvoked;
			_onReopenInvoked = onReopenInvoked;
			// For an item the subclass rejects, Deactivate changes nothing unless the panel was
			// active.
			if (IsForStoreItem(item))
			{
				_active = true;
				_level = Env.play.rules.GetPlayerLevel();
				_clanLevel = ((!Env.clan.rules.IsInClan()) ? 0 : Env.clan.rules.GetClanLevel());
				OnActivate();
			}
			else
			{
				Deactivate();
			}
		}

		/// <summary>
		/// Repeated calls do nothing. Clear gets null to mean there is no next item, and _item is
		/// cleared only after OnDeactivate so the hook can still read it.
		/// </summary>
		public void Deactivate()
		{
			if (_active)
			{
				_active = false;
				Clear(null);
				OnDeactivate();
				_item = null;
			}
		}

		/// <summary>
		/// Skipped while the panel's own GameObject is inactive.
		/// </summary>
		public void Refresh()
		{
			if (base.gameObject.activeSelf)
			{
				OnRefresh();
			}
		}

		public void SetSCBuyOverride(Action scBuyOverride)
		{
			_scBuyOverride = scBuyOverride;
		}

		public void SetCraftOverride(Action<StoreScreenContent> craftOverride)
		{
			_craftOverride = craftOverride;
		}

		public void SetEquipOverride(Action<StoreScreenContent> equipOverride)
		{
			_equipOverride = equipOverride;
		}

		/// <summary>
		/// Overrides should call base, or the panel is not shown and any running IAP session is not
		/// ended.
		/// </summary>
		protected virtual void OnActivate()
		{
			Env.iaps.EndIAPs();
			base.gameObject.SetActive(true);
		}

		protected virtual void OnDeactivate()
		{
			Env.iaps.EndIAPs();
			base.gameObject.SetActive(false);
		}

		protected virtual void OnRefresh()
		{
		}

		protected virtual void Clear(StoreItemRef nextItem)
		{
		}

		public abstract bool IsForStoreItem(StoreItemRef storeItem);

		/// <summary>
		/// Parent transform for new buy buttons; subclasses may return a dedicated anchor.
		/// </summary>
		protected virtual Transform GetBuyButtonPosition()
		{
			return base.transform;
		}

		protected virtual void OnBuy(CountableItemType currency, long price)
		{
		}

		/// <summary>
		/// Only the UpToDate status counts; any other status means the bundle content cannot be
		/// shown yet.
		/// </summary>
		protected bool IsBundleContentAvailable()
		{
			return _bundleStatus == AssetBundlePack.Status.UpToDate;
		}

		private void AddIAPButton(StoreItemRef purchasedItem, string iap_id, int unlockLevel, int unlockClanLevel)
		{
			// The platform-specific id (id plus postfix) is tried first and the plain id is the
			// fallback; if neither exists, no button and no load indicator appear.
			string platformPostfix = IDs.GetPlatformPostfix();
			_iap = Env.play.reference.Find<IAPRef>(iap_id + platformPostfix);
			if (_iap == null)
			{
				_iap = Env.play.reference.Find<IAPRef>(iap_id);
			}
			if (_iap == null)
			{
				return;
			}
			OnTryValidateIAPs();
		}

		private void DisableLoadRetryParts()
		{
			if (LoadPart != null)
			{
				LoadPart.SetActive(false);
			}
			if (RetryPart != null)
			{
				RetryPart.SetActive(false);
			}
		}

		/// <summary>
		/// A button is created only when the product is in the validated list; its label is the
		/// store's own price string, not a rule price.
		/// </summary>
		private void Fill(IAPRef iap)
		{
			DisableLoadRetryParts();
			Transform buyButtonPosition = GetBuyButtonPosition();
			Action action = OnIAPBuy;
			string iapProductId = iap.Get_product_id();
			IEnumerable<IIAPProduct> validatedProducts = Env.iaps.IAP.GetValidatedProducts();
			if (validatedProducts != null)
			{
				IIAPProduct iapProduct = validatedProducts.FirstOrDefault((IIAPProduct p) => iapProductId == p.productIdentifier);
				if (iapProduct != null)
				{
					string price = iapProduct.priceAsString;
					StoreBuyButton item = StoreBuyButton.CreateIAPButton(buyButtonPosition, CountableItemType.medkit, price, iapProduct.productIdentifier, 0, 0, action);
					_buyButtons.Add(item);
				}
			}
		}

		/// <summary>
		/// A product that is already validated is filled at once. Otherwise LoadPart is shown and
		/// an IAP session starts; success fills the button and failure swaps in RetryPart. Unlike
		/// DisableLoadRetryParts, this path needs both parts assigned.
		/// </summary>
		public void OnTryValidateIAPs()
		{
			string iapProductId = _iap.Get_product_id();
			IEnumerable<IIAPProduct> validatedProducts = Env.iaps.IAP.GetValidatedProducts();
			if (validatedProducts != null && validatedProducts.FirstOrDefault((IIAPProduct p) => iapProductId == p.productIdentifier) != null)
			{
				Fill(_iap);
			}
			else
			{
				LoadPart.SetActive(true);
				RetryPart.SetActive(false);
				Env.iaps.BeginIAPs(delegate
				{
					// The Unity null check skips the callback if the panel was destroyed while
					// validation was running.
					if (this != null)
					{
						Fill(_iap);
					}
				}, delegate
				{
					if (this != null)
					{
						LoadPart.SetActive(false);
						RetryPart.SetActive(true);
					}
				});
			}
		}

		/// <summary>
		/// The currency picks the cached price and the press handler; only these four currencies
		/// are handled.
		/// </summary>
		private void AddButton(StoreItemRef purchasedItem, CountableItemType currency, int unlockLevel, int unlockClanLevel)
		{
			Action action = null;
			long price = 0L;
			switch (currency)
			{
			case CountableItemType.sc:
				price = _priceSC;
				action = OnSCBuy;
				break;
			case CountableItemType.hc:
				price = _priceHC;
				action = OnHCBuy;
				break;
			case CountableItemType.tc:
				price = _priceTC;
				action = OnTCBuy;
				break;
			case CountableItemType.fc:
				price = _priceFC;
				action = OnFCBuy;
				break;
			}
			Transform buyButtonPosition = GetBuyButtonPosition();
			// A lock the player already meets becomes 0, meaning no lock: with _level 12,
			// unlockLevel 10 becomes 0, while 15 stays 15 and shows as locked.
			if (unlockLevel <= _level)
			{
				unlockLevel = 0;
			}
			if (unlockClanLevel <= _clanLevel)
			{
				unlockClanLevel = 0;
			}
			bool hasNewPrice = Env.play.HasNewPrice(purchasedItem, currency);
			StoreBuyButton storeBuyButton;
			// Discounted items get a sale button showing the regular price next to the current
			// one.
			if (hasNewPrice)
			{
				long regularPrice = Env.play.rules.GetRegularPrice(purchasedItem, currency);
				storeBuyButton = StoreBuyButton.CreateSaleButton(buyButtonPosition, currency, regularPrice, price, unlockLevel, unlockClanLevel, action);
			}
			else
			{
				storeBuyButton = StoreBuyButton.CreateButton(buyButtonPosition, currency, price, unlockLevel, unlockClanLevel, action);
			}
			_buyButtons.Add(storeBuyButton);
		}

		protected void GenerateBuyButtons()
		{
			GenerateBuyButtons(_item);
		}

		/// <summary>
		/// Existing buttons are always destroyed first, so in the tutorial state the panel ends up
		/// with no buttons. Items with an iap_id take the IAP path. Otherwise each currency with a
		/// positive price gets a button in the order SC, TC, FC, HC; if every price is zero or
		/// negative, there are no buttons.
		/// </summary>
		protected void GenerateBuyButtons(StoreItemRef purchaseItem)
		{
			PlayRules rules = Env.play.rules;
			HideBuyButtons();
			if (!TutorialProps.DoNotShowBuyButtons)
			{
				DisableLoadRetryParts();
				string iap_id = purchaseItem.iap_id;
				if (string.IsNullOrEmpty(iap_id))
				{
					_priceSC = rules.GetPrice(purchaseItem, CountableItemType.sc);
					_priceHC = rules.GetPrice(purchaseItem, CountableItemType.hc);
					_priceTC = rules.GetPrice(purchaseItem, CountableItemType.tc);
					_priceFC = rules.GetPrice(purchaseItem, CountableItemType.fc);
					int playerLockSC = rules.GetLock(purchaseItem, CountableItemType.sc);
					int playerLockHC = rules.GetLock(purchaseItem, CountableItemType.hc);
					int playerLockTC = rules.GetLock(purchaseItem, CountableItemType.tc);
					int playerLockFC = rules.GetLock(purchaseItem, CountableItemType.fc);
					int clanLockSC = Env.clan.inventoryRules.GetClanLock(purchaseItem, CountableItemType.sc);
					int clanLockHC = Env.clan.inventoryRules.GetClanLock(purchaseItem, CountableItemType.hc);
					int clanLockTC = Env.clan.inventoryRules.GetClanLock(purchaseItem, CountableItemType.tc);
					int clanLockFC = Env.clan.inventoryRules.GetClanLock(purchaseItem, CountableItemType.fc);
					bool hasPriceSC = _priceSC > 0;
					bool hasPriceHC = _priceHC > 0;
					bool hasPriceTC = _priceTC > 0;
					bool hasPriceFC = _priceFC > 0;
					if (hasPriceSC)
					{
						AddButton(purchaseItem, CountableItemType.sc, playerLockSC, clanLockSC);
					}
					if (hasPriceTC)
					{
						AddButton(purchaseItem, CountableItemType.tc, playerLockTC, clanLockTC);
					}
					if (hasPriceFC)
					{
						AddButton(purchaseItem, CountableItemType.fc, playerLockFC, clanLockFC);
					}
					if (hasPriceHC)
					{
						AddButton(purchaseItem, CountableItemType.hc, playerLockHC, clanLockHC);
					}
				}
				else
				{
					AddIAPButton(purchaseItem, iap_id, 0, 0);
				}
			}
		}

		/// <summary>
		/// Inactive buttons are left alone. UIButton components are toggled together with their
		/// visual state. Without any, the widget is dimmed to 0.3 alpha and its collider disabled,
		/// which needs a UIWidget and a collider on the object.
		/// </summary>
		protected void SetButtonEnabled(GameObject button, bool enabled)
		{
			if (button.activeSelf)
			{
				UIButton[] components = button.GetComponents<UIButton>();
				foreach (UIButton uiButton in components)
				{
					uiButton.isEnabled = enabled;
					uiButton.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
				}
				if (components.Length == 0)
				{
					button.GetComponent<UIWidget>().alpha = ((!enabled) ? 0.3f : 1f);
					button.collider.enabled = enabled;
				}
			}
		}

		/// <summary>
		/// DestroyImmediate removes the old buttons before new ones are created in the same frame.
		/// </summary>
		protected virtual void HideBuyButtons()
		{
			foreach (StoreBuyButton buyButton in _buyButtons)
			{
				UnityEngine.Object.DestroyImmediate(buyButton.gameObject);
			}
			_buyButtons.Clear();
		}

		private void OnIAPBuy()
		{
			// Resolved from the current item's plain iap_id at press time.
			IAPRef iap = Env.play.reference.Get<IAPRef>(_item.iap_id);
			Env.play.PurchaseIAP(iap, false, null);
		}

		private void OnSCBuy()
		{
			// The override replaces the normal purchase flow for a single press.
			if (_scBuyOverride != null)
			{
				_scBuyOverride();
				_scBuyOverride = null;
			}
			else
			{
				OnBuy(CountableItemType.sc, _priceSC);
			}
		}

		private void OnHCBuy()
		{
			OnBuy(CountableItemType.hc, _priceHC);
		}

		private void OnTCBuy()
		{
			OnBuy(CountableItemType.tc, _priceTC);
		}

		private void OnFCBuy()
		{
			OnBuy(CountableItemType.fc, _priceFC);
		}

		/// <summary>
		/// These two forward to the callbacks given to Init.
		/// </summary>
		protected void OnRefreshInvoked()
		{
			LangUtils.InvokeEvent(_onRefreshInvoked);
		}

		protected void OnReopenInvoked(StoreItemRef addInventoryItem)
		{
			LangUtils.InvokeEvent(_onReopenInvoked, addInventoryItem);
		}

		protected void ToggleBlocker(bool blockerEnabled)
		{
			ToggleBlocker(blockerEnabled, true);
		}

		/// <summary>
		/// When Blocker exists and already matches the request, the method returns early and also
		/// skips the fade, so repeated calls do not replay it. With no Blocker, the fade still
		/// runs. The fade goes from 0 to 0.6 alpha when enabling and back when disabling.
		/// </summary>
		protected void ToggleBlocker(bool blockerEnabled, bool fade)
		{
			if (Blocker != null)
			{
				if (Blocker.activeSelf == blockerEnabled)
				{
					return;
				}
				Blocker.gameObject.SetActive(blockerEnabled);
			}
			if (FadeSprite != null && fade)
			{
				NGUITools.AddMissingComponent<UIAnimationAlpha>(FadeSprite.gameObject).Setup(blockerEnabled ? 0f : 0.6f, blockerEnabled ? 0.6f : 0f, 0f, 0.3f, Interpolators.EasingType.Linear).ForcePlay();
			}
		}

		/// <summary>
		/// Needs CraftDoneEffect with a VisualEffect component, plus ModelRotator and a main
		/// camera. Input stays blocked until the effect finishes.
		/// </summary>
		public void PlayFlameEffect(Action onFinish)
		{
			ToggleBlocker(true, false);
			ModelRotator.SetAutorotation(new Vector3(0f, 135f, 0f));
			GameObject effect = UnityEngine.Object.Instantiate(CraftDoneEffect) as GameObject;
			// The effect spawns midway between camera and model: camera at (0,0,-10) and pivot at
			// (0,0,0) give (0,0,-5).
			effect.transform.position = (Camera.main.transform.position + ModelRotator.RotationPivot.transform.position) * 0.5f;
			effect.transform.parent = ModelRotator.StaticPivot;
			effect.GetComponent<VisualEffect>().OnFinish += delegate
			{
				// If the panel was deactivated meanwhile, only the blocker is removed and onFinish
				// is never called. Otherwise both wait until the end of the frame.
				if (_active)
				{
					StartCoroutine(DelayCallCoroutine(delegate
					{
						ToggleBlocker(false, false);
						LangUtils.InvokeEvent(onFinish);
					}));
				}
				else
				{
					ToggleBlocker(false, false);
				}
			};
		}

		private IEnumerator DelayCallCoroutine(Action action)
		{
			yield return new WaitForEndOfFrame();
			action();
		}

		/// <summary>
		/// Uses the StoreScreen cached list, building it if it is missing, and returns the first
		/// box whose contents include the item, or null.
		/// </summary>
		protected static MysteryBoxRef GetMysteryBoxWithContent(StoreItemRef item)
		{
			List<MysteryBoxRef> list = StoreScreen.currentlyAvailableMysteryBoxes ?? StoreScreen.CacheMysteryBoxes();
			for (int i = 0; i < list.Count; i++)
			{
				MysteryBoxRef mysteryBoxRef = list[i];
				if (mysteryBoxRef.storeItemsItems.Contains(item.item))
				{
					return mysteryBoxRef;
				}
			}
			return null;
		}

		/// <summary>
		/// The out values start as null and empty. For a craftable item, the store item holding its
		/// needed part is checked instead, and if there is none the method returns false. Sources
		/// are tried in fixed priority: chapter lock, VIP goals, endless mode, clan event, mystery
		/// box, event, PVP drop, pack, then the campaign flag. The first match wins.
		/// </summary>
		public static bool GetRedirectInfo(StoreItemRef item, out string text, out Action redirectAction, List<MysteryBoxRef> currentlyAvailableMysteryBoxes = null)
		{
			redirectAction = null;
			text = string.Empty;
			StoreItemRef storeItemRef = ((!Env.store.CanBeCrafted(item)) ? item : Env.play.GetStoreItemWithNeededPart(item.craftRecipe));
			if (storeItemRef == null)
			{
				return false;
			}
			// The chapter lock and the campaign flag are checked on the original item, using
			// server time.
			if (Env.play.rules.IsStoreItemLockedByChapter(item, Env.serverTime.UtcNow))
			{
				ChapterRef chapter = Env.play.reference.Find<ChapterRef>(item.Get_locked_by_chapter());
				// The chapter is always looked up; its unlock date is registered with the watchdog
				// only if the watchdog does not already track it.
				if (!Env.localWatchdog.Contains(item.Get_locked_by_chapter()))
				{
					if (chapter != null)
					{
						Env.localWatchdog.AddWatchdogItem(chapter.id, chapter.Get_unlock_date_utc());
					}
				}
				// The captured chapter may be null; RedirectToChapter then does nothing.
				redirectAction = delegate
				{
					RedirectToChapter(chapter);
				};
				text = Strings.GetString("LID_GO_TO_EARLY_UNLOCK");
				return true;
			}
			if (Env.play.IsItemInCurrentVIPGoals(storeItemRef))
			{
				redirectAction = RedirectToVIPEvent;
				text = Strings.GetString("LID_GO_TO_VIP_EVENT");
				return true;
			}
			if (StoreUtils.IsItemInEndlessMode(storeItemRef, Env.serverTime.UtcNow))
			{
				MissionRef endlessMissionFromChapter = StoreUtils.GetEndlessMissionFromChapter();
				// Without an endless mission, the checks fall through to the next source.
				if (endlessMissionFromChapter != null)
				{
					redirectAction = delegate
					{
						StoreUtils.RedirectToEndless(endlessMissionFromChapter);
					};
					text = Strings.GetString("LID_GO_TO_ENDLESS_MODE");
					return true;
				}
			}
			if (Env.play.GetCurrentClanEventWithReward(storeItemRef) != null)
			{
				redirectAction = RedirectToSeasonPrize;
				text = Strings.GetString("LID_GO_TO_SEASON");
				return true;
			}
			if (GetMysteryBoxWithContent(storeItemRef) != null)
			{
				redirectAction = delegate
				{
					RedirectToMysteryBox(storeItemRef);
				};
				text = Strings.GetString("LID_GO_TO_MYSTERY");
				return true;
			}
			if (Env.play.GetCurrentEventWithReward(storeItemRef) != null)
			{
				redirectAction = RedirectToPVPEvent;
				text = Strings.GetString("LID_GO_TO_EVENT");
				return true;
			}
			if (StoreUtils.IsDroppedInPVP(storeItemRef, StoreScreen.possiblePVPDrop))
			{
				redirectAction = RedirectToPVPEvent;
				text = Strings.GetString("LID_GO_TO_PVP");
				return true;
			}
			if (Env.play.GetItemPackWithContent(storeItemRef) != null)
			{
				redirectAction = delegate
				{
					RedirectToPacks(storeItemRef);
				};
				text = Strings.GetString("LID_GO_TO_SPECIAL");
				return true;
			}
			if (item.Get_redirect_to_campaign())
			{
				redirectAction = RedirectToCampaign;
				text = Strings.GetString("LID_GO_TO_CAMPAIGN");
				return true;
			}
			return false;
		}

		/// <summary>
		/// The override gets this panel and is consumed; without one the subclass hook runs.
		/// </summary>
		public void OnCraft()
		{
			if (_craftOverride != null)
			{
				_craftOverride(this);
				_craftOverride = null;
			}
			else
			{
				OnCraftPressed();
			}
		}

		protected virtual void OnCraftPressed()
		{
		}

		/// <summary>
		/// Same one-use override rule as OnCraft, for equipping.
		/// </summary>
		public void OnEquip()
		{
			if (_equipOverride != null)
			{
				_equipOverride(this);
				_equipOverride = null;
			}
			else
			{
				OnEquipPressed();
			}
		}

		protected virtual void OnEquipPressed()
		{
		}

		/// <summary>
		/// Hides a freshly created panel. If Init activates an inactive object, _active is already
		/// true when Awake runs, so the panel stays visible.
		/// </summary>
		protected virtual void Awake()
		{
			if (!_active)
			{
				base.gameObject.SetActive(false);
			}
		}

		private static void RedirectToVIPEvent()
		{
			ScreensManager.Instance.SwitchTo<VIPEventScreen>();
		}

		/// <summary>
		/// The box is looked up again at click time; if none holds the item anymore, nothing
		/// happens. The category is set before the switch, and the box is selected once the store
		/// has updated.
		/// </summary>
		private static void RedirectToMysteryBox(StoreItemRef item)
		{
			MysteryBoxRef mysteryBoxWithContent = GetMysteryBoxWithContent(item);
			if (mysteryBoxWithContent != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(BaseScreen s)
				{
					StoreScreen.SetupAsDefault(mysteryBoxWithContent.Get_category_id());
				}, delegate(BaseScreen s)
				{
					(s as StoreScreen).SelectAfterUpdate(mysteryBoxWithContent.item.id);
				});
			}
		}

		private static void RedirectToPVPEvent()
		{
			ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
		}

		/// <summary>
		/// After the clans screen opens, the first active tab whose name contains SeasonPageButton
		/// is selected; if the tabs are missing, the default tab stays.
		/// </summary>
		private static void RedirectToSeasonPrize()
		{
			ScreensManager.Instance.SwitchTo<ClansScreen>(null, delegate(BaseScreen screen)
			{
				Transform tabs = screen.transform.FindChild("Main/Tabs");
				if (tabs != null)
				{
					TabControl tabControl = tabs.GetComponent<TabControl>();
					foreach (TabButton item in tabControl.Items)
					{
						if (!item.gameObject.activeSelf)
						{
							continue;
						}
						if (item.name.IndexOf("SeasonPageButton") != -1)
						{
							tabControl.SelectedItem = item;
							break;
						}
					}
				}
			});
		}

		/// <summary>
		/// The pack is looked up again at click time and selected once the store screen is shown.
		/// </summary>
		private static void RedirectToPacks(StoreItemRef item)
		{
			ItemPackRef itemPackWithContent = Env.play.GetItemPackWithContent(item);
			if (itemPackWithContent != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(BaseScreen s)
				{
					StoreScreen.SetupAsDefault(itemPackWithContent.Get_category_id());
				}, delegate(BaseScreen s)
				{
					(s as StoreScreen).Select(itemPackWithContent.item.id);
				});
			}
		}

		private static void RedirectToCampaign()
		{
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, false, false, null);
		}

		/// <summary>
		/// Opens the campaign screen and selects the chapter in its selection panel once the screen
		/// is initialised.
		/// </summary>
		private static void RedirectToChapter(ChapterRef chapter)
		{
			if (chapter != null)
			{
				ScreensManager.Instance.SwitchTo<PVECampaignScreen>(delegate(BaseScreen s)
				{
					(s as PVECampaignScreen).Init(delegate(PVECampaignScreen c)
					{
						c.ChapterSelectionPanel.Select(chapter);
					});
				});
			}
		}
	}
}
