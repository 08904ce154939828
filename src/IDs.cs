using System.Collections.Generic;

/// <summary>
/// Identifiers of the game and of its partner services in the selected server environment (Env.ids). They come
/// from the environment's end-point config; an offline build has none, so the partner ids stay empty.
/// </summary>
public class IDs
{
	static readonly Dictionary<string, string> _endPointConfig = new Dictionary<string, string>();

	public string envName = "offline";
	public string gameCode;
	public string cgsCode;
	public string gluonStore;
	public string abTestingReferenceURL;
	public string leaderboardReferenceName;
	public string adColonyMoreGamesZoneID;
	public string DoMobAdsPublisherId;
	public string DoMobAdsPlacementId;
	public string DoMobVideoPublisherId;
	public string fyberAppID;
	public string fyberSecurityToken;
	public string helpShiftApiKey;
	public string helpShiftAppId;
	public string helpShiftDomainName;
	public bool isMoPubEnabled;

	/// <summary>The end-point config's value of the key, or null where it has none.</summary>
	public static string EndPointConfigValue(string key)
	{
		string value;
		return _endPointConfig.TryGetValue(key, out value) ? value : null;
	}

	/// <summary>The store's postfix of platform-specific ids (IAP ids): none outside the Google and Amazon builds.</summary>
	public static string GetPlatformPostfix()
	{
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			return "_amazon";
		}
		if (AJavaTools.Properties.IsBuildGoogle())
		{
			return "_google";
		}
		return string.Empty;
	}
}
