/*
 * Shows a modal offer to unlock a chapter early by buying its unlock store item, with a countdown
 * to the chapter's own unlock date. Create stores the recommended flag, calls Init, then looks up
 * the chapter's unlock item and builds the buy button and item plates. Update refreshes the
 * countdown and destroys the dialog once the date passes. A purchase goes through
 * Env.play.TryToBuy, whose callback Buy dispatches by item type and then destroys the dialog. The
 * destroy callback runs from DestroyContent.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EarlyUnlockDialog: ModalDialogContent
    {
        public Transform buyButtonPlace;
        public UITimer timer;
        public EventRewards itemsPlates;

        private const string RESOURCE_PATH = "GUI/Common/Prefabs/EarlyUnlockDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

        private ChapterRef _chapter;
        private StoreItemRef _earlyUnlockItem;
        private bool _isRecommendedDialog;
        private Action _onDestroyAction;
        /// <summary>
        /// Throttles the countdown refresh in Update through the 1-second interval passed to
        /// DoEvery.
        /// </summary>
        private DoRarely _timerDoRarely = new DoRarely();

        private void InitPlate(StoreItemRef item)
        {
            _earlyUnlockItem = item;
            
            // If the item is null (the id was not found), the dialog gets no buy button or plates.
            if (_earlyUnlockItem != null)
            {
                StoreBuyButton.CreateButton(_earlyUnlockItem, buyButtonPlace, OnBuyTapped);
                
                var itemsStrings = new List<string>();
                
                // A pack shows at most its first three items; any other item shows just itself.
                if (_earlyUnlockItem as ItemPackRef != null)
                {
                    foreach (var storeItemRef in (_earlyUnlockItem as ItemPackRef).storeItems)
                    {
                        if (itemsStrings.Count >= 3)
                            break;
                        itemsStrings.Add(storeItemRef.id);
                    }
                }
                else
                {
                    itemsStrings.Add(_earlyUnlockItem.id);
                }

                itemsPlates.Init(itemsStrings, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            }
        }

        private void InitChapterState(ChapterRef chapter)
        {
            _chapter = chapter;

            // A chapter with no unlock item id gets no buy button or plates, only the timer.
            if (!string.IsNullOrEmpty(chapter.Get_unlock_store_item_id()))
            {
                InitPlate(Env.play.reference.Find<StoreItemRef>(chapter.Get_unlock_store_item_id()));
            }
        }

        public static EarlyUnlockDialog Create(ChapterRef chapter, Action onDestroyAction = null, bool isRecommendedDialog = true)
        {
            var earlyUnlockDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EarlyUnlockDialog;
            earlyUnlockDialog._isRecommendedDialog = isRecommendedDialog;
            earlyUnlockDialog.Init();
            earlyUnlockDialog.InitChapterState(chapter);
            // This is assigned after Init and InitChapterState, so it is not yet set while they
            // run.
            earlyUnlockDialog._onDestroyAction = onDestroyAction;
            
            return earlyUnlockDialog;
        }

        public override void DestroyContent()
        {
            base.DestroyContent();
            _onDestroyAction.InvokeEvent();
        }

        void Update()
        {
            // Nothing runs until a chapter is set. After that the timer shows whole seconds left,
            // truncated, so 90.7 s displays as 90.
            if (_chapter != null && _timerDoRarely.DoEvery(1f))
            {
                var now = Env.serverTime.UtcNow;
                if (now <= _chapter.Get_unlock_date_utc())
                {
                    var span = _chapter.Get_unlock_date_utc() - now;
                    timer.UpdateTimer((int) span.TotalSeconds);
                }
                else
                {
                    // Once the unlock date has passed, the dialog closes itself.
                    Destroy();
                }
            }
        }

        private void OnBuyTapped(CountableItemType currency, long price)
        {
            Env.play.TryToBuy(_earlyUnlockItem, currency, price, true, Buy);
        }

        private void Buy(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
        {
            if (_isRecommendedDialog)
            {
                // Analytics are sent only for dialogs opened as a recommendation, which is the
                // default.
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_chapter.id, _earlyUnlockItem);
            }
            
            // Packs are checked on the store item itself first. The other cases dispatch on the
            // wrapped item's type in this order. An item matching none of them goes straight to
            // the message and the destroy.
            if (item as ItemPackRef != null)
            {
                Env.play.BuyItemPack(item as ItemPackRef, currency, price, withConversion);
            }
            else if (item.item as EarlyUnlockItemRef != null)
            {
                Env.play.BuyRegionUnlock(item, currency, price, withConversion);
            }
            else if (item.item as ArmorRef != null)
            {
                Env.play.BuyArmor(item, currency, price, withConversion);
            }
            else if (item.item as PlayerWeaponRef != null)
            {
                Env.play.BuyWeapon(item, currency, price, withConversion);
            }
            else if (item.item as ICountableRef != null)
            {
                Env.play.BuyCountable(item, currency, price, withConversion);
            }
            
            // Broadcast after the purchase call, with the item id and the currency id.
            GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));

            Destroy();
        }
    }
}
