/*
 * Keeps the catalogue of downloadable asset bundle packs and drives their loading and unloading.
 * Init starts a coroutine that asks a provider for the packs described by the current SuperPack.
 * It reuses known pack objects whose URL is unchanged, restores the downloaded ids from
 * PlayerPrefs and builds the unload candidate sets. The lookup methods assume Init has filled the
 * pack dictionary. Load hooks success and failure handlers onto each pack and tries the cache
 * first for packs downloaded before, retrying after a stale cache or a full disk. Loaded packs go
 * into a permanent list or a temporary list, which the TryUnload methods and
 * UnloadTemporarilyLoadedPacks trim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace DLC
{
    public class DLC
    {
        /// <summary>
        /// Per-type logger singleton; its name is set once in the constructor.
        /// </summary>
        public class Logger : LoggerSingleton<DLC.Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.DLC");
            }
        }
        #region Fields

        /// <summary>
        /// Config key for the download manager's thread count, read on each InitCoroutine run.
        /// </summary>
        const string DOWNLOADING_THREAD_COUNT_PARAM = "downloading_thread_count";
        /// <summary>
        /// Config key for how many extra download attempts a pack gets after a DiskOutOfFreeSpace
        /// failure; it defaults to 2.
        /// </summary>
        const string DOWNLOADING_TRIES_COUNT_PARAM = "downloading_tries_count";
        /// <summary>
        /// PlayerPrefs key for the downloaded pack ids, stored as one string in which every id is
        /// followed by PACKS_SEPARATOR.
        /// </summary>
        const string PACKS_KEY = "already_downloaded_packs";
        const char PACKS_SEPARATOR = ';';
        /// <summary>
        /// Config key for the loaded-pack count above which TryUnloadPacks starts unloading; it
        /// defaults to 15.
        /// </summary>
        const string MAX_LOADED_PACKS_KEY = "max_loaded_packs_count";

        /// <summary>
        /// Ids of packs known as downloaded, taken from PlayerPrefs plus the packs shipped in the
        /// binary; Load tries the cache first for these. The two sources are appended without a
        /// check, so an id can appear twice.
        /// </summary>
        List<string> _downloaded = new List<string>();
        /// <summary>
        /// Pack objects by id; null until InitCoroutine has run and again after Reset.
        /// </summary>
        Dictionary<string, IAssetBundlePack> _packs;
        /// <summary>
        /// Packs loaded with the temporarily flag, released together by
        /// UnloadTemporarilyLoadedPacks.
        /// </summary>
        List<IAssetBundlePack> _temporarilyLoadedPacks = new List<IAssetBundlePack>();
        /// <summary>
        /// Packs kept loaded, in load order, so TryUnloadPacks picks the earliest-loaded candidate
        /// first.
        /// </summary>
        List<IAssetBundlePack> _loadedPacks = new List<IAssetBundlePack>();
        int _maxLoadedPacksCount;

        /// <summary>
        /// Pack ids named by weapon references, minus mandatory packs; these are the candidates for
        /// TryUnloadPacks.
        /// </summary>
        HashSet<string> _autoUnloadablePacks = new HashSet<string>();
        /// <summary>
        /// Pack ids flagged in config as unloadable after load, minus mandatory packs;
        /// TryUnloadUnusedPacks uses them.
        /// </summary>
        HashSet<string> _unloadableAfterLoadPacks = new HashSet<string>();
        /// <summary>
        /// Pack description handed to the provider on the next Init; SetSuperPack sets it, and it
        /// starts empty.
        /// </summary>
        SuperPack _superPack = SuperPack.Empty;
        #endregion
    
        #region Properties
        public IEnumerable<string> DownloadedPacks { get { return _downloaded; } }
        /// <summary>
        /// True once at least one id is known as downloaded, including ids from the binary.
        /// </summary>
        public bool InitialPackReady 
        { 
            get 
            { 
                return _downloaded != null && _downloaded.Count > 0;
            } 
        }
        /// <summary>
        /// Raised with the final error when a pack fails and no retry is left.
        /// </summary>
        public event Action<Zenmetor.AssetBundles.IndexInfo.Error> OnError;
        #endregion

        #region Methods
        /// <summary>
        /// Returns at once; callers must wait for onFinish before using the pack lookups, since
        /// _packs is rebuilt inside the coroutine.
        /// </summary>
        public void Init(IAssetBundlePacksProvider packsProvider, Action onFinish)
        {
            var op = Zenmetor.AOps.UnityOperations.FromRoutine(InitCoroutine(packsProvider), Env.coroutineStarter);
            op.finished += delegate
            {
                LangUtils.InvokeEvent(onFinish);
            };
        }
        
        IEnumerator InitCoroutine(IAssetBundlePacksProvider packsProvider)
        {
            Zenmetor.AssetBundles.DownloadManager.ThreadCount = Env.play.reference.GetInt(DOWNLOADING_THREAD_COUNT_PARAM);
            
            // Snapshot of the previous packs, so a re-init can reuse pack objects that already
            // hold load state.
            var oldPacks = _packs == null ? 
                    new Dictionary<string, IAssetBundlePack>() :
                    new Dictionary<string, IAssetBundlePack>(_packs);
             List<IAssetBundlePack> packsList = new List<IAssetBundlePack>();
            
            var operation = packsProvider.GetAssetBundlePacks(_superPack);
            // The callback swaps in the provider's list when the operation ends; the loop below
            // waits one frame at a time until then.
            operation.Finally(func => packsList = func.result);
            
            while (!operation.isFinished)
            {
                yield return null;
            }
            
            // Rebuilt only after the wait, so lookups made during the wait still see the old
            // packs.
            _packs = new Dictionary<string, IAssetBundlePack>();

            // Takes the text after the last underscore and cuts it at the first slash, if there is
            // one after that underscore.
            var config = Env.ids.abTestingReferenceURL.Substring(Env.ids.abTestingReferenceURL.LastIndexOf('_') + 1);
            // For example, a reference ending in 'x_v2/main' gives 'v2/main' after the last
            // underscore, and the cut leaves 'v2', so configTag becomes 'c v2'.
            config = config.IndexOf('/') < 0 ? config : config.Remove(config.IndexOf('/'));
            if (config != null)
            {
                Env.configTag = "c " + config;
            }

            ADebug.Log("QZV: Config URL: " + Env.ids.abTestingReferenceURL); 

            var ind = 0;
            foreach (var pack in packsList)
            {
                // An old object is kept only if it was resolved before (status not Unknown) and
                // points at the same URL. Otherwise the provider's fresh object replaces it.
                if (oldPacks.ContainsKey(pack.id) && oldPacks[pack.id].status != AssetBundlePack.Status.Unknown && string.Equals(oldPacks[pack.id].data.url, pack.data.url))
                {
                    _packs[pack.id] = oldPacks[pack.id];
                }
                else
                {
                    _packs[pack.id] = pack;
                }
                ind++;
                // Yields a frame every 100 packs to spread the rebuild across frames.
                if (ind % 100 == 0)
                    yield return null;
            }

            // If reading the stored list throws, the error goes to the crash reporter and the list
            // restarts empty.
            try
            {
                _downloaded = GetAlreadyDownloadedPacks();
            }
            catch (Exception e)
            {
                Zenmetor.Crittercism.Crittercism.LogHandledException(e);
                _downloaded = new List<string>();
            }

            // Packs from the binary count as downloaded, so Load tries the cache for them first.
            _downloaded.AddRange(Services.DLCFlow.GetAllPacksFromBinary());

            _maxLoadedPacksCount = Env.play.reference.GetIntOrDefault(MAX_LOADED_PACKS_KEY, 15);

            // One frame passes before the unload sets are built from the config and the mandatory
            // pack list.
            yield return null;
            CollectAutoUnloadablePacks();
            CollectUnloadableAfterLoadPacks();
        }
        
        public void SetSuperPack(SuperPack super_pack)
        {
            _superPack = super_pack;
        }
        
        /// <summary>
        /// Rebuilds _packs, putting a fresh AssetBundlePack from the same data in place of each
        /// Unknown pack and keeping the rest. If Init never ran, _packs ends up empty rather than
        /// null. onCompleteAction runs synchronously at the end.
        /// </summary>
        public void CheckStatusForUnknown(Action onCompleteAction)
        {
            var oldPacks = _packs == null ?
                    new Dictionary<string, IAssetBundlePack>() :
                    new Dictionary<string, IAssetBundlePack>(_packs);
            _packs = new Dictionary<string, IAssetBundlePack>();
            foreach (var pack in oldPacks.Values)
            {
                if (pack.status == AssetBundlePack.Status.Unknown)
                {
                    _packs[pack.id] = new AssetBundlePack(pack.data);
                }
                else
                {
                    _packs[pack.id] = pack;
                }
            }
            
            if (onCompleteAction != null)
            {
                onCompleteAction();
            }            
        }
        
        /// <summary>
        /// Single-id overload; needTryCache makes this id try the cache even when it is not in the
        /// downloaded list.
        /// </summary>
        public void Load(string packId, Action onCompleteAction = null, bool unloadAfterLoad = false, bool temporarily = false, bool needTryCache = false)
        {
            Load(
                new[] { packId },
                onCompleteAction,
                unloadAfterLoad,
                temporarily,
                !needTryCache ? null : new[] { packId }
            );
        }

        public void Load(
            IEnumerable<string> packIds, 
            Action onCompleteAction, 
            bool unloadAfterLoad = false, 
            bool temporarily = false,
            IEnumerable<string> packIdsNeedTryCache = null
        )
        {
            Action completeAction = delegate
            { 
                if (onCompleteAction != null)
                {
                    onCompleteAction();
                }                
            };
            
            // Unknown ids are dropped, and if none are left onCompleteAction runs at once. For
            // example, loading ids a and b when only a exists waits for a alone.
            var packs = GetPacksByIds(packIds);
            var packsLeft = packs.Count();
            if (packsLeft == 0)
            {
                completeAction();
            }
            else
            {
                foreach (var p in packs)
                {
                    // Local copy so each closure captures its own pack.
                    var pack = p; 
                    
                    // Cache first for packs already downloaded or listed in packIdsNeedTryCache.
                    bool tryCacheFirst = DownloadedPacks.Contains(pack.id) ||
                                         packIdsNeedTryCache != null && packIdsNeedTryCache.Contains(pack.id);
                    Action onSuccess = null;
                    Action<Zenmetor.AssetBundles.IndexInfo.Error> onFail = null;
                    // Retry budget per pack. With the default of 2, DiskOutOfFreeSpace failures
                    // allow three download attempts: after the first failure the budget drops from
                    // 2 to 1, after the second from 1 to 0, and the third failure is final.
                    int attemptsCountDiskOutOfFreeSpace = Env.play.reference.GetIntOrDefault(DOWNLOADING_TRIES_COUNT_PARAM, 2);
                    
                    Env.crittercism.LeaveBreadcrumb($"dlc_load:{pack.id}");
                                                    
                    // onSuccess and onFail are declared before being assigned, so each can
                    // unsubscribe both handlers by reference.
                    onSuccess = delegate
                    {
                        // A cache hit that reports Outdated is thrown away: the pack is unloaded
                        // and downloaded again, and success counts only after that second load.
                        if (tryCacheFirst && pack.status == AssetBundlePack.Status.Outdated)
                        {
                            pack.Unload();
                            tryCacheFirst = false;
                            
                            pack.Load();
                        }
                        else
                        {
                            Env.crittercism.LeaveBreadcrumb($"dlc_loaded:{pack.id}");
                            
                            // Records the id once and rewrites the whole stored list.
                            if (_downloaded != null && _downloaded.Contains(pack.id) == false)
                            {
                                _downloaded.Add(pack.id);
                                SaveAlreadyDownloadedPack();
                            }
                            
                            // Exactly one outcome: unload at once, keep as temporary, or add to
                            // the permanent list if it is not there yet.
                            if (unloadAfterLoad)
                            {
                                pack.Unload();
                            }
                            else if (temporarily)
                            {
                                _temporarilyLoadedPacks.Add(pack);
                            }
                            else if (!_loadedPacks.Contains(pack))
                            {
                                _loadedPacks.Add(pack);
                            }

                            pack.OnSuccess -= onSuccess;
                            pack.OnFail -= onFail;

                            // Shared countdown across all requested packs; failures do not count
                            // down and surface through OnError instead.
                            packsLeft--;
                            if (packsLeft == 0)
                            {
                                completeAction();
                            }
                        }
                    };
                
                    onFail = delegate(Zenmetor.AssetBundles.IndexInfo.Error e)
                    {
                        // A cache miss is not an error: the flag is cleared and the pack is
                        // downloaded.
                        if (tryCacheFirst)
                        {
                            Env.crittercism.LeaveBreadcrumb($"dlc_not_in_cache:{pack.id}");
                            tryCacheFirst = false;
                            pack.Load();
                        }
                        else if (e == Zenmetor.AssetBundles.IndexInfo.Error.DiskOutOfFreeSpace && 
                                attemptsCountDiskOutOfFreeSpace > 0)
                        {
                            // Disk-full failures retry until the budget read from
                            // DOWNLOADING_TRIES_COUNT_PARAM runs out.
                            Env.crittercism.LeaveBreadcrumb($"dlc_load_fail_disk_space:{pack.id}");
                            attemptsCountDiskOutOfFreeSpace--;
                            pack.Load();
                        }
                        else
                        {
                            Env.crittercism.LeaveBreadcrumb($"dlc_load_fail:{pack.id}");
                            // Final failure: both handlers are removed and the error goes to
                            // OnError.
                            pack.OnSuccess -= onSuccess;
                            pack.OnFail -= onFail;

                            OnBundlePackOperationFailed(e);
                        }
                    };

                    // Handlers are attached before the load starts, so no completion raised during
                    // the call is missed.
                    pack.OnSuccess += onSuccess;
                    pack.OnFail += onFail;
                    
                    // Cache loads pass the hash from the pack's superpack record.
                    if (tryCacheFirst)
                    {
                        //if we have pack in cache, we need to load only it 
                        pack.LoadFromCache(pack.data.superPackRecord.Hash);
                    }
                    else
                    {
                        pack.Load();
                    }
                }
            }
        }
        
        /// <summary>
        /// Unloads the pack and drops it from the permanent list; the temporary list is left alone.
        /// </summary>
        void Unload(IAssetBundlePack pack)
        {
            if(pack != null)
            {
                pack.Unload();
                _loadedPacks.Remove(pack);
            }
        }

        /// <summary>
        /// Mandatory packs are never unloaded here, and only packs in the permanent list are
        /// considered.
        /// </summary>
        public void TryUnloadPack(string packId)
        {
            var mandatoryPacks = Services.DLCFlow.GetMandatoryPacksToLoad();
            if (mandatoryPacks.Contains(packId))
            {
                return;
            }

            var pack = _loadedPacks.FirstOrDefault(p => p.id == packId);
            if (pack != null)
            {
                Unload(pack);
            }
        }

        /// <summary>
        /// Unloads the earliest-loaded auto-unloadable packs until the count is at most the
        /// maximum. It stops early when no loaded pack is a candidate. For example, with a maximum
        /// of 15 and 17 packs loaded, two are unloaded if enough candidates exist.
        /// </summary>
        public void TryUnloadPacks()
        {
            while (_loadedPacks.Count > _maxLoadedPacksCount)
            {
                var pack = _loadedPacks.FirstOrDefault(p => _autoUnloadablePacks.Contains(p.id));
                if (pack == null)
                {
                    break;
                }
                Unload(pack);
            }
        }

        public void TryUnloadUnusedPacks()
        {
            // Walks backwards because Unload removes entries from _loadedPacks.
            for (int i = _loadedPacks.Count - 1; i >= 0; --i)
            {
                var pack = _loadedPacks[i];
                if (_unloadableAfterLoadPacks.Contains(pack.id))
                {
                    Unload(pack);
                }
            }
        }
        
        /// <summary>
        /// Returns null for an unknown id; _packs must be set, so Init must have run.
        /// </summary>
        IAssetBundlePack GetPackById(string packId)
        {
            IAssetBundlePack result;
            if (_packs.TryGetValue(packId, out result))
            {
                return result;
            }

            return null;
        }

        IEnumerable<IAssetBundlePack> GetPacksByIds(IEnumerable<string> packIds)
        {
            var result = new List<IAssetBundlePack>();

            foreach (var id in packIds)
            {
                var pack = GetPackById(id);
                if (pack != null)
                {
                    result.Add(pack);
                }
            }

            return result;
        }

        /// <summary>
        /// The id must be known, since a null pack has no status; the same holds for the other
        /// getters that read GetPackById directly.
        /// </summary>
        public AssetBundlePack.Status GetPackStatus(string packId)
        {
            return GetPackById(packId).status;
        }
        
        public Zenmetor.AssetBundles.IndexInfo.Error GetPackErrorState(string packId)
        {
            return GetPackById(packId).error;
        }
        
        /// <summary>
        /// Unloads every temporary pack, then empties the list.
        /// </summary>
        public void UnloadTemporarilyLoadedPacks()
        {
            foreach (var bundle in _temporarilyLoadedPacks)
            {
                bundle.Unload();
            }
            _temporarilyLoadedPacks.Clear();
        }

        /// <summary>
        /// First pack in Loading status in dictionary order, or null.
        /// </summary>
        public string GetCurrentlyLoadingPack()
        {
            foreach (var p in _packs.Values)
            {
                if(p.status == AssetBundlePack.Status.Loading)
                {
                    return p.id;
                }
            }

            return null;
        }

        /// <summary>
        /// Average over the packs now loading: two packs at 0.2 and 0.6 give 0.4. With none loading
        /// the result is 0.
        /// </summary>
        public float GetLoadingProgress()
        {
            var progress = 0f;
            var loadingCount = 0;
            foreach (var p in _packs.Values)
            {
                if (p.status == AssetBundlePack.Status.Loading)
                {
                    progress += GetLoadingProgress(p.id);
                    loadingCount++;
                }
            }
            if (loadingCount != 0)
            {
                progress /= loadingCount;
            }

            return Mathf.Clamp(progress, 0f, 1f);
        }

        public float GetLoadingProgress(string packId)
        {
            var pack = GetPackById(packId);
            var progress = pack.loadingProgress;
            // NaN counts as 0, and other values are clamped to 0..1.
            if (float.IsNaN(progress))
            {
                progress = 0f;
            }
            return Mathf.Clamp(progress, 0f, 1f);
        }

        public bool IsLoadingFromCache(string packId)
        {
            return GetPackById(packId).isLoadingFromCache;
        }

        /// <summary>
        /// Looks the scene up in the current superpack rather than in _packs, so the id may name a
        /// pack absent from the catalogue.
        /// </summary>
        public string GetPackIdWithScene(string scene)
        {
            var pack_record = _superPack.GetPackRecordWithScene(scene);
            if (pack_record == null)
            {
                return null;
            }
            return pack_record.Id;
        }

        public List<string> GetScenesInPack(string packId)
        {
            var pack = GetPackById(packId);
            return pack.data.superPackRecord.Scenes;
        }

        public List<string> GetBasePacksForPack(string packId)
        {
            var pack = GetPackById(packId);
            return pack.data.superPackRecord.BasePacks;
        }

        public int GetPackSize(string packId)
        {
            var pack = GetPackById(packId);
            return pack.data.superPackRecord.Size;
        }
          
        
        void OnBundlePackOperationFailed( Zenmetor.AssetBundles.IndexInfo.Error error )
        {
             if (OnError != null)
             {
                OnError(error);
             }
        }

        /// <summary>
        /// Resets every pack and discards the catalogue; lookups need Init again afterwards.
        /// </summary>
        void Reset()
        {
            if (_packs != null)
            {
                foreach (var p in _packs.Values)
                {
                    p.Reset();
                }
                _packs.Clear();
                _packs = null;
            }
        }

        List<string> GetAlreadyDownloadedPacks()
        {
            var result = new List<string>();
            if (PlayerPrefs.HasKey(PACKS_KEY))
            {
                // Split keeps the empty entry after the trailing separator, so a stored 'a;b;'
                // yields a, b and an empty id.
                result = PlayerPrefs.GetString(PACKS_KEY, string.Empty).Split(PACKS_SEPARATOR).ToList();
            }
            return result;
        }

        /// <summary>
        /// Rewrites the whole stored list, skipping empty ids and ids absent from _packs, so ids
        /// missing from the current catalogue drop out on the next save.
        /// </summary>
        void SaveAlreadyDownloadedPack()
        {
            var pack_ids = string.Empty;
            foreach (var p in _downloaded)
            {
                if (!string.IsNullOrEmpty(p) && _packs.ContainsKey(p))
                {
                    pack_ids += p + PACKS_SEPARATOR;
                }
            }
            PlayerPrefs.SetString(PACKS_KEY, pack_ids);
        }

        void CollectAutoUnloadablePacks()
        {
            var mandatoryPacks = Services.DLCFlow.GetMandatoryPacksToLoad();
            var usedPacks = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.PlayerWeaponRef>()
                .Select(w => w.pack_id).Where(p => !String.IsNullOrEmpty(p));

            // Except also removes duplicate ids.
            var autoUnloadablePacks = usedPacks.Except(mandatoryPacks);
            _autoUnloadablePacks = new HashSet<string>(autoUnloadablePacks);
        }

        void CollectUnloadableAfterLoadPacks()
        {
            var mandatoryPacks = Services.DLCFlow.GetMandatoryPacksToLoad();
            // Same scheme as CollectAutoUnloadablePacks, but for packs flagged
            // can_be_unloaded_after_load.
            var usedPacks = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.PackRef>()
                .Where(p => p.can_be_unloaded_after_load).Select(p => p.id);

            var unloadableAfterLoadPacks = usedPacks.Except(mandatoryPacks);
            _unloadableAfterLoadPacks = new HashSet<string>(unloadableAfterLoadPacks);
        }
        #endregion
    }
}
