// Stand-in for the maker's Android in-app purchase plugin (Zenmetor.Plugins.AInAppPurchase) and the Amazon store
// types it hands on (Zenmetor.Plugins.AAmazon). There is no store here: the store lists no items, and a purchase
// request fails at once; nothing is ever paid, unless a test sets the store's answer (purchaseAnswer). Only the calls
// that the game makes.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAmazon
{
	[Flags]
	public enum ItemType
	{
		Consumable = 1,
		Subscription = 2
	}

	/// <summary>The store's proof of one purchase.</summary>
	public class Receipt
	{
		public Receipt(string sku, ItemType type, string token, string data)
		{
			Sku = sku;
			Type = type;
			Token = token;
			Data = data;
		}

		public string Sku { get; private set; }
		public ItemType Type { get; private set; }
		public string Token { get; private set; }
		public string Data { get; private set; }

		/// <summary>Tells the store that the purchase was granted (a consumable may then be bought again).</summary>
		public void Confirm()
		{
		}
	}

	/// <summary>An item as the store lists it: its price as text and, where the store gives it, as a number.</summary>
	public class ItemDescription
	{
		public string Sku;
		public string Price;
		public string CurrencyCode;
		public decimal? PriceValue;
	}
}

namespace Zenmetor.Plugins.AInAppPurchase
{
	using Zenmetor.Plugins.AAmazon;

	public enum ResponseOrigin
	{
		/// <summary>The answer to the user's own purchase request.</summary>
		User
	}

	public enum ResponseStatus
	{
		OK
	}

	public class ReceiptReceivedEventArgs : EventArgs
	{
		public ReceiptReceivedEventArgs(string sku, Receipt receipt, ResponseOrigin responseOrigin)
		{
			Sku = sku;
			Receipt = receipt;
			ResponseOrigin = responseOrigin;
		}

		public string Sku { get; private set; }
		public Receipt Receipt { get; private set; }
		public ResponseOrigin ResponseOrigin { get; private set; }
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		public StoreItemsReceivedEventArgs(ResponseStatus status, IList<ItemDescription> items)
		{
			Status = status;
			Items = items;
		}

		public ResponseStatus Status { get; private set; }
		public IList<ItemDescription> Items { get; private set; }
	}

	public static class AInAppPurchase
	{
		public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		/// <summary>The store account's user id: none, no one is signed in to a store.</summary>
		public static string UserId
		{
			get { return string.Empty; }
		}

		/// <summary>The store answers with an empty item list.</summary>
		public static void RequestStoreItems()
		{
			EventHandler<StoreItemsReceivedEventArgs> handler = StoreItemsReceived;
			if (handler != null)
			{
				handler(null, new StoreItemsReceivedEventArgs(ResponseStatus.OK, new List<ItemDescription>()));
			}
		}

		/// <summary>
		/// For tests: the store's answer to a purchase request, a receipt or null. Unset (the default),
		/// there is no store and every purchase fails.
		/// </summary>
		public static Func<string, ItemType, Receipt> purchaseAnswer;

		/// <summary>The answer comes at once: the receipt that purchaseAnswer gives, or a failure.</summary>
		public static void RequestPurchase(string sku, ItemType type, string developerPayload)
		{
			Receipt receipt = purchaseAnswer != null ? purchaseAnswer(sku, type) : null;
			if (receipt != null)
			{
				EventHandler<ReceiptReceivedEventArgs> received = ReceiptReceived;
				if (received != null)
				{
					received(null, new ReceiptReceivedEventArgs(sku, receipt, ResponseOrigin.User));
				}
				return;
			}
			EventHandler<ReceiptReceivedEventArgs> failed = PurchaseFailed;
			if (failed != null)
			{
				failed(null, new ReceiptReceivedEventArgs(sku, null, ResponseOrigin.User));
			}
		}
	}
}
