// Stand-in for the maker's analytics client, Zenmetor.ZenmetorAnalytic, which streams events to the maker's cloud
// (an AWS Kinesis stream). The cloud can't be reached here: the client is never created, and nothing is sent. Only
// the calls that the game makes.
using System.Collections.Generic;

namespace Zenmetor.ZenmetorAnalytic
{
	public enum AWSRegion
	{
		USEast1
	}

	public interface IZenmetorAnalytic
	{
		/// <summary>The id the client gave this device.</summary>
		string deviceID { get; }

		/// <summary>The game's own id of the player, sent with every event.</summary>
		string gameProvidedUserID { get; set; }

		void LogEvent(string name, string st1, string st2, string st3, int level, int value, Dictionary<string, object> data);
	}

	public static class ZenmetorAnalyticHelpers
	{
		/// <summary>Sends a purchase (its price in US dollars) with the game's context: nothing is sent here.</summary>
		public static void LogIAP(IZenmetorAnalytic analytic, decimal priceInUSD, string productId, string missionId, string missionType,
			string tier, int hcBalance, int scBalance, int secondsInGame, Dictionary<string, object> data)
		{
		}
	}
}
