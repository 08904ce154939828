/*
 * Shows combined download progress for the packs that are not yet up to date. SetItem filters the
 * pack ids and records each pack's size; Update then weights each pack's loading progress by its
 * size every frame. When every pack is loading from cache, the label shows a percentage; otherwise
 * it shows megabytes loaded out of the total.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DLCDownloadProgressPlate : MonoBehaviour
    {
        public LabelLocalization Label;

        private string[] _packs;
        private float[] _packSizes;

        public void SetVisible(bool visible)
        {
            transform.gameObject.SetActive(visible);
        }

        public void SetItem(params string[] packs)
        {
            // Up-to-date packs are dropped here, so they add nothing to either the loaded or the
            // total size.
            _packs = packs.Where(p => Env.dlc.dlc.GetPackStatus(p) != DLC.AssetBundlePack.Status.UpToDate).ToArray();
            _packSizes = _packs.Length > 0 ? new float[_packs.Length] : null;

            for (var i = 0; i < _packs.Length; i++)
            {
                if (string.IsNullOrEmpty(_packs[i])) continue;
                var packRef = Env.play.reference.Get<PackRef>(_packs[i]);
                // Divides the pack size by 1,048,576, so a size of 5,242,880 gives 5.0, the unit
                // the label's MB text uses.
                _packSizes[i] = packRef.size / (1024f * 1024f);
            }
        }

        void Update()
        {
            var totalLoaded = 0f;
            var totalSize = 0f;
            for (var i = 0; i < _packs.Length; i++)
            {
                if (string.IsNullOrEmpty(_packs[i])) continue;
                var progress = Env.dlc.dlc.GetLoadingProgress(_packs[i]);
                // Weighted sum: a 10 MB pack at 0.5 and a 30 MB pack at 1.0 give 35 of 40, which
                // reads "35.00 / 40.00MB" or 88%.
                totalLoaded += progress * _packSizes[i];
                totalSize += _packSizes[i];
            }
            // An empty pack list counts as loading from cache, and the zero total then shows 0%.
            var isLoadingFromCache = _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));
            if (isLoadingFromCache)
            {
                var textureProgress = totalSize == 0 ? 0 : totalLoaded / totalSize;
                Label.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(textureProgress * 100));
            }
            else
            {
                Label.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}MB", totalLoaded, totalSize);
            }
        }
    }
}
