/*
 * Lists the store items that pass the "body_skin" custom category filter as plates in a scrolling
 * grid, ordered by ascending priority. Init clears any earlier plates and builds new ones; it is
 * not called from this screen's own activation. Override, purchase and equip messages only set a
 * flag, and the next Update refreshes every tracked plate once, so several messages in one frame
 * lead to a single refresh. Subscriptions last from Start to OnDestroy, not just while the screen
 * is active.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BodySkinStoreScreen : BaseScreen, IPurchaisingScreen, Message.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageItemEquipped.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        public UIScrollView ScrollView;
        public UIGrid Grid;

        public override string TopPanelTitle
        {
            get { return "LID_BODY_SKIN_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override bool IsCached()
        {
            return true;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            Env.dlc.dlc.TryUnloadPacks();
        }

        public override string GetScreenName()
        {
            return "BodySkinStoreScreen";
        }

        private void Awake()
        {
            // Fixing some bug with scrollview size
            var scrollPanel = ScrollView.GetComponent<UIPanel>();
            var clipRegion = scrollPanel.baseClipRegion;
            // In NGUI the clip region's z is its width, so the visible area is stretched to the
            // value Utils.GetWidth returns.
            clipRegion.z = Utils.GetWidth();
            scrollPanel.baseClipRegion = clipRegion;
        }

        private bool _refreshOnNextUpdate;
        private void Update()
        {
            if (_refreshOnNextUpdate)
            {
                // Reset before Refresh so a message raised during the refresh schedules another
                // one.
                _refreshOnNextUpdate = false;
                Refresh();
            }
        }

        private void Start()
        {
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void Init()
        {
            PrepareScrollView();

            var medStoreItems = Env.play
                .GetStoreItemsInStore(si => Env.play.GetCustomCategoryFilter("body_skin")(si))
                .ToList();
            // Lower priority first: items with priority 1 and 5 appear in that order.
            medStoreItems.Sort((a, b) => a.priority.CompareTo(b.priority));
            // Read once and passed to every plate.
            int playerLevel = Env.play.rules.GetPlayerLevel();

            foreach (var storeItemRef in medStoreItems)
            {
                CreateItemPlate(storeItemRef, playerLevel);
            }

            Grid.Reposition();
            ScrollView.ResetPosition();
        }

        #region IPurchaisingScreen

        public void OnOverrideChanged()
        {
            RefreshOnNextUpdate();
        }

        public void OnIAPPurchaised()
        {
            RefreshOnNextUpdate();
        }

        public void OnWeaponAdded(string itemId)
        {
            RefreshOnNextUpdate();
        }

        public void OnItemEquipped(string itemId)
        {
            RefreshOnNextUpdate();
        }

        #endregion

        #region Refresh processing

        private void RefreshOnNextUpdate()
        {
            _refreshOnNextUpdate = true;
        }

        void Refresh()
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; entries that
            // compare equal to null, such as destroyed plates, are dropped instead of refreshed.
            for (int i = _createdPlates.Count - 1; i >= 0; i--)
            {
                if(_createdPlates[i] != null)
                {
                    _createdPlates[i].Refresh();
                }
                else
                {
                    _createdPlates.RemoveAt(i);
                }
            }
            
            ScrollView.ResetPosition();
        }

        #endregion

        #region Creation preparation processing

        private List<BaseItemPlate> _createdPlates = new List<BaseItemPlate>();
        
        void CreateItemPlate(StoreItemRef storeItem, int level)
        {
            var plate = BodySkinItemPlate.Create();
            var plateGameObject = plate.gameObject;
                
            plateGameObject.PlaceUnderAndApplyLayer(Grid.transform);
            plate.Init(storeItem, level);

            // Lets drags that start on a plate move the scroll view.
            plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;

            _createdPlates.Add(plate);
        }

        /// <summary>
        /// Removes tracked plates through their UIElement, empties the list, then destroys whatever
        /// children are still under the grid, so the grid starts empty before Init fills it.
        /// </summary>
        void PrepareScrollView()
        {
            for(int i = 0; i < _createdPlates.Count; i++)
            {
                _createdPlates[i].GetComponent<UIElement>().Remove();
            }
            _createdPlates.Clear();

            Grid.transform.DestroyChildren();
        }

        #endregion
    }
}
