/*
 * Displays an item pack: its name, one plate per weapon and per countable item in two grids, and a
 * buy button. Init fills the plates, creates the button and sizes the grids to the given width. A
 * click goes through OnBuy to Env.play.TryToBuy, which receives Buy as its callback. Buy completes
 * the purchase, announces it, hides the button and plays the buy animation. When the longest part
 * of that animation ends, it shows a confirmation dialog and raises the owner's onBuy callback.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ItemPackContentPlate : BaseItemPlate
    {
        public LabelLocalization NameLabel;
        public GameObject NameGlow;
        public UIGrid WeaponsGrid;
        public UIGrid CountablesGrid;
        public Transform BuyButtonOffset;
        public UISprite Border;
        public Color BorderBlueColor;
        
        public UIAnimationAutoPlay BuyAnimation;

        public int WeaponPlatesMargin = 50;
        public int CountablesPlatesMargin = 50;
        public int SideMargin = 100;

        //--------------------------------------------------------------------------------------------------------------

        private ItemPackRef _itemPackRef;

        private readonly List<ItemPackContentWeaponPlate> _weaponPlates = new List<ItemPackContentWeaponPlate>();
        private readonly List<ItemPackContentCountablePlate> _countablesPlates = new List<ItemPackContentCountablePlate>();

        private UIWidget _widget;
        private Action _onBuy;
        private StoreBuyButton _buyButton;
        
        //--------------------------------------------------------------------------------------------------------------

        public static ItemPackContentPlate Create()
        {
            return Create<ItemPackContentPlate>("GUI/Menu/Prefabs/Store/ItemPackContentPlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public void Init(ItemPackRef itemPackRef, int width, Action onBuy)
        {
            base.Init(itemPackRef, -1);

            _itemPackRef = itemPackRef;
            // Set before any plates are added, because Resize divides this width among them.
            _widget.width = width;
            _onBuy = onBuy;
            NameLabel.nonLocalizedText = Strings.GetString(_itemPackRef.Get_lid());
            
            // Store items that are neither player weapons nor countables get no plate.
            foreach (StoreItemRef storeItem in _itemPackRef.storeItems)
            {
                EntityRef entity = storeItem.item;
                if (entity is PlayerWeaponRef)
                {
                    // Player weapons are checked first, so such an item never also lands in the
                    // countables grid.
                    AddWeaponPlate(storeItem, entity as WeaponRef);
                }
                else if (entity is ICountableRef)
                {
                    AddCountablePlate(storeItem, entity as ICountableRef);
                }
            }

            // The button reports the chosen currency and price back through OnBuy.
            _buyButton = StoreBuyButton.CreateButton(_itemPackRef, BuyButtonOffset, OnBuy);

            Resize();
        }

        public void TurnOffHighlight()
        {
            // Removes the name glow and gradient and swaps the border to BorderBlueColor, giving
            // the pack an unhighlighted look.
            NameGlow.gameObject.SetActive(false);
            NameLabel.gameObject.GetComponent<UILabel>().applyGradient = false;
            Border.color = BorderBlueColor;
        }

        private void AddWeaponPlate(StoreItemRef storeItem, WeaponRef weaponRef)
        {
            ItemPackContentWeaponPlate weaponPlate = ItemPackContentWeaponPlate.Create();
            weaponPlate.gameObject.PlaceUnder(WeaponsGrid.transform);
            weaponPlate.Init(storeItem);

            _weaponPlates.Add(weaponPlate);

            UIAnimationScaleAbsolute scaleY = weaponPlate.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            // The third argument grows by 0.1 per plate added, so weapon plates get 0.1, 0.2, 0.3
            // in order.
            scaleY.Setup(1, 0.001f, _weaponPlates.Count * 0.1f, 0.2f, Interpolators.EasingType.CircularOut);
        }

        private void AddCountablePlate(StoreItemRef storeItem, ICountableRef countableRef)
        {
            ItemPackContentCountablePlate countablePlate = ItemPackContentCountablePlate.Create();
            countablePlate.gameObject.PlaceUnder(CountablesGrid.transform);
            countablePlate.Init(storeItem);

            _countablesPlates.Add(countablePlate);

            UIAnimationScaleAbsolute scaleY = countablePlate.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            // Countables use the same step shifted by 0.3, so the first countable gets 0.4, after
            // the early weapon plates.
            scaleY.Setup(1, 0.001f, _countablesPlates.Count * 0.1f + 0.3f, 0.2f, Interpolators.EasingType.CircularOut);
        }

        private void Resize()
        {
            int weaponPlateCount = _weaponPlates.Count;
            // The width left after both side margins and one margin per plate is split evenly. For
            // example, width 900, SideMargin 100, 3 plates and margin 50 give (900 - 200 - 150) /
            // 3 = 183, which is then capped at 400.
            int weaponItemWidth = (int)((_widget.width - SideMargin * 2 - weaponPlateCount * WeaponPlatesMargin) / (float)weaponPlateCount);
            weaponItemWidth = Mathf.Min(weaponItemWidth, 400);
            _weaponPlates.ForEach(p => p.SetWidth(weaponItemWidth));
            
            // The cell width adds the margin back, so plates sit WeaponPlatesMargin apart once
            // Reposition lays them out.
            WeaponsGrid.cellWidth = weaponItemWidth + WeaponPlatesMargin;
            WeaponsGrid.Reposition();


            int countablesItemWidthCount = _countablesPlates.Count;
            // Same split for countables, using their own margin.
            int countablesItemWidth = (int)((_widget.width - SideMargin * 2 - countablesItemWidthCount * CountablesPlatesMargin) / (float)countablesItemWidthCount);
            countablesItemWidth = Mathf.Min(countablesItemWidth, 400);
            _countablesPlates.ForEach(p => p.SetWidth(countablesItemWidth));
            
            CountablesGrid.cellWidth = countablesItemWidth + CountablesPlatesMargin;
            CountablesGrid.Reposition();
        }
        
        private void OnBuy(CountableItemType currency, long price)
        {
            // Buy is passed as the callback that performs the actual purchase.
            Env.play.TryToBuy(_itemPackRef, currency, price, true, Buy);
        }

        /// <param name="withConversion">True if sc amount can be overlapped by hc</param>
        private void Buy(StoreItemRef itemPack, CountableItemType currency, long price, bool withConversion)
        {
            Env.play.BuyItemPack(_itemPackRef, currency, price, withConversion);
            GameMessenger.Get<MessageItemBought>().Send(_itemPackRef.id, CountableItem.id(currency));
            // Hiding the button removes the way to start another purchase while the animation
            // runs.
            _buyButton.gameObject.SetActive(false);

            // combining active callbacks and animation part
            BuyAnimation.Rescan();

            // Completion is tied to the longest collected animation, so the dialog and callback
            // wait for it to finish. With no animations, completion runs at once.
            Zenmetor.UIAnimation.UIAnimation longest = BuyAnimation.collectedAnimations.GetLongest();

            if (longest != null)
            {
                longest.onFinish = OnBuyComplete;
            }
            else
            {
                OnBuyComplete();
            }

            // starting animation period - its critical following line
            BuyAnimation.Play();
        }

        private void OnBuyComplete()
        {
            // The owner's callback runs after the dialog is created. The limited-time offer uses
            // it to close itself.
            StoryDialog.Create(Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TITLE"), Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TEXT"));
            
            LangUtils.InvokeEvent(_onBuy);
        }

        //--------------------------------------------------------------------------------------------------------------

        private void Awake()
        {
            // Cached here for Init and Resize, so Awake must have run before Init.
            _widget = GetComponent<UIWidget>();
        }
    }
}
