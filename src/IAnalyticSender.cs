using System.Collections.Generic;

/// <summary>
/// One analytics service that the game's events go to. A sender is configured from the
/// environment; until an enabled sender is inited, the game keeps its events queued.
/// </summary>
public interface IAnalyticSender
{
	bool enabled { get; }

	bool inited { get; }

	void LoadFromConfigs(DCPGetEnvironment.Result result);

	/// <summary>
	/// The service's id of this device; empty when it has none.
	/// </summary>
	string GetDeviceId();

	/// <summary>
	/// The sender's settings, as lines of text for the debug screens.
	/// </summary>
	string GetIds();

	void SetZenmetorOnUserId(string userId);

	void TrackRevenue(int level, int priceInUSCents, string productId, string missionId, string missionType,
		string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, string> userData);

	void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data);
}
