/*
 * Builds and drives a store purchase button loaded from a prefab. The static factories pick a
 * currency, instantiate the prefab under a parent and call one of the Init variants; the
 * storeItem-based paths try sc, hc, tc and fc in that order and use the first positive price. Init
 * works out the lock state from player and clan level, switches the currency backgrounds and
 * icons, and stores the click action. A click reaches that action only when the button is ready
 * and buying is enabled. Each accepted click disables buying until a buy-failure message, or an
 * IAP-finished message for this product, enables it again.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
	public class StoreBuyButton : MonoBehaviour, MessageIAPOperationFinished.ISubscriber, Message.ISubscriber, MessageBuyOperationFailed.ISubscriber {
		/// <summary>
		/// Number of Update calls to wait before clicks are accepted while a tutorial is in
		/// progress.
		/// </summary>
		private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

		public LabelLocalization CurrencyAmountLabel;
		public LabelLocalization OldCurrencyAmountLabel;
		public LabelLocalization LockedLabel;
		public LabelLocalization InfoLabel;
		public Transform PriceBlock;
		public GameObject Locked;
		public GameObject Unlocked;
		public GameObject Sale;

		public GameObject BackgroundSC;
		public GameObject BackgroundHC;
		public GameObject BackgroundTC;
		public GameObject BackgroundFC;

		public GameObject IconSC;
		public GameObject IconHC;
		public GameObject IconTC;
		public GameObject IconFC;

		public UIWidget Widget;

		private int _framesBeforeInit = 0;
		/// <summary>
		/// Clicks are ignored until this flag is set by the Update countdown.
		/// </summary>
		private bool _initialized = false;
		/// <summary>
		/// Cleared by each accepted click and set again by Init, by a buy-failure message or by a
		/// matching IAP-finished message.
		/// </summary>
		private bool _enabledForBuy = false;
		private Action _onClick;
		/// <summary>
		/// Only used to filter IAP-finished messages down to this button's product.
		/// </summary>
		private string _productId = string.Empty;

		public CountableItemType Currency {
			get; private set;
		}

		void Awake() {
			_initialized = false;
			_enabledForBuy = false;

			// These subscriptions are released in OnDestroy.
			GameMessenger.Get<MessageBuyOperationFailed>().Subscribe(this);
			GameMessenger.Get<MessageIAPOperationFinished>().Subscribe(this);
		}

		void Update() {
			// With a countdown of 0, the first Update takes it to -1 and marks the button ready,
			// so clicks are ignored at least until the next frame. With the tutorial value 5, the
			// fifth Update marks it ready.
			if (!_initialized) {
				--_framesBeforeInit;
				if (_framesBeforeInit <= 0) {
					_initialized = true;
				}
			}
		}

		void OnDestroy() {
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnButtonClicked() {
			if (_initialized && _enabledForBuy) {
				// Cleared before invoking, so repeated taps cannot start a second purchase while
				// the first one is pending.
				_enabledForBuy = false;
				LangUtils.InvokeEvent(_onClick);
			}
		}

		public void OnBuyOperationFailed() {
			_enabledForBuy = true;
		}

		public void OnIAPOperationFinished(string productId, MessageIAPOperationFinished.State state) {
			// Messages for other products are ignored. For this product, any state other than the
			// enum's default value re-enables buying.
			if (productId != _productId)
				return;
			if (state != default(MessageIAPOperationFinished.State)) {
				_enabledForBuy = true;
			}
		}

		public void InitRegular(StoreItemRef storeItem, Action<CountableItemType, long> onClick) {
			// A free mystery box skips the price lookup and Init, so icons, labels and lock state
			// are left as they are. Its click reports distinct_by_id with amount 1.
			if (storeItem is MysteryBoxRef && (storeItem as MysteryBoxRef).is_free) {
				_onClick = () => { onClick(CountableItemType.distinct_by_id, 1); };
				_initialized = false;
				_enabledForBuy = true;
				_framesBeforeInit = 0;
				return;
			}

			long priceSC = Env.play.rules.GetPrice(storeItem, CountableItemType.sc);
			long priceHC = Env.play.rules.GetPrice(storeItem, CountableItemType.hc);
			long priceTC = Env.play.rules.GetPrice(storeItem, CountableItemType.tc);
			long priceFC = Env.play.rules.GetPrice(storeItem, CountableItemType.fc);
			// The first positive price in sc, hc, tc, fc order wins: for example, sc 0 and hc 50
			// gives an hc button charging 50. If every price is zero or less, nothing is
			// initialized. This overload never shows a sale price.
			if (priceSC > 0) {
				InitRegular(CountableItemType.sc, priceSC, storeItem.Get_level_lock_SC(), storeItem.Get_clan_level_lock_SC(), () => { onClick(CountableItemType.sc, priceSC); });
			} else if (priceHC > 0) {
				InitRegular(CountableItemType.hc, priceHC, storeItem.Get_level_lock_HC(), storeItem.Get_clan_level_lock_HC(), () => { onClick(CountableItemType.hc, priceHC); });
			} else if (priceTC > 0) {
				InitRegular(CountableItemType.tc, priceTC, storeItem.Get_level_lock_TC(), storeItem.Get_clan_level_lock_TC(), () => { onClick(CountableItemType.tc, priceTC); });
			} else if (priceFC > 0) {
				InitRegular(CountableItemType.fc, priceFC, storeItem.Get_level_lock_FC(), storeItem.Get_clan_level_lock_FC(), () => { onClick(CountableItemType.fc, priceFC); });
			}
		}

		public void InitRegular(CountableItemType currency, long price, int lockedLevel, int clanLockedLevel, Action onClick) {
			SetSale(0, price, false);
			Init(currency, lockedLevel, clanLockedLevel, onClick);
		}

		public void InitSale(CountableItemType currency, long oldPrice, long newPrice, int lockedLevel, int clanLockedLevel, Action onClick) {
			SetSale(oldPrice, newPrice, true);
			Init(currency, lockedLevel, clanLockedLevel, onClick);
		}


		public void InitIAP(string productId, CountableItemType currency, string price, int lockedLevel, int clanLockedLevel, Action onClick) {
			SetIAPSale(0, price, false);
			Init(currency, lockedLevel, clanLockedLevel, onClick, true);
			// Set after Init so that later IAP-finished messages can be matched. The price is an
			// already formatted string and is shown as given.
			_productId = productId;
		}

		public void SetEnabled(bool enabled) {
			// Toggles every UIButton on this GameObject. It does not change _enabledForBuy or the
			// collider.
			UIButton[] buttons = GetComponents<UIButton>();
			foreach(var but in buttons) {
				but.isEnabled = enabled;
			}
		}

		private void Init(CountableItemType currency, int lockedLevel, int clanLockedLevel, Action onClick, bool iap = false) {
			int playerLevel = Env.play.rules.GetPlayerLevel();
			int lockedLevelLocal = lockedLevel;
			// A level lock is dropped once the player reaches it. Lock 10 at player level 12
			// becomes 0; lock 15 stays 15 and is shown in the label.
			if (lockedLevelLocal <= playerLevel) {
				lockedLevelLocal = 0;
			}

			// A player outside a clan counts as clan level 0, so any positive clan lock keeps the
			// button locked.
			int clanLevel = Env.clan.rules.IsInClan() ? Env.clan.rules.GetClanLevel() : 0;
			int clanLockedLevelLocal = clanLockedLevel;
			if (clanLockedLevelLocal <= clanLevel) {
				clanLockedLevelLocal = 0;
			}

			Currency = currency;

			BackgroundSC.SetActive(Currency == CountableItemType.sc);
			// IAP buttons use the HC background whatever currency is passed.
			BackgroundHC.SetActive(Currency == CountableItemType.hc || iap);
			BackgroundTC.SetActive(Currency == CountableItemType.tc);
			BackgroundFC.SetActive(Currency == CountableItemType.fc);

			IconSC.SetActive(Currency == CountableItemType.sc);
			IconHC.SetActive(Currency == CountableItemType.hc);			
			IconTC.SetActive(Currency == CountableItemType.tc);
			IconFC.SetActive(Currency == CountableItemType.fc);

			if (InfoLabel != null) {
				InfoLabel.gameObject.SetActive(false);
			}

			bool lockedStatus = lockedLevelLocal > 0 || clanLockedLevelLocal > 0;

			if (Locked != null) {
				 Locked.SetActive(lockedStatus);
			}
			if (Unlocked != null) {
				 Unlocked.SetActive(!lockedStatus);
			}
			// A locked button gets no collider and a null click action, so OnButtonClicked cannot
			// buy even though _enabledForBuy is set to true below.
			collider.enabled = !lockedStatus;

			_onClick = lockedStatus ? null : onClick;

			// Lock text and price shifting run only when a Locked object is assigned. The
			// player-level message takes precedence over the clan message when both locks apply.
			if (Locked != null) {
				if (lockedStatus) {
					CurrencyAmountLabel.nonLocalizedText = string.Empty;
				}

				if (PriceBlock != null) {
					PriceBlock.SetLocalX(lockedStatus ? -15 : 0);
				}

				if (lockedLevelLocal > 0)
				{
					LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", lockedLevelLocal);
				}
				else
				{
					LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", clanLockedLevelLocal);
				}
			}

			TutorialElement tutorialElement = GetComponent<TutorialElement>();
			if (tutorialElement != null) {
				// Tags the TutorialElement with the buy type that matches the currency.
				switch (Currency) {
					case CountableItemType.sc: tutorialElement.ItemType = TutorialElements.ItemType.SCBuy; break;
					case CountableItemType.hc: tutorialElement.ItemType = TutorialElements.ItemType.HCBuy; break;
					case CountableItemType.tc: tutorialElement.ItemType = TutorialElements.ItemType.TCBuy; break;
					case CountableItemType.fc: tutorialElement.ItemType = TutorialElements.ItemType.FCBuy; break;
				}
			}

			// Every Init restarts the readiness countdown and re-enables buying. The countdown is
			// longer during a tutorial.
			_initialized = false;
			_enabledForBuy = true;
			_framesBeforeInit = 0;
			if (TutorialProps.InProgress) {
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}
		}

		private void SetSale(long oldPrice, long newPrice, bool isOnSale) {
			CurrencyAmountLabel.nonLocalizedText = UIUtil.ToShortString(newPrice);
			OldCurrencyAmountLabel.nonLocalizedText = UIUtil.ToShortString(oldPrice);

			// On sale, the new price label sits at the mirror of the old label's y: an old label
			// at y 12 puts the new one at -12. Otherwise it sits at 0.
			CurrencyAmountLabel.transform.SetLocalY(isOnSale ? -OldCurrencyAmountLabel.transform.localPosition.y : 0);
			Sale.SetActive(isOnSale);
		}

		private void SetIAPSale(long oldPrice, string newPrice, bool isOnSale)
		{
			// Same as SetSale, except the new price is shown as given, without short-number
			// conversion.
			CurrencyAmountLabel.nonLocalizedText = newPrice;
			OldCurrencyAmountLabel.nonLocalizedText = UIUtil.ToShortString(oldPrice);

			CurrencyAmountLabel.transform.SetLocalY(isOnSale ? -OldCurrencyAmountLabel.transform.localPosition.y : 0);
			Sale.SetActive(isOnSale);
		}

		/// <summary>
		/// Returns null when no currency has a positive price, so callers need to handle a missing
		/// button.
		/// </summary>
		public static StoreBuyButton CreateButton(StoreItemRef storeItem, Transform position, Action<CountableItemType, long> onClick) {
			StoreBuyButton result = null;
			if (result == null) {
				result = TryCreateButton(storeItem, CountableItemType.sc, position, storeItem.Get_level_lock_SC(), storeItem.Get_clan_level_lock_SC(), onClick);
			}
			if (result == null) {
				result = TryCreateButton(storeItem, CountableItemType.hc, position, storeItem.Get_level_lock_HC(), storeItem.Get_clan_level_lock_HC(), onClick);
			}
			if (result == null) {
				result = TryCreateButton(storeItem, CountableItemType.tc, position, storeItem.Get_level_lock_TC(), storeItem.Get_clan_level_lock_TC(), onClick);
			}
			if (result == null) {
				result = TryCreateButton(storeItem, CountableItemType.fc, position, storeItem.Get_level_lock_FC(), storeItem.Get_clan_level_lock_FC(), onClick);
			}
			return result;
		}

		private static StoreBuyButton TryCreateButton(StoreItemRef storeItem, CountableItemType currency, Transform position, int levelLock, int clanLevelLock, Action<CountableItemType, long> onClick) {
			long price = Env.play.rules.GetPrice(storeItem, currency);
			if (price > 0) {
				// On sale, the GetPrice value becomes the new price and GetRegularPrice the old
				// one. The click callback always reports the GetPrice value.
				bool isOnSale = Env.play.HasNewPrice(storeItem, currency);
				if (isOnSale) {
					long oldPrice = Env.play.rules.GetRegularPrice(storeItem, currency);
					return CreateSaleButton(position, currency, oldPrice, price, levelLock, clanLevelLock, () => { onClick(currency, price); });
				} else {
					return CreateButton(position, currency, price, levelLock, clanLevelLock, () => { onClick(currency, price); });
				}
			}
			return null;
		}

		public static StoreBuyButton CreateButton(Transform position, CountableItemType currency, long price, int lockedLevel, int clanLockedLevel, Action onClick) {
			GameObject obj = CreateObject(position);
			// Relies on the loaded prefab carrying a StoreBuyButton component.
			StoreBuyButton buyButton = obj.GetComponent<StoreBuyButton>();
			buyButton.InitRegular(currency, price, lockedLevel, clanLockedLevel, onClick);
			return buyButton;
		}

		public static StoreBuyButton CreateSaleButton(Transform position, CountableItemType currency, long oldPrice, long newPrice, int lockedLevel, int clanLockedLevel, Action onClick) {
			GameObject obj = CreateObject(position);
			StoreBuyButton buyButton = obj.GetComponent<StoreBuyButton>();
			buyButton.InitSale(currency, oldPrice, newPrice, lockedLevel, clanLockedLevel, onClick);
			return buyButton;
		}

		public static StoreBuyButton CreateIAPButton(Transform position, CountableItemType currency, string price, string productId, int lockedLevel, int clanLockedLevel, Action onClick) {
			GameObject obj = CreateObject(position);
			StoreBuyButton buyButton = obj.GetComponent<StoreBuyButton>();
			buyButton.InitIAP(productId, currency, price, lockedLevel, clanLockedLevel, onClick);
			return buyButton;
		}

		private static GameObject CreateObject(Transform position) {
			// Instantiates the prefab, parents it under the given transform and moves it to the
			// parent's local origin.
			GameObject obj = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreButtonBuy");
			Utils.PlaceUnder(obj, position);
			obj.transform.localPosition = Vector3.zero;

			return obj;
		}
	}
}
