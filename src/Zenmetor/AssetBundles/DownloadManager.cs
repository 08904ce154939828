namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Runs the bundle downloads. Nothing is fetched in this build (no network is reached), so a
	/// download's info only ever reports the cache.
	/// </summary>
	public static class DownloadManager
	{
		/// <summary>
		/// How many files download at once.
		/// </summary>
		public static int ThreadCount = 1;

		/// <summary>
		/// The state of one file: how much of it has arrived, and whether it came from the cache.
		/// </summary>
		public class Info
		{
			public enum CacheStatus
			{
				NotCached,
				/// <summary>
				/// Was in the cache before this load.
				/// </summary>
				Cached,
				/// <summary>
				/// Downloaded and put in the cache by this load.
				/// </summary>
				JustCached
			}

			public CacheStatus cacheStatus;

			/// <summary>
			/// 0 to 1.
			/// </summary>
			public float ReceivingProgress;
		}
	}
}
