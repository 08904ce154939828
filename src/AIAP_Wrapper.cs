using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AAmazon;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// The game's entry to the Android in-app purchase plugin: store items, purchases, and the store's
/// pages for rating and more games. The answers arrive as the plugin's events, which IAPs handles.
/// Instance stays null until Init runs.
/// </summary>
public class AIAP_Wrapper {
	private static AIAP_Wrapper _instance;

	public AIAP_Wrapper () {
	}

	// public properties ----------------------
	public static AIAP_Wrapper Instance {
		get { return _instance; }
	}

	// common stuff ---------------------------
	public static void Init () {
		// Repeated Init calls are ignored.
		if (_instance == null) {
			_instance = new AIAP_Wrapper();
		}
	}

	// API ------------------------------------
	/// <summary>
	/// The store's items and prices arrive through AInAppPurchase.StoreItemsReceived.
	/// </summary>
	public void QueryStoreItems () {
		AInAppPurchase.RequestStoreItems();
	}

	/// <summary>
	/// The store would send receipts of what the user owns (subscriptions); there is no store
	/// account here, so nothing is owned.
	/// </summary>
	public void QueryOwnedItems () {
	}

	/// <summary>
	/// Products with "sub" in their id are subscriptions; all others are consumables.
	/// </summary>
	public void RequestPurchase (string sku) {
		ItemType type = sku.Contains("sub") ? ItemType.Subscription : ItemType.Consumable;
		AInAppPurchase.RequestPurchase(sku, type, null);
	}

	/// <summary>
	/// The configured product id that a store subscription SKU was made from: the first Android
	/// product id the SKU contains, compared in lower case. A SKU that contains none comes back
	/// unchanged.
	/// </summary>
	public string ShortenedSubName (string sku) {
		string lowerSku = sku.ToLower();
		List<IAPRef> iaps = RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, PlatformType.ANDROID);
		foreach (IAPRef iap in iaps) {
			string productId = iap.Get_product_id();
			if (!string.IsNullOrEmpty(productId) && lowerSku.Contains(productId.ToLower())) {
				return productId;
			}
		}
		return sku;
	}

	/// <summary>
	/// Opens the store's page of the rating; no store app here.
	/// </summary>
	public void LaunchRateGame () {
		ADebug.Log("DDD: AIAP_Wrapper.LaunchRateGame: no store app");
	}

	/// <summary>
	/// Opens the store's list of the maker's other games; no store app here.
	/// </summary>
	public void LauchGetMoreGames () {
		ADebug.Log("DDD: AIAP_Wrapper.LauchGetMoreGames: no store app");
	}
}
