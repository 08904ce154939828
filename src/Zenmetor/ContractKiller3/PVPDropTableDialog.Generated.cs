/*
 * Shows a modal dialog that lists the base tiers from the equipped tier up to the maximum, for
 * tiers whose PVP drop group has any items, and fills a second grid with the selected tier's
 * drops. Create loads the prefab, then Init and InitDrops build both lists. The dialog subscribes
 * to base-upgrade messages in Awake and unsubscribes in DestroyContent. When the equipped tier
 * changes, the dialog is destroyed and a new one is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Diagnostics;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPDropTableDialog
        : ModalDialogContent, Message.ISubscriber, MessageBaseUpgraded.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPDropTableDialog";

        public UIGrid BaseGrid;

        public UIScrollView BaseScrollView;

        public UIScrollBar BaseScrollBar;

        public GameObject BaseLeftArrow;

        public GameObject BaseRightArrow;

        public UIGrid DropGrid;

        public UIScrollView DropScrollView;

        public UIScrollBar ScrollBar;

        public GameObject LeftArrow;

        public GameObject RightArrow;

        private float _currentTier;

        /// <summary>
        /// An index into _plates, not a tier number, because tiers without drops get no plate.
        /// </summary>
        private int _selectedPlate;

        /// <summary>
        /// True when more than three drops are listed. It switches the grid to left alignment and
        /// allows the arrows.
        /// </summary>
        private bool _scrolableDropList;

        private List<LootItemBaseTierPlate> _plates = new List<LootItemBaseTierPlate>();

        public static PVPDropTableDialog Create()
        {
            PVPDropTableDialog instance = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPDropTableDialog;
            instance.Init();
            instance.InitDrops();
            return instance;
        }

        public void OnBaseUpgraded()
        {
            BaseDescriptor equippedBaseDescriptor = Env.play.GetEquippedBaseDescriptor();
            if (_currentTier != equippedBaseDescriptor.Tier)
            {
                Destroy();
                Create();
            }
        }

        public void OnScrolled()
        {
            // An arrow shows only when the list scrolls and the bar is not at that end.
            LeftArrow.SetActive(_scrolableDropList && ScrollBar.value > 0f && !Equals(ScrollBar.value, 0f));
            RightArrow.SetActive(_scrolableDropList && ScrollBar.value < 1f && !Equals(ScrollBar.value, 1f));
        }

        public void OnTierScrolled()
        {
            UIUtil.SetEnableUIButtons(_selectedPlate > 0, BaseLeftArrow.gameObject);
            UIUtil.SetEnableUIButtons(_selectedPlate < _plates.Count - 1, BaseRightArrow.gameObject);
        }

        public void OnNextTier()
        {
            if (_selectedPlate < _plates.Count - 1)
            {
                _selectedPlate++;
                FillDropList();
            }
        }

        public void OnPrevTier()
        {
            if (_selectedPlate > 0)
            {
                _selectedPlate--;
                FillDropList();
            }
        }

        void Awake()
        {
            GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
        }

        public override void DestroyContent()
        {
            GameMessenger.Get<MessageBaseUpgraded>().Unsubscribe(this);
            base.DestroyContent();
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        private void InitDrops()
        {
            _plates = new List<LootItemBaseTierPlate>();

            BaseDescriptor descriptor = Env.play.GetEquippedBaseDescriptor();
            _currentTier = descriptor.Tier;
            // Both tier bounds are truncated to int, and the maximum tier is included.
            for (int tier = (int)_currentTier; tier <= (int)Env.play.GetMaxBaseTier(); tier++)
            {
                TryAddBaseTierItem(tier);
            }

            BaseScrollBar.numberOfSteps = _plates.Count;
            BaseGrid.Reposition();
            BaseScrollView.ResetPosition();
            OnTierScrolled();

            _selectedPlate = 0;
            
            if (_plates.Count > 0)
            {
                FillDropList();
            }
        }

        /// <summary>
        /// A tier whose drop group yields no items is skipped, so no plate is created for it.
        /// </summary>
        private void TryAddBaseTierItem(float tier)
        {
            var drop = Env.play.GetPossibleDrop(Env.play.rules.GetPVPDropGroup(tier));
            if (drop.Count() == 0)
            {
                return;
            }
            LootItemBaseTierPlate plate = LootItemBaseTierPlate.Create();
            Utils.PlaceUnderAndApplyLayer(plate.gameObject, BaseGrid.transform);
            plate.Init(tier);
            plate.GetComponent<UIDragScrollView>().scrollView = BaseScrollView;
            _plates.Add(plate);
        }

        private void FillDropList()
        {
            // The bar position follows the selected plate. For example, 4 plates with the third
            // selected gives 2/3 ≈ 0.667. With one plate or none the value stays 0, which avoids
            // dividing by zero.
            BaseScrollBar.value = _plates.Count <= 1 ? 0 : _selectedPlate / (float)(_plates.Count - 1);
            BaseScrollView.UpdatePosition();

            Fill(_plates[_selectedPlate].GetDrop(), false);
        }

        private void Fill(IEnumerable<StoreItemRef> dropItems, bool showCount)
        {
            // DestroyImmediate lowers childCount at once; a deferred Destroy would leave the count
            // unchanged and this loop would never end.
            while (DropGrid.transform.childCount > 0)
            {
                DestroyImmediate(DropGrid.transform.GetChild(0).gameObject);
            }

            _scrolableDropList = dropItems.Count() > 3;

            DropScrollView.contentPivot = _scrolableDropList ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
            DropGrid.pivot = _scrolableDropList ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;

            foreach (var storeItem in dropItems)
            {
                DropItemPlate plate = DropItemPlate.CreatePVP();
                Utils.PlaceUnderAndApplyLayer(plate.gameObject, DropGrid.transform);
                plate.Init(storeItem, showCount);
                plate.GetComponent<UIDragScrollView>().scrollView = DropScrollView;
            }

            ScrollBar.numberOfSteps = dropItems.Count();
            DropGrid.Reposition();
            DropScrollView.ResetPosition();
            OnScrolled();
        }

        /// <summary>
        /// Items with a related weapon get 10 added, and lower weights add more of the fractional
        /// part. For example, weight 3 gives 0.25, or 10.25 with a weapon.
        /// </summary>
        private static float GetItemPriority(DropRef item)
        {
            float priority = 0;
            if (Env.play.GetRelatedWeapon(item.storeItem) != null)
                priority += 1;
            float random_modifier = 1f / (item.Get_weight() + 1f);
            return priority * 10f + random_modifier;
        }
    }
}
