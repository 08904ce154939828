using System;
using System.Collections.Generic;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The bundle indexes by their URLs, and the assets of the bundles loaded. This build ships no
	/// bundles (the content is in the game's Resources), so no asset is ever found in a bundle.
	/// </summary>
	public static class AssetBundles
	{
		private static Dictionary<string, IndexInfo> _indexes = new Dictionary<string, IndexInfo>();

		/// <summary>
		/// One index per list of URLs: asking again for the same URLs gives the same index.
		/// </summary>
		public static IndexInfo GetOrCreateIndex(string[] urls)
		{
			string key = string.Join("\n", urls);
			IndexInfo index;
			if (!_indexes.TryGetValue(key, out index))
			{
				index = new IndexInfo(urls);
				_indexes.Add(key, index);
			}
			return index;
		}

		/// <summary>
		/// Whether a loaded bundle holds the asset at the path: never, as no bundle loads here.
		/// </summary>
		public static bool Contains(string assetPath)
		{
			return false;
		}

		public static UnityEngine.Object Load(string assetPath)
		{
			return Load(assetPath, typeof(UnityEngine.Object));
		}

		/// <summary>
		/// Null when no loaded bundle holds the asset.
		/// </summary>
		public static UnityEngine.Object Load(string assetPath, Type type)
		{
			return null;
		}
	}
}
