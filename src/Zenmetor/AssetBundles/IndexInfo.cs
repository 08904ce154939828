using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// One content index (a pack's ".version" file at its URLs) and the bundles it lists, loaded from
	/// the cache or downloaded. The outcome is reported through onSuccess (with whether a newer
	/// version was fetched) or onFail; a failed download first asks onDownloadingFailed what to do.
	/// This build fetches nothing. Its packs ship no bundles: with asset bundles off in the game's
	/// settings, the content of the packs in the build (packs_in_binary) is in the game's Resources,
	/// so their index counts as cached and loads at once with no bundle to fetch; any other pack
	/// can't be had. With bundles on, nothing has ever been cached, and a download fails with
	/// VersionNotFound.
	/// </summary>
	public class IndexInfo
	{
		public enum Error
		{
			None,
			/// <summary>
			/// The index could not be had (from the cache or the server).
			/// </summary>
			VersionNotFound,
			/// <summary>
			/// A bundle the index lists could not be had.
			/// </summary>
			BundleNotFound,
			DiskOutOfFreeSpace
		}

		public enum State
		{
			NotLoaded,
			Loading,
			Succeeded,
			Failed
		}

		/// <summary>
		/// Where the loaded index came from.
		/// </summary>
		public enum Source
		{
			None,
			Cache,
			Network
		}

		/// <summary>
		/// Handed to onDownloadingFailed: the owner decides whether to retry the download, fall back
		/// to the cached version, or give up.
		/// </summary>
		public class Resolver
		{
			private IndexInfo _index;

			public Resolver(IndexInfo index, Error error)
			{
				_index = index;
				this.error = error;
			}

			public Error error { get; private set; }

			public void Retry()
			{
				_index.Download();
			}

			/// <summary>
			/// Uses the copy in the cache, or fails when there is none.
			/// </summary>
			public void Fallback()
			{
				if (_index.IsCached())
				{
					_index.Succeed(Source.Cache, false);
				}
				else
				{
					_index.Fail(error);
				}
			}

			public void Fail()
			{
				_index.Fail(error);
			}
		}

		private string[] _urls;
		private List<AssetBundleInfo> _assetBundleInfo = new List<AssetBundleInfo>();

		public IndexInfo(string[] urls)
		{
			_urls = urls;
		}

		public event Action<bool> onSuccess;
		public event Action<Error> onFail;
		public event Action<Resolver> onDownloadingFailed;

		public State state { get; private set; }

		public Source source { get; private set; }

		/// <summary>
		/// The hash of the loaded content; null before a load, and for content in the build.
		/// </summary>
		public string ContentHash { get; private set; }

		/// <summary>
		/// The hash of what was in the cache before this load.
		/// </summary>
		public string PreviouslyCachedContentHash { get; private set; }

		/// <summary>
		/// The build tag the loaded index was made with.
		/// </summary>
		public string BuildTag { get; private set; }

		/// <summary>
		/// The download of the index file itself; null until a download starts.
		/// </summary>
		public DownloadManager.Info IndexDownloadInfo { get; private set; }

		public IEnumerable<AssetBundleInfo> assetBundleInfo
		{
			get { return _assetBundleInfo; }
		}

		public void LoadFromCache()
		{
			state = State.Loading;
			if (IsCached())
			{
				Succeed(Source.Cache, false);
			}
			else
			{
				Fail(Error.BundleNotFound);
			}
		}

		public void LoadFromCacheOrDownload()
		{
			state = State.Loading;
			if (IsCached())
			{
				Succeed(Source.Cache, false);
			}
			else
			{
				Download();
			}
		}

		/// <summary>
		/// Unloads the bundles of the index; loading them again starts over.
		/// </summary>
		public void UnloadAll(bool unloadAllLoadedObjects)
		{
			state = State.NotLoaded;
			source = Source.None;
		}

		private bool IsCached()
		{
			return !Env.props.UseAssetBundles && Services.DLCFlow.GetAllPacksFromBinary().Contains(Path.GetFileNameWithoutExtension(_urls[0]));
		}

		/// <summary>
		/// No network is reached: the download fails as if the server had no such version.
		/// </summary>
		private void Download()
		{
			IndexDownloadInfo = new DownloadManager.Info();
			Action<Resolver> handler = onDownloadingFailed;
			if (handler != null)
			{
				handler(new Resolver(this, Error.VersionNotFound));
			}
			else
			{
				Fail(Error.VersionNotFound);
			}
		}

		private void Succeed(Source from, bool wasUpdated)
		{
			state = State.Succeeded;
			source = from;
			Action<bool> handler = onSuccess;
			if (handler != null)
			{
				handler(wasUpdated);
			}
		}

		private void Fail(Error error)
		{
			state = State.Failed;
			Action<Error> handler = onFail;
			if (handler != null)
			{
				handler(error);
			}
		}
	}
}
