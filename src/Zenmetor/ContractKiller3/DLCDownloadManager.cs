/*
 * Reports and drives the download of asset bundle packs for a UI element. The static helpers merge
 * the statuses of several packs into the single worst one using a priority table; when asset
 * bundles are disabled, or the pack list is null, every query reports UpToDate. Init remembers the
 * packs and a callback, starts loads as needed and shows the progress or error plate. Update then
 * polls according to the resulting state and invokes the callback when loading finishes or the
 * player retries after an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DLCDownloadManager : MonoBehaviour
    {
        public DLCDownloadProgressPlate DownloadProgressPlate;
        public DLCDownloadErrorPlate DownloadErrorPlate;

        /// <summary>
        /// Listed from most to least urgent. The merged status of several packs is the earliest
        /// entry reached by any of them.
        /// </summary>
        private static readonly DLC.AssetBundlePack.Status[] STATUS_PRIORITIES =
        {
            DLC.AssetBundlePack.Status.NotPresent,
            DLC.AssetBundlePack.Status.Outdated,
            DLC.AssetBundlePack.Status.Loading,
            DLC.AssetBundlePack.Status.Unknown,
            DLC.AssetBundlePack.Status.Unloaded,
            DLC.AssetBundlePack.Status.UpToDate
        };

        public static DLC.AssetBundlePack.Status GetItemPackStatus(PlayerWeaponRef weapon)
        {
            return GetItemPackStatus((IPackRef)weapon);
        }

        public static DLC.AssetBundlePack.Status GetItemPackStatus(EntityRef entityRef)
        {
            // Entities that do not reference a pack count as UpToDate.
            return entityRef is IPackRef ? GetItemPackStatus(entityRef as IPackRef) : DLC.AssetBundlePack.Status.UpToDate;
        }

        public static DLC.AssetBundlePack.Status GetItemPackStatus(IPackRef packRef)
        {
            return GetPacksStatus(packRef.pack_id);
        }

        public static DLC.AssetBundlePack.Status GetPacksStatus(string packId)
        {
            return GetPacksStatus(new[] {packId});
        }

        public static DLC.AssetBundlePack.Status GetPacksStatus(IEnumerable<string> packIds)
        {
            // Starts from UpToDate, the lowest priority, and skips null or empty ids. For example,
            // packs that are Loading and Outdated merge to Outdated, because Outdated comes
            // earlier in the table.
            if (!Env.props.UseAssetBundles || packIds == null) return DLC.AssetBundlePack.Status.UpToDate;
            var overallStatus = DLC.AssetBundlePack.Status.UpToDate;
            foreach (var packId in packIds)
            {
                if (string.IsNullOrEmpty(packId)) continue;
                var packStatus = Env.dlc.dlc.GetPackStatus(packId);
                if (GetStatusPriority(packStatus) > GetStatusPriority(overallStatus))
                {
                    overallStatus = packStatus;
                }
            }
            return overallStatus;
        }

        private static int GetStatusPriority(DLC.AssetBundlePack.Status status)
        {
            // The negated table index makes earlier entries larger: NotPresent gives 0 and
            // UpToDate gives -5. A status missing from the table gives 1, which outranks every
            // listed status.
            return -Array.FindIndex(STATUS_PRIORITIES, s => s == status);
        }

        public static List<IndexInfo.Error> GetPacksErrorState(IEnumerable<string> packIds)
        {
            var errors = new List<IndexInfo.Error>();
            if (!Env.props.UseAssetBundles || packIds == null) return errors;
            foreach (var packId in packIds)
            {
                if (string.IsNullOrEmpty(packId)) continue;
                var error = Env.dlc.dlc.GetPackErrorState(packId);
                // Each distinct error value is kept once, in the order the packs report it.
                if (!errors.Contains(error)) errors.Add(error);
            }
            return errors;
        }

        public void Init(System.Action onStateChanged, params string[] packs)
        {
            Init(onStateChanged, false, packs);
        }

        /// <summary>
        /// needUnloadAfterLoad treats Unloaded packs as done and asks loads to unload afterwards
        /// where the pack allows it. Both plates are hidden first, so only the branch taken below
        /// decides what is visible.
        /// </summary>
        public void Init(System.Action onStateChanged, bool needUnloadAfterLoad, params string[] packs)
        {
            _packs = packs;
            _needUnloadAfterLoad = needUnloadAfterLoad;
            _state = State.Normal;
            _onStateChanged = onStateChanged;

            DownloadProgressPlate.SetVisible(false);
            DownloadErrorPlate.SetVisible(false);

            var status = GetStatus();
            switch (status)
            {
                case DLC.AssetBundlePack.Status.UpToDate:
                    break;

                // With unload-after-load requested, an Unloaded merged status needs no work, and
                // the manager stays in the Normal state.
                case DLC.AssetBundlePack.Status.Unloaded:
                    if (!_needUnloadAfterLoad)
                    {
                        DownloadItem();
                        ShowDownloadableItem();
                    }
                    break;

                case DLC.AssetBundlePack.Status.NotPresent:
                case DLC.AssetBundlePack.Status.Outdated:
                    DownloadItem();
                    ShowDownloadableItem();
                    break;

                // A load is already in progress, so only the progress plate is shown and no new
                // load is started.
                case DLC.AssetBundlePack.Status.Loading:
                    ShowDownloadableItem();
                    break;

                case DLC.AssetBundlePack.Status.Unknown:
                    ShowBrokenItem();
                    break;
            }
        }

        enum State
        {
            Normal,
            Downloading,
            Error,
        }

        private State _state;
        private System.Action _onStateChanged;
        private bool _needUnloadAfterLoad = false;
        private string[] _packs;

        public DLC.AssetBundlePack.Status GetStatus()
        {
            return GetPacksStatus(_packs);
        }

        public List<IndexInfo.Error> GetErrors()
        {
            return GetPacksErrorState(_packs);
        }

        private void ShowDownloadableItem()
        {
            _state = State.Downloading;

            DownloadProgressPlate.SetVisible(true);
            DownloadProgressPlate.SetItem(_packs);
        }

        private void ShowBrokenItem()
        {
            _state = State.Error;

            DownloadErrorPlate.SetVisible(true);

            DownloadErrorPlate.SetErrorLabel(GetErrors().Contains(IndexInfo.Error.DiskOutOfFreeSpace) ? "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN." : "LID_CHECK_YOUR_CONNECTION");

            DownloadErrorPlate.Init();
        }

        void Update()
        {
            switch (_state)
            {
                case State.Normal:
                    break;

                case State.Downloading:
                    UpdateDownloadableItem();
                    break;

                case State.Error:
                    UpdateBrokenItem();
                    break;
            }
        }

        private void UpdateDownloadableItem()
        {
            if (GetStatus() != DLC.AssetBundlePack.Status.Loading)
            {
                // _state is not changed here, so while the status is not Loading the callback is
                // invoked on every frame until Init resets the state.
                _onStateChanged.InvokeEvent();
            }
        }

        private void UpdateBrokenItem()
        {
            if (DownloadErrorPlate.RetryPressed)
            {
                // Moves straight to Downloading and notifies the owner. The retry flag is not
                // cleared, but UpdateBrokenItem no longer runs in this state.
                _state = State.Downloading;
                DownloadItem();
                _onStateChanged.InvokeEvent();
            }
        }

        /// <summary>
        /// Starts loads only for packs that still need one: empty ids, UpToDate packs, packs
        /// already Loading and, with unload-after-load requested, Unloaded packs are skipped.
        /// </summary>
        private void DownloadItem()
        {
            foreach (var packId in _packs)
            {
                if (string.IsNullOrEmpty(packId)) continue;
                var packStatus = Env.dlc.dlc.GetPackStatus(packId);
                if (packStatus == DLC.AssetBundlePack.Status.UpToDate) continue;
                if (_needUnloadAfterLoad && packStatus == DLC.AssetBundlePack.Status.Unloaded) continue;
                if (packStatus != DLC.AssetBundlePack.Status.Loading)
                {
                    var packRef = Env.play.reference.Get<PackRef>(packId);
					// Unloading after load is requested only when both the manager and the pack's
					// reference allow it.
					Env.dlc.dlc.Load(packId, null, _needUnloadAfterLoad && packRef.can_be_unloaded_after_load);
                }
            }
        }
    }
}
