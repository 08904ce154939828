/*
 * Shows the download, lock and promo state of one chapter and lets the player start its asset-pack
 * downloads or open the early-unlock offer. Init decides whether the plate is visible at all and
 * collects the chapter's packs that are not yet current, with their sizes in megabytes. Update
 * then polls the chapter status every frame and redraws the loading label from the summed pack
 * progress. UpdateStatus maps each status to the button, loading bar, status label and warning
 * sign, and fires the download callback when the chapter becomes ready. The early-unlock timer in
 * Update re-runs Init once the unlock time passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChapterInfoOverlayPlate : MonoBehaviour
    {
        public LabelLocalization Title;
        public LabelLocalization MainText;
        public LabelLocalization StatusLabel;
        public Transform ImageOffset;
        public GameObject LoadingBarPlate;
        public LabelLocalization LocadingLabel;
        public GameObject WarningSign;
        public GameObject Button;
        public LabelLocalization ButtonLabel;
        public GameObject EarlyUnlock;
        public GameObject EarlyUnlockButton;
        public UITimer EarlyUnlockTimer;

        private ChapterRef _chapter;
        private List<string> _packs;
        private List<float> _packsSizes;
        /// <summary>
        /// Last chapter status drawn by UpdateStatus; Init resets it to Unknown.
        /// </summary>
        private DLC.AssetBundlePack.Status _status;
        /// <summary>
        /// Last loaded size written to the loading label, in MB. Init sets it to -1 so the first
        /// real value (never below 0 after clamping) always differs and is drawn.
        /// </summary>
        private float _cachedProgress;
        private bool _locked;
        private bool _promo;
        private bool _promoEarlyUnlocked;
        private DateTime _timeForUnlock;
        /// <summary>
        /// Total size of the packs still to load. It is summed in bytes and converted to MB before
        /// Init returns.
        /// </summary>
        private float _loadingSize;
        /// <summary>
        /// Callback given to Init, kept only when the chapter needs a download. UpdateStatus calls
        /// it once and then clears it.
        /// </summary>
        private Action _onDownloaded;

        private DoRarely _timerDoRarely = new DoRarely();

        private void Update()
        {
            // The early-unlock countdown is refreshed only while that promo is active, and at most
            // once per second as gated by _timerDoRarely.
            if (_promoEarlyUnlocked && _timerDoRarely.DoEvery(1.0f))
            {
                DateTime currentTime = Env.serverTime.UtcNow;
                if (currentTime <= _timeForUnlock)
                {
                    TimeSpan timeUntillUnlock = _timeForUnlock - currentTime;
                    EarlyUnlockTimer.UpdateTimer((int)timeUntillUnlock.TotalSeconds);
                }
                else
                {
                    // Unlocked now
                    Init(_chapter, null);
                }
            }

            // _packs is only filled when Init shows the plate, so a hidden or never-initialised
            // plate does no polling.
            if (_chapter == null || _packs == null || _packs.Count == 0)
            {
                return;
            }
            
            UpdateStatus(true);

            if (_status == DLC.AssetBundlePack.Status.Loading)
            {
                // The label shows a percentage only when every pack is loading from cache.
                // Otherwise it shows megabytes, so a single network pack switches the whole label
                // to MB.
                bool loadingFromCache = _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));
                float loadedSize = GetLoadedPathSize(loadingFromCache);
                
                // Labels are rewritten only when the loaded amount changes, not on every frame.
                if (_cachedProgress != loadedSize)
                {
                    _cachedProgress = loadedSize;
                    if (loadingFromCache)
                    {
                        // Example: 35 MB loaded of 40 MB gives 0.875, drawn as 88%. A total of
                        // zero shows 0% rather than dividing by zero.
                        float progress = _loadingSize == 0.0f ? 0.0f : loadedSize / _loadingSize;
                        LocadingLabel.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(progress * 100.0f));
                    }
                    else
                    {
                        LocadingLabel.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}MB", loadedSize, _loadingSize);
                    }
                }
            }
        }

        /// <summary>
        /// Sums each pack's share of its size in MB, weighting it by the progress DLC reports for
        /// that pack. The result is clamped to the range 0 to _loadingSize.
        /// </summary>
        float GetLoadedPathSize(bool isLoadingFromCache)
        {
            float loadedSize = 0.0f;
            
            for (int i = 0; i < _packs.Count; i++)
            {
                // Outside a cache load, a pack whose status has become Unloaded counts as fully
                // loaded (1.0) instead of asking DLC for its progress. Example: packs of 10 MB and
                // 30 MB at 0.5 and Unloaded give 5 + 30 = 35 MB.
                float progress = (isLoadingFromCache || Env.dlc.dlc.GetPackStatus(_packs[i]) != DLC.AssetBundlePack.Status.Unloaded) ? Env.dlc.dlc.GetLoadingProgress(_packs[i]) : 1.0f;
                loadedSize += (progress) * _packsSizes[i];
            }
            
            return Mathf.Clamp(loadedSize, 0.0f, _loadingSize);
        }

        public void Init(ChapterRef chapter, Action onDownloaded)
        {
            // The plate starts hidden and is shown again only if one of the four conditions below
            // holds.
            gameObject.SetActive(false);

            _chapter = chapter;
            _status = DLC.AssetBundlePack.Status.Unknown;
            _cachedProgress = -1.0f;

            DLC.AssetBundlePack.Status status = chapter.GetStatus();
            // A download is needed only when asset bundles are in use and the chapter is neither
            // UpToDate nor Unloaded.
            bool needsDownload = Env.props.UseAssetBundles && status != DLC.AssetBundlePack.Status.UpToDate && status != DLC.AssetBundlePack.Status.Unloaded;
            // A chapter with no unlock mission is never locked.
            _locked = !string.IsNullOrEmpty(chapter.unlock_after_mission) && !Env.play.rules.IsMissionCompleted(chapter.unlock_after_mission);
            _timeForUnlock = chapter.Get_unlock_date_utc();
            _promo = chapter.Get_promo();

            _promoEarlyUnlocked = Env.play.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, chapter);
            bool isEarlyUnlockButtonHidden = Env.play.IsChapterEarlyUnlockHidden(chapter);
            EarlyUnlock.SetActive(_promoEarlyUnlocked);
            // The early-unlock block follows the promo state, but its button is hidden separately
            // when Env.play reports it hidden.
            EarlyUnlockButton.SetActive(!isEarlyUnlockButtonHidden);

            _onDownloaded = needsDownload ? onDownloaded : null;

            // Clears any chapter image left from an earlier Init before another may be added.
            ImageOffset.DestroyChildren();

            if (needsDownload || _locked || _promo || _promoEarlyUnlocked)
            {
                gameObject.SetActive(true);

                // Picks the chapter with the highest order below this one, or null for the first
                // chapter. Its name fills the locked message.
                ChapterRef prevChapter = Env.play.reference.GetAll<ChapterRef>().Where(c => c.order < chapter.order).OrderBy(c => c.order).LastOrDefault();

                Title.nonLocalizedText = Strings.GetString(chapter.lid_episode);
                // The message priority is: early unlock, then promo, then locked, then download.
                if (_promoEarlyUnlocked)
                {
                    MainText.nonLocalizedText = Strings.GetString(!isEarlyUnlockButtonHidden ? "LID_REGION_EARLY_UNLOCK" : "LID_REGION_EARLY_UNLOCK_COMING_SOON");
                }
                else if (_promo)
                {
                    MainText.nonLocalizedText = Strings.GetString("LID_REGION_COMING_SOON");
                }
                else if (_locked)
                {
                    MainText.nonLocalizedText = Strings.GetStringFormat("LID_KILL_TARGET_IN_REGION_TO_PLAY", prevChapter == null ? string.Empty : Strings.GetString(prevChapter.lid_episode));
                }
                else if (needsDownload)
                {
                    MainText.nonLocalizedText = Strings.GetString("LID_DOWNLOAD_REGION_TO_PLAY");
                }

                _packs = new List<string>();
                _packsSizes = new List<float>();
                _loadingSize = 0.0f;

                foreach (string pack in chapter.packs)
                {
                    DLC.AssetBundlePack.Status packStatus = Env.dlc.dlc.GetPackStatus(pack);
                    
                    // Only packs not yet current or unloaded are tracked. Each one's size is
                    // stored in MB, while the running total stays in bytes until the division
                    // below.
                    if (packStatus != DLC.AssetBundlePack.Status.UpToDate && packStatus != DLC.AssetBundlePack.Status.Unloaded)
                    {
                        PackRef packInfo = Env.play.reference.Get<PackRef>(pack);
                        _packs.Add(pack);
                        _packsSizes.Add(packInfo.size / (1024.0f * 1024.0f));
                        _loadingSize += packInfo.size; 
                    }
                }

                _loadingSize /= (1024.0f * 1024.0f);
                
                if (!string.IsNullOrEmpty(chapter.chapter_image_path))
                {
                    GameObject go = Utils.LoadAndInstantiate(chapter.chapter_image_path);
                    Utils.PlaceUnder(go, ImageOffset);
                }

                // Passing false forces a redraw. _status was just reset to Unknown, so a chapter
                // whose status is also Unknown would otherwise be skipped.
                UpdateStatus(false);

                if (needsDownload)
                {
                    // If every pending pack is already in DLC's downloaded list, loading starts
                    // without waiting for the player to press the button.
                    bool allPacksDownloaded = _packs.All(p => Env.dlc.dlc.DownloadedPacks.Contains(p));

                    if (allPacksDownloaded)
                    {
                        OnButtonPressed();
                    }
                }

                Debug.Log(string.Join(",", _packs.ToArray()));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Does nothing while the chapter is already loading. Otherwise it asks DLC to load each
        /// tracked pack that is not current, unloaded or already loading, then redraws for the new
        /// status.
        /// </summary>
        public void OnButtonPressed()
        {
            List<string> nvMeshes = Env.play.reference.GetAll<RoomRef>().Select(r => r.nav_mesh).Distinct().ToList();
            
            if (_status != DLC.AssetBundlePack.Status.Loading)
            {
                for (int i = 0; i < _packs.Count; i++)
                {
                    DLC.AssetBundlePack.Status packStatus = Env.dlc.dlc.GetPackStatus(_packs[i]);
                
                    if (packStatus != DLC.AssetBundlePack.Status.UpToDate && packStatus != DLC.AssetBundlePack.Status.Unloaded && packStatus != DLC.AssetBundlePack.Status.Loading)
                    {
                        PackRef packInfo = Env.play.reference.Get<PackRef>(_packs[i]);
                        Env.dlc.dlc.Load(_packs[i], null, packInfo.can_be_unloaded_after_load, false, false);
                    }
                }
                UpdateStatus(true);
            }
        }

        /// <summary>
        /// Opens the early-unlock dialog only when the chapter has a store item id. The dialog's
        /// callback re-runs Init if the promo is no longer active.
        /// </summary>
        public void OnEarlyUnlockButtonPressed()
        {
            if (_chapter != null)
            {
                string storeItemId = _chapter.Get_unlock_store_item_id();
                if (!string.IsNullOrEmpty(storeItemId))
                {
                    EarlyUnlockDialog.Create(_chapter, () => {
                        if (!Env.play.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, _chapter))
                        {
                            // Not to be stuck on early unlock buttons if early unlock became unavailable.
                            // IsPromoEarlyUnlockActive can change to false after:
                            // - User decides not to buy early unlock chapter (presses Not Now button and stops timer)
                            // - Timer naturaly stops because promo expired or chapter unlocked.
                            Init(_chapter, null);
                        }
                    }, false);
                }
            }
        }

        /// <summary>
        /// Reads the chapter status and updates the controls. With withCheckLastStatus true it
        /// skips the work when the status equals the last one drawn.
        /// </summary>
        private void UpdateStatus(bool withCheckLastStatus)
        {
            DLC.AssetBundlePack.Status status = _chapter.GetStatus();

            if (status == _status && withCheckLastStatus)
            {
                return;
            }
            
            _status = status;
            
            switch (_status)
            {
                // During an active early-unlock promo, this case and the ones below hide the
                // button, bar, status label and warning, leaving the early-unlock block in view.
                case DLC.AssetBundlePack.Status.Loading:
                    Button.SetActive(false);
                    LoadingBarPlate.SetActive(!_promoEarlyUnlocked);
                    StatusLabel.gameObject.SetActive(false);
                    WarningSign.SetActive(false);
                    break;
                case DLC.AssetBundlePack.Status.NotPresent:
                case DLC.AssetBundlePack.Status.Outdated:
                    Button.SetActive(!_promoEarlyUnlocked);
                    // Locked or promo chapters offer a preload instead of a plain download.
                    ButtonLabel.nonLocalizedText = (_locked || _promo) ? Strings.GetString("LID_PRELOAD") : Strings.GetString("LID_DOWNLOAD");
                    LoadingBarPlate.SetActive(false);
                    StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                    StatusLabel.nonLocalizedText = _promo ? Strings.GetString("LID_MAP_IS_COMING_SOON_PRELOAD_NOW") : (_locked ? Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET") : Strings.GetString("LID_MAP_IS_NOT_LOADED_YET"));
                    WarningSign.SetActive(false);
                    break;
                case DLC.AssetBundlePack.Status.Unknown:
                    Button.SetActive(!_promoEarlyUnlocked);
                    ButtonLabel.nonLocalizedText = Strings.GetString("LID_RETRY");
                    LoadingBarPlate.SetActive(false);
                    List<IndexInfo.Error> errors = _chapter.GetErrors();
                    // The message depends on the chapter's reported errors: lack of disk space
                    // gets its own text, and any other failure gets the connection hint.
                    StatusLabel.nonLocalizedText = errors.Contains(IndexInfo.Error.DiskOutOfFreeSpace) ? Strings.GetString("YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.") : Strings.GetString("LID_CHECK_YOUR_CONNECTION");
                    StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                    WarningSign.SetActive(!_promoEarlyUnlocked);
                    break;
                case DLC.AssetBundlePack.Status.Unloaded:
                case DLC.AssetBundlePack.Status.UpToDate:
                    Button.SetActive(false);
                    LoadingBarPlate.SetActive(false);
                    StatusLabel.nonLocalizedText = _promo ? Strings.GetString("LID_MAP_IS_COMING_SOON") : Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET");
                    StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
                    WarningSign.SetActive(false);

                    // The download callback fires once per Init, because it is cleared right after
                    // the call. Packs are then offered for unloading.
                    if (_onDownloaded != null)
                    {
                        _onDownloaded();
                        _onDownloaded = null;
                    }
                    
                    Env.dlc.dlc.TryUnloadPacks();
                    break;
            }
        }
    }
}
