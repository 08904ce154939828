// Stand-in for the maker's analytics cloud client, Zenmetor.ZenmetorAnalytic, which streams events to the maker's cloud
// (an AWS Kinesis stream). The cloud can't be reached here: the client collects the events it is handed and puts each
// frame's events on the stream as one batch, which is only written to the log. Only the calls that the game makes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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

	/// <summary>
	/// The client of one app's stream. The events handed to it in a frame make one batch, put on the stream (here: one
	/// line of the log) at the end of the frame.
	/// </summary>
	public class ZenmetorAnalyticClient : MonoBehaviour, IZenmetorAnalytic
	{
		/// <summary>For tests: raised with each batch put on the stream (the stream, each event's st1/st2/st3/name, the empty ones left out).</summary>
		public static event Action<string, List<string>> batchPut;

		private readonly List<string> _batch = new List<string>();
		private string _streamName;

		public string deviceID { get; private set; }

		public string gameProvidedUserID { get; set; }

		/// <summary>
		/// Starts a client for the app's stream in the environment; onInitialized is handed the client once it is ready
		/// (at once here, with no error).
		/// </summary>
		public static void Create(string appName, string streamName, string env, string userId,
			Action<IZenmetorAnalytic, Exception> onInitialized)
		{
			GameObject go = new GameObject("ZenmetorAnalytic");
			DontDestroyOnLoad(go);
			ZenmetorAnalyticClient client = go.AddComponent<ZenmetorAnalyticClient>();
			client._streamName = appName + "/" + streamName + "/" + env;
			client.deviceID = SystemInfo.deviceUniqueIdentifier;
			client.gameProvidedUserID = userId;
			onInitialized(client, null);
		}

		public void LogEvent(string name, string st1, string st2, string st3, int level, int value, Dictionary<string, object> data)
		{
			_batch.Add(string.Join("/", new[] { st1, st2, st3, name }.Where(s => !string.IsNullOrEmpty(s))));
		}

		private void LateUpdate()
		{
			if (_batch.Count == 0)
			{
				return;
			}
			List<string> batch = new List<string>(_batch);
			_batch.Clear();
			Debug.Log("ZenmetorAnalytic: a batch of " + batch.Count + " put on " + _streamName + ": " + string.Join(", ", batch));
			Action<string, List<string>> handler = batchPut;
			if (handler != null) handler(_streamName, batch);
		}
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
