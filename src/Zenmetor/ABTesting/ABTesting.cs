using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ABTesting
{
	/// <summary>
	/// This user's A/B testing parameters. "__RandomId" is the user's bucket, 0 to 99, drawn once
	/// and kept, so percentage splits put the same user on the same side every session. Other
	/// parameters come from the server's resolution, which this build does not reach.
	/// </summary>
	public static class ABTesting
	{
		private const string RANDOM_ID_KEY = "__RandomId";

		public static Dictionary<string, object> parameters = CreateParameters();

		private static Dictionary<string, object> CreateParameters()
		{
			if (!PlayerPrefs.HasKey(RANDOM_ID_KEY))
			{
				PlayerPrefs.SetInt(RANDOM_ID_KEY, Random.Range(0, 100));
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			result[RANDOM_ID_KEY] = PlayerPrefs.GetInt(RANDOM_ID_KEY, 0);
			return result;
		}
	}

	/// <summary>
	/// Resolves the A/B tests through the game server. Its events go to regularLogEventFallback
	/// (name, three subtypes, level, value, data), which the game points at its analytics.
	/// </summary>
	public static class GluonABTestingResolver
	{
		public static System.Action<string, string, string, string, int?, int?, Dictionary<string, string>> regularLogEventFallback;
	}
}
