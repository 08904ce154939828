/*
 * RankLayers swaps a rank-specific layer under a parent transform. Show builds the layer from the
 * prefab named for the rank and replaces any previous layer, while Hide removes it. RankLayerView
 * remembers the total depth shift applied to it, so ResetDepth can undo it in one step.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class RankLayerView : UIElement
    {
        public LabelLocalization cellName;
        private int _depthAdjustment;


        public void ResetDepth()
        {
            // E.g. after RegisterAdjustedDepth(5) and RegisterAdjustedDepth(3), this shifts the
            // hierarchy by -8 and the total returns to 0.
            NGUITools.AdjustDepth(gameObject, -_depthAdjustment);
            _depthAdjustment = 0;
        }

        public void RegisterAdjustedDepth(int value)
        {
            _depthAdjustment += value;
        }

        public override void Remove()
        {
            base.Remove();
        }
    }

    [Serializable]
    public class RankLayers
    {
        public string memberPrefab;
        public string officerPrefab;
        public string leaderPrefab;

        /// <summary>
        /// Runtime state only; Unity does not serialize it along with the prefab names.
        /// </summary>
        [NonSerialized]
        public ClanMemberState.Rank currentRank;

        public RankLayerView currentLayer { get; private set; }

        public void Show(ClanMemberState.Rank rank, Transform parent)
        {
            // Showing the rank that is already on screen does nothing. A rank whose prefab name is
            // empty is handled again on every call, because no layer exists for it.
            if (currentLayer != null && rank == currentRank)
            {
                return;
            }
            currentRank = rank;

            string layerPrefabName;

            switch (rank)
            {
                case ClanMemberState.Rank.ClanLeader:
                    layerPrefabName = leaderPrefab;
                    break;
                case ClanMemberState.Rank.Officer:
                    layerPrefabName = officerPrefab;
                    break;
                // Member and any other rank use the member prefab.
                default:
                    layerPrefabName = memberPrefab;
                    break;
            }

            if (currentLayer != null)
            {
                currentLayer.Remove();
                currentLayer = null;
            }

            if (string.IsNullOrEmpty(layerPrefabName))
            {
                return;
            }

            currentLayer = UIElement.CreateNGUI<RankLayerView>(layerPrefabName, parent);

            // ParentHasChanged is run on the UIRect components of the new layer once it sits under
            // parent.
            UIUtil.ExecuteAll<UIRect>(currentLayer.gameObject, "ParentHasChanged", null);
        }

        public void Hide()
        {
            if (currentLayer == null)
            {
                return;
            }

            currentLayer.Remove();
            currentLayer = null;
        }
    }
}
