/*
 * Large store plate for one item that hands the category-specific parts to a controller: armor
 * items get the armor controller and all others get the countable one. Init picks the controller,
 * loads the large icon under the controller's offset and then runs the base Init. The base Init's
 * Refresh updates the controller, the equip state and, through RefreshSale, the buy buttons.
 * Purchases go through TryToBuy, which calls back Buy so the controller performs the purchase
 * before the plate refreshes and announces it.
 */
using DLC;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlate : BaseItemPlate
		, ButtonBuy.IReceiver
		, Message.ISubscriber
		, MessageItemEquipped.ISubscriber
	{
		public LabelLocalization Name;
		public Transform IconOffset;
		public Transform ArmorOffset;
		public LabelLocalization CountableAmounts;
		public GameObject ArmorGroup;
		public GameObject OwnedPlate;
		public LabelLocalization ArmorDamage;
		public LabelLocalization ArmorHits;
		public GameObject EquipButton;
		public GameObject EquippedPlate;
		public ButtonBuy BuyButton;
		public StoreBuyButton BuyButtonSale;
		public UIAnimationAutoPlay BuyAnimations;

		private IController _controller;
		private UIPositionsSwitcher _positionSwitcher;
		private GameObject _icon;
		private StoreItemRef _sItem;

		public static BigItemPlate Create()
		{
			return Create<BigItemPlate>("GUI/Menu/Prefabs/Store/BigItemPlate");
		}

		public void Init(StoreItemRef item)
		{
			_sItem = item;

			// The controller must exist before its icon offset is read and before base.Init
			// triggers Refresh.
			InitController();

			Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString(item.Get_lid());

			if(_icon != null)
			{
				// Re-initialising replaces the previous icon instead of adding a second one.
				DestroyImmediate(_icon);
			}

			_icon = Utils.LoadAndInstantiate(item.Get_icon_large_path());
			Utils.PlaceUnder(_icon, _controller.IconOffset);

			base.Init(item, -1);
		}

		public void OnBuyButtonPressed(CountableItemType currency, long price)
		{
			Env.play.TryToBuy(_sItem, currency, price, true, Buy);
		}

		public void OnItemEquipped(string itemId)
		{
			Refresh();
		}

		private void Awake()
		{
			// Cached here because RefreshBuyButtons uses it on every refresh.
			_positionSwitcher = GetComponent<UIPositionsSwitcher>();
		}

		protected override void Start()
		{
			base.Start();

			GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
		}

		private void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
		{
			_controller.Buy(storeItem, currency, price, withConversion);

			Refresh();

			UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);

			// Tells other listeners about the purchase, passing the item id and the currency id.
			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));

			if(BuyAnimations != null)
			{
				BuyAnimations.Play();
			}
		}

		public override void Refresh()
		{
			_controller.Refresh();

			var itemId = _sItem.item.id;
			var inventory = Env.play.rules.gameState.Inventory;
			var hasItem = inventory.HasItem(itemId);
			var equipped = inventory.IsItemEquipped(itemId);
			// The equip button appears only for an owned item that is not worn, and the equipped
			// plate takes its place once the item is worn.
			EquipButton.SetActive(hasItem && !equipped);
			EquippedPlate.SetActive(equipped);

			base.Refresh();
		}

		public override void RefreshSale()
		{
			base.RefreshSale();

			RefreshBuyButtons();
		}

		public void OnEquip()
		{
			if(Env.store.CanItemBeEquipped(_sItem.item.id, _sItem.inventoryIndex))
			{
				Env.play.EquipItem(_sItem.item.id);
			}
		}

		private void InitController()
		{
			_controller = _sItem.Get_category_id() == Config.ARMOR_CATEGORY_ID
				? (IController)new BigItemPlateControllerArmor(this)
				: new BigItemPlateControllerCountable(this);

			_controller.Init(_sItem);
		}

		private void RefreshBuyButtons()
		{
			bool canBuy = Env.store.CanBeBought(_sItem, false);

			if(canBuy)
			{
				var currency = CountableItemType.tc;
				var price = Env.play.rules.GetPrice(_sItem, currency);

				// When the tc price is 0, the fallback is hc if positive, else fc if positive,
				// else sc. For example, tc 0, hc 0 and fc 50 give fc at 50.
				if(price == 0)
				{
					var priceHC = Env.play.rules.GetPrice(_sItem, CountableItemType.hc);

					if(priceHC > 0)
					{
						currency = CountableItemType.hc;
						price = priceHC;
					}
					else
					{
						var priceFC = Env.play.rules.GetPrice(_sItem, CountableItemType.fc);

						if(priceFC > 0)
						{
							currency = CountableItemType.fc;
							price = priceFC;
						}
						else
						{
							currency = CountableItemType.sc;
							price = Env.play.rules.GetPrice(_sItem, CountableItemType.sc);
						}
					}
				}

				if(_isOnSale)
				{
					// On sale, the sale button shows the regular price beside the current one and
					// buys at the current price.
					var regularPrice = Env.play.rules.GetRegularPrice(_sItem, currency);
					BuyButtonSale.InitSale(currency, regularPrice, price, 0, 0, () => OnBuyButtonPressed(currency, price));
				}
				else
				{
					BuyButton.Init(currency, price, this);
				}
			}

			// At most one buy button is visible, and neither appears when the item cannot be
			// bought.
			BuyButton.gameObject.SetActive(canBuy && !_isOnSale);
			BuyButtonSale.gameObject.SetActive(canBuy && _isOnSale);

			// Position 1 is the sale layout and position 0 the regular one.
			_positionSwitcher.SetPositionNumber(_isOnSale ? 1 : 0);
		}

		/// <summary>
		/// Covers the behaviour that differs per category: setup, owned state, the purchase itself
		/// and where the icon goes.
		/// </summary>
		public interface IController
		{
			void Init(StoreItemRef item);
			void Refresh();
			void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion);

			Transform IconOffset { get; }
		}
	}
}
