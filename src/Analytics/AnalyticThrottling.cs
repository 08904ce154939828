/*
 * Decides from A/B-testing parameters whether analytics events are suppressed for this install.
 * Init reads a percentage and two lists (event groups and event names), then compares a random id
 * with the percentage. CanSendEvent answers from the flag and lists that Init set, so Init must
 * run first. Restart only clears the wasInited marker.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Crittercism;
using Zenmetor.ContractKiller3;

namespace Analytics
{
	public class AnalyticThrottling
	{
		public bool wasInited { get; private set; }

		private const string ANALYTICS_THROTTLING_KEY = "AnalyticsThrottlingPercentage";
		
		private const string ANALYTICS_THROTTLED_GROUPS_KEY = "AnalyticsThrottledGroups";
		private const string ANALYTICS_THROTTLED_EVENTS_KEY = "AnalyticsThrottledEvents";

		private bool _blockByThrottlingEnabled;
		
		private List<string> _trottledGroups = new List<string>();
		private List<string> _trottledEvents = new List<string>();

		public void Init(Dictionary<string, string> abTesting)
		{
			var throttlingPercentage = GetThrottlingFromABTesting(abTesting);
			var randomizedId = (int)Zenmetor.ABTesting.ABTesting.parameters["__RandomId"];
			
			_trottledGroups = GetThrottledGroupsListFromABTesting(abTesting);
			_trottledEvents = GetThrottledEventsListFromABTesting(abTesting);

			// Blocking is on only when the random id is below the percentage and at least one list
			// has entries. For example, percentage 30 with id 12 blocks and id 45 does not; two
			// empty lists never block.
			_blockByThrottlingEnabled = (randomizedId < throttlingPercentage) && (_trottledGroups.Count > 0 || _trottledEvents.Count > 0);

			wasInited = true;
		}

		public bool CanSendEvent(string eventGroup, string eventName)
		{
			if (!_blockByThrottlingEnabled)
			{
				return true;
			}

			// An event is refused if either its group or its name is listed, using exact,
			// case-sensitive string equality.
			return 
				!_trottledGroups.Contains(eventGroup) &&
				!_trottledEvents.Contains(eventName);
		}

		/// <summary>
		/// The lists and the blocking flag are left as they were, so CanSendEvent keeps giving its
		/// old answers until Init runs again.
		/// </summary>
		public void Restart()
		{
			wasInited = false;
		}

		/// <summary>
		/// A missing key leaves temp null; int.Parse then throws ArgumentNullException, which is
		/// ignored, so the result is 0 and throttling stays off. Malformed text is reported to
		/// Crittercism and also gives 0.
		/// </summary>
		private int GetThrottlingFromABTesting(Dictionary<string, string> abTesting)
		{
			string temp;
			abTesting.TryGetValue(ANALYTICS_THROTTLING_KEY, out temp);
			int result = 0;
			try
			{
				result = int.Parse(temp);
			}
			catch (System.ArgumentNullException)
			{
			}
			catch (System.FormatException e)
			{
				Crittercism.LogHandledException(e);
			}
			return result;
		}
		
		/// <summary>
		/// A missing or empty value gives an empty list, never null, so callers can use Count and
		/// Contains without a null check.
		/// </summary>
		private static List<string> GetThrottledGroupsListFromABTesting(Dictionary<string, string> abTesting)
		{
			string throttledGroups;
			abTesting.TryGetValue(ANALYTICS_THROTTLED_GROUPS_KEY, out throttledGroups);

			var result = new List<string>();
			if (!string.IsNullOrEmpty(throttledGroups))
			{
				result = Utils.DefaultSplit(throttledGroups).ToList();
			}

			return result;
		}

		private static List<string> GetThrottledEventsListFromABTesting(Dictionary<string, string> abTesting)
		{
			string throttledEvents;
			abTesting.TryGetValue(ANALYTICS_THROTTLED_EVENTS_KEY, out throttledEvents);

			var result = new List<string>();
			if (!string.IsNullOrEmpty(throttledEvents))
			{
				result = Utils.DefaultSplit(throttledEvents).ToList();
			}

			return result;
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.GameAnalytic.Throttling");
			}
		}
	}
}
