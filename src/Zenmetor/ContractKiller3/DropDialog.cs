/*
 * Shows a modal list of dropped items in a horizontally scrolling grid. The DropRef overload sorts
 * and de-duplicates the drops, then hands them to the StoreItemRef overload. That overload loads
 * the prefab, fills the grid with one DropItemPlate per item, and sets the title, callback and
 * button text. Page dots follow the scroll bar through OnScrollValueChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DropDialog: ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/DropDialog";
        public LabelLocalization Title;
        public LabelLocalization ButtonLabel;
        public UIGrid Grid;
        public UIScrollView ScrollView;
        public ProgressDotsControl DotsControl;
        public int DotsAmount;

        private Action _onClose;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }
        
        public static DropDialog Create(IEnumerable<DropRef> dropItems, string title, Action onClose)
        {
            // Sorting by descending priority comes first, so GroupBy, which keeps first-seen
            // order, retains the highest-priority drop of each distinct item.
            var items = dropItems
                .OrderByDescending(i => GetItemPriority(i))
                .Select(i => i.storeItem)
                .GroupBy(i => i.item)
                .Select(g => g.First());

            return Create(items, false, title, onClose);
        }

        public static DropDialog Create(IEnumerable<StoreItemRef> dropItems, bool showCount, string title, Action onClose)
        {
            var dropDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as DropDialog;
            dropDialog.Title.nonLocalizedText = title;
            dropDialog.Fill(dropItems, showCount);
            dropDialog._onClose = onClose;
            dropDialog.Init();
            
            // The button reads Claim when counts are shown and OK otherwise.
            dropDialog.ButtonLabel.nonLocalizedText = !showCount ? Strings.GetString("LID_OK") : Strings.GetString("LID_CLAIM");

            return dropDialog;
        }
        
        private void Fill(IEnumerable<StoreItemRef> dropItems, bool showCount)
        {
            // The dot count is items/3 + 2 in integer division, so 7 items give 4 dots. Dots and
            // left-aligned scrolling only appear with more than three items; three or fewer stay
            // centred.
            DotsControl.Create(dropItems.Count() / 3 + 2);
            DotsControl.gameObject.SetActive(dropItems.Count() > 3);

            bool needsScroll = dropItems.Count() > 3;
            ScrollView.contentPivot = needsScroll ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
            Grid.pivot = needsScroll ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;

            foreach (var item in dropItems)
            {
                var dropItemPlate = DropItemPlate.Create();
                dropItemPlate.gameObject.PlaceUnderAndApplyLayer(Grid.transform);
                dropItemPlate.Init(item, showCount);
                // Each plate forwards drags to the shared scroll view, so the grid scrolls from
                // any plate.
                dropItemPlate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
            }
            // The grid is repositioned after all plates are added, then the scroll is reset so it
            // starts at the first item.
            Grid.Reposition();
            ScrollView.ResetPosition();
        }

        private static float GetItemPriority(DropRef item)
        {
            float primaryWeight = 0f;
            
            if (Env.play.GetRelatedWeapon(item.storeItem) != null)
                primaryWeight += 1;

            // Lower drop weight ranks higher: weight 0 gives 1 and weight 3 gives 0.25. For
            // non-negative weights this value stays within (0, 1], so the 10-point related-weapon
            // bonus always outranks it.
            float amountWeight = 1f / (item.Get_weight() + 1f);

            return primaryWeight * 10 + amountWeight;
        }

        public void OnScrollValueChange()
        {
            DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
        }
        
        public void OnCloseTapped()
        {
            _onClose.InvokeEvent();
            Destroy();
        }
        private void Update()
        {
            // When Env.isDD is set, the dialog closes as if its button were tapped, and the flag
            // is then cleared.
            if (Env.isDD)
            {
                OnCloseTapped();
                Env.isDD = false;
            }
        }
    }
}
