/*
 * Store panel for item packs: activation casts the store item to ItemPackRef and builds one
 * content plate under ItemsContainer, starting its move-in animation. Created plates are tracked
 * in _plates, so RemoveAllItems can remove them on deactivation and before each repopulation.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentItemPack : StoreScreenContent
	{
		public Transform ItemsContainer;

		private ItemPackRef _item;

		private List<ItemPackContentPlate> _plates = new List<ItemPackContentPlate>();

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem is ItemPackRef;
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			_item = storeItem as ItemPackRef;
			Init();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			RemoveAllItems();
		}

		protected override void OnBuy(CountableItemType currency, long price)
		{
			// The buy callback is empty, so nothing on this panel changes after a purchase.
			Env.play.TryToBuy(_item, currency, price, delegate(StoreItemRef i, CountableItemType c, long p)
			{
			});
		}

		protected override void Awake()
		{
			base.Awake();
		}

		private void Init()
		{
			PopulateItems();
			SetupBuyButton();
		}

		private void PopulateItems()
		{
			RemoveAllItems();
			ItemPackContentPlate itemPackContentPlate = ItemPackContentPlate.Create();
			Utils.PlaceUnder(itemPackContentPlate.gameObject, ItemsContainer);
			// The plate's callback asks the store screen to reopen through OnReopenInvoked.
			itemPackContentPlate.Init(_item, 1400, delegate
			{
				OnReopenInvoked(null);
			});
			itemPackContentPlate.gameObject.GetComponent<UIAnimationMoveHere>().SetSkipFrame(2).Play();
			_plates.Add(itemPackContentPlate);
		}

		private void RemoveAllItems()
		{
			_plates.ForEach(delegate(ItemPackContentPlate p)
			{
				p.Remove();
			});
			_plates.Clear();
		}

		private void SetupBuyButton()
		{
		}

		private void HideBuyButton()
		{
		}
	}
}
