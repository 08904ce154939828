// Stand-in for the maker's Android statistics plugin, Zenmetor.Plugins.AStats: the Kontagent analytics SDK and the
// Adjust attribution SDK behind it. Neither service can be reached here: events and revenue are dropped (a test may
// watch the events), and the device has no Kontagent id. Only the calls that the game makes.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AStats
{
	public class KontagentProperties
	{
		/// <summary>The device's quality tier, sent with the session start.</summary>
		public int DeviceTier;
	}

	/// <summary>One Kontagent event: the value, level, three subtypes and extra data, set by chained calls.</summary>
	public class KontagentEvent
	{
		public int? Value { get; private set; }
		public int? Level { get; private set; }
		public string Subtype1 { get; private set; }
		public string Subtype2 { get; private set; }
		public string Subtype3 { get; private set; }
		public Dictionary<string, string> Data { get; private set; }

		public KontagentEvent()
		{
			Data = new Dictionary<string, string>();
		}

		public KontagentEvent V(int? value)
		{
			Value = value;
			return this;
		}

		public KontagentEvent L(int? level)
		{
			Level = level;
			return this;
		}

		public KontagentEvent St1(string st1)
		{
			Subtype1 = st1;
			return this;
		}

		public KontagentEvent St2(string st2)
		{
			Subtype2 = st2;
			return this;
		}

		public KontagentEvent St3(string st3)
		{
			Subtype3 = st3;
			return this;
		}

		/// <summary>Copies the pairs in; a later pair with the same key replaces the earlier one. Null adds nothing.</summary>
		public KontagentEvent AddData(Dictionary<string, string> data)
		{
			if (data != null)
			{
				foreach (KeyValuePair<string, string> pair in data)
				{
					Data[pair.Key] = pair.Value;
				}
			}
			return this;
		}
	}

	public static class Kontagent
	{
		public static void Init(KontagentProperties properties)
		{
		}

		/// <summary>Kontagent's id for this device: none, as the SDK never started.</summary>
		public static string GetDeviceId()
		{
			return string.Empty;
		}

		/// <summary>For tests: raised with each event the game hands the SDK (which would send it).</summary>
		public static event Action<string, KontagentEvent> eventLogged;

		public static void LogEvent(string name, KontagentEvent e)
		{
			Action<string, KontagentEvent> handler = eventLogged;
			if (handler != null) handler(name, e);
		}

		public static void TrackRevenueInCents(int cents)
		{
		}
	}

	public static class Adjust
	{
		public static void Init()
		{
		}

		public static void LogEvent(string eventName)
		{
		}

		public static void TrackRevenueInUsd(decimal usd)
		{
		}
	}
}
