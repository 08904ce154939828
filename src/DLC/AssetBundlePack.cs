/*
 * Tracks one pack's asset-bundle index through cache loading, downloading and unloading, exposing
 * a Status, the last error and a size-weighted progress. Callers either call LoadFromCache with
 * the online content hash, or Load, which goes to the network only when the pack isn't up to date
 * and the connection status is neither Offline nor NotChecked. Each path subscribes its own
 * handlers on the IndexInfo and removes them before raising OnSuccess or OnFail, so a listener
 * that starts another load keeps the handlers it adds. Reset detaches everything and drops the
 * data and index.
 */
using System;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using UnityEngine;
using Object = UnityEngine.Object;


namespace DLC
{
  public class AssetBundlePack : IAssetBundlePack
  {
    public class Logger : LoggerSingleton<Logger>
    {
      public Logger()
      {
        SetLoggerName("DLC.AssetBundlePack");
      }
    }

    public enum Status
    {
      Unknown,
      /* AssetBundle was not downloaded completely or corrupted */
      NotPresent,
      /* AssetBundle is present for version, which is not actual any more and must be updated */
      Outdated,
      /* It is impossible to load bundle because all information about it was unloaded.
           Expected states are: Unknown || UpToDate */
      Unloaded,
      UpToDate,

      Loading,
      None
    } ;

    private IAssetBundlePackData _data;
    private IndexInfo _indexInfo;

    private Status _status;
    private IndexInfo.Error _error;

    /// <summary>
    /// Set when a download starts and passed with the index to the BUNDLES_END analytics event when
    /// it ends.
    /// </summary>
    private DateTime _startTime;

    public string id
    {
      get
      {
        return _data.id;
      }
    }

    public Status status
    {
      get
      {
        return _status;
      }
    }

    public IndexInfo.Error error
    {
      get
      {
        return _error;
      }
    }

    public IAssetBundlePackData data
    {
      get
      {
        return _data;
      }
    }

    public bool isLoadingFromCache { get; private set; }

    /// <summary>
    /// Content hash given to LoadFromCache; a mismatch with the cached index's ContentHash marks
    /// the pack Outdated.
    /// </summary>
    private string _onlineHash;


    public AssetBundlePack(IAssetBundlePackData data)
    {
      _data = data;
      // A new pack counts as not present until a cache load or download says otherwise.
      _status = Status.NotPresent;
      _error = IndexInfo.Error.None;
      CreateIndexInfo();
    }

    public float loadingProgress
    {
      get
      {
        return GetLoadingProgress();
      }
    }

    public void LoadFromCache(string onlineHash)
    {
      _status = Status.Loading;
      _error = IndexInfo.Error.None;
      _onlineHash = onlineHash;
      isLoadingFromCache = true;
      LoadFromCache();
    }

    public void Load()
    {
      isLoadingFromCache = false;

      // Already up to date: success is reported at once, with no network check and no analytics
      // events.
      if(_status == Status.UpToDate)
      {
        Success();
        return;
      }

      // With no usable connection the pack fails with VersionNotFound and is left Unknown, so a
      // later Load runs this check again.
      if(Zenmetor.Platform.Networking.connectionStatus == Zenmetor.Platform.Networking.InternetConnectionStatus.Offline || 
        Zenmetor.Platform.Networking.connectionStatus == Zenmetor.Platform.Networking.InternetConnectionStatus.NotChecked)
      {
        Fail(IndexInfo.Error.VersionNotFound);
        _status = Status.Unknown;
        return;
      }

      _startTime = DateTime.UtcNow;
      Env.gameAnalytics.BUNDLES_START(_data.url);

      Download();

      _status = Status.Loading;
      _error = IndexInfo.Error.None;
    }

    private void OnLoadFromCacheSucceeded(bool wasUpdated)
    {
      // Outdated only when online, a hash was supplied and it differs from the cached ContentHash;
      // a null hash or offline state gives UpToDate. Either way the cached content loaded, so
      // Success is raised for both.
      _status = (Env.props.Online && _onlineHash != null && _onlineHash != _indexInfo.ContentHash) ? Status.Outdated : Status.UpToDate;
      _error = IndexInfo.Error.None;
      OnLoadFromCacheFinished();

      Success();
    }

    private void OnLoadFromCacheFailed(IndexInfo.Error error)
    {
      _status = Status.NotPresent;
      _error = error;
      OnLoadFromCacheFinished();

      Fail(error);
    }

