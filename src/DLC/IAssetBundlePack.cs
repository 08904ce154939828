using System;
using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.AssetBundles;

namespace DLC
{
  /// <summary>
  /// The where of a content pack: its id, the URL of its index and its super-pack record.
  /// </summary>
  public interface IAssetBundlePackData
  {
    string id { get; }

    string url { get; }

    SuperPack.Record superPackRecord { get; }
  }

  /// <summary>
  /// A content pack that loads from the cache or the network and reports the outcome through
  /// OnSuccess and OnFail.
  /// </summary>
  public interface IAssetBundlePack
  {
    string id { get; }

    IAssetBundlePackData data { get; }

    AssetBundlePack.Status status { get; }

    IndexInfo.Error error { get; }

    bool isLoadingFromCache { get; }

    float loadingProgress { get; }

    event Action OnSuccess;

    event Action<IndexInfo.Error> OnFail;

    /// <summary>
    /// From the cache only; the hash tells whether the cached copy is outdated.
    /// </summary>
    void LoadFromCache(string onlineHash);

    void Load();

    void Unload();

    /// <summary>
    /// Drops everything the pack holds; it can't be used afterwards.
    /// </summary>
    void Reset();
  }

  /// <summary>
  /// Makes the catalogue of packs for a super pack.
  /// </summary>
  public interface IAssetBundlePacksProvider
  {
    IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack);
  }
}
