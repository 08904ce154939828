// Stand-in for the GWallet SDK (the maker's cross-game wallet and subscription service, global namespace). The
// service can't be reached here: no user is known and no subscription is recommended. Only the calls that the game
// makes.
using System.Collections.Generic;
using UnityEngine;

public class GWSubscriptionRecommendation_Unity
{
	/// <summary>The store SKU of the recommended subscription.</summary>
	public string m_storeSkuCode;
}

public static class GWallet
{
	/// <summary>The wallet's user id: empty until the service answers (never here).</summary>
	public static string m_UserId = string.Empty;
}

public static class GWalletHelper
{
	static readonly List<GWSubscriptionRecommendation_Unity> _recommendations = new List<GWSubscriptionRecommendation_Unity>();

	public static void Init(GameObject host, string gluonId)
	{
	}

	public static bool IsSubscriptionRecommendationAvailable()
	{
		return false;
	}

	public static List<GWSubscriptionRecommendation_Unity> GetSubscriptionRecommendations()
	{
		return _recommendations;
	}

	/// <summary>Reports a subscription purchase (the store's order JSON) to the wallet.</summary>
	public static void Subscribe(string ordersJson, string storeUserId)
	{
	}
}