    private void OnLoadFromCacheFinished()
    {
      _indexInfo.onFail -= OnLoadFromCacheFailed;
      _indexInfo.onSuccess -= OnLoadFromCacheSucceeded;
    }

    private void OnLoadSucceeded(bool wasUpdated)
    {
      _status = Status.UpToDate;
      OnDownloadingFinished();

      Success();
      Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
    }

    private void OnFailed(IndexInfo.Error error)
    {
      _status = Status.Unknown;
      OnDownloadingFinished();
      Fail(error);
      Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
    }

    private void OnDownloadingFailed(IndexInfo.Resolver res)
    {
      // The resolver decides what the index does next: BundleNotFound and DiskOutOfFreeSpace give
      // up, VersionNotFound falls back while the gluon connection is up and gives up otherwise,
      // and None retries. Other error values get no call on the resolver here.
      switch(res.error)
      {
        case IndexInfo.Error.BundleNotFound:
        case IndexInfo.Error.DiskOutOfFreeSpace:
          {
            OnDownloadingFinished();
            res.Fail();
            _status = Status.Unknown;

            Fail(res.error);
            Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
          }
          break;
        case IndexInfo.Error.VersionNotFound:
          if(Env.gluon.IsConnectionEstablished())
          {
            res.Fallback();
          }
          else
          {
            OnDownloadingFinished();
            res.Fail();
            Fail(res.error);
            _status = Status.Unknown;
            Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
          }
          break;
        case IndexInfo.Error.None:
          res.Retry();
          break;
      }
    }

    private void OnDownloadingFinished()
    {
      _indexInfo.onSuccess -= OnLoadSucceeded;
      _indexInfo.onFail -= OnFailed;
      _indexInfo.onDownloadingFailed -= OnDownloadingFailed;
    }

    public void Unload()
    {
      // Only loaded content is unloaded; in any other state this does nothing.
      if(_status == Status.UpToDate || _status == Status.Outdated)
      {
        _indexInfo.UnloadAll(true);
        _status = Status.Unloaded;
      }
    }

    public void Reset()
    {
      // Detaches both handler sets before dropping the index, so the index no longer calls back
      // into this pack.
      ResetIndexInfo();

      OnSuccess = null;
      OnFail = null;

      _data = null;
    }

    private void CreateIndexInfo()
    {
      _indexInfo = AssetBundles.GetOrCreateIndex(new string[]{ _data.url });
    }

    private void ResetIndexInfo()
    {
      if(_indexInfo != null)
      {
        OnLoadFromCacheFinished();
        OnDownloadingFinished();
      }
      _indexInfo = null;
    }

    #region callbacks

    public event Action OnSuccess;

    private void Success()
    {
      if(OnSuccess != null)
      {
        OnSuccess();
      }
    }

    public event Action<IndexInfo.Error> OnFail;

    private void Fail(IndexInfo.Error error)
    {
      // The error is stored before listeners run, so they can read it through the error property.
      _error = error;
      if(OnFail != null)
      {
        OnFail(error);
      }
    }

    #endregion

    private void LoadFromCache()
    {
      _indexInfo.onFail += OnLoadFromCacheFailed;
      _indexInfo.onSuccess += OnLoadFromCacheSucceeded;
      _indexInfo.LoadFromCache();
    }

    private void Download()
    {
      _indexInfo.onSuccess += OnLoadSucceeded;
      _indexInfo.onFail += OnFailed;
      _indexInfo.onDownloadingFailed += OnDownloadingFailed;
      _indexInfo.LoadFromCacheOrDownload();      
    }

    private float GetLoadingProgress()
    {
      float aggregatedProgress = 0.0f;
      float totalWeight = 0.0f;

      // determine the loading progress from all the downloading bundles
      if(status == Status.UpToDate)
      {
        return 1.0f;
      }

      // Without download info, or when all sizes add to zero, progress stays 0.
      var indexInfo = _indexInfo.IndexDownloadInfo;
      if(indexInfo != null)
      {
        foreach(var assetBundleInfo in _indexInfo.assetBundleInfo)
        {
          // Each bundle is weighted by its Size: sizes 100 and 300 at progress 1.0 and 0.5 give
          // (100 + 150) / 400 = 0.625.
          float weight = assetBundleInfo.Size;
          aggregatedProgress += assetBundleInfo.downloadInfo.ReceivingProgress * weight;
          totalWeight += weight;
        }
      }

      var result = 0.0f;
      if(totalWeight > 0.0f)
      {
        result = Mathf.Clamp01(aggregatedProgress / totalWeight);
      }

      return result;
    }
  }
}
