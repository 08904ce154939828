/*
 * Shows store items of one category as big plates in a grid, switched by a tab control. Selecting
 * a tab records its category id and starts CategoryChange, which waits on the shared animation
 * list, rebuilds the plates through ShowCategory, then plays a move-and-scale intro on every grid
 * child and waits for it to end. _isChanging marks a running change so activation does not start a
 * second one, and deactivation removes the plates and resets that flag.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class BigPlatesStoreScreen : BaseScreen, IPurchaisingScreen {

        public TabControl CategoriesControl;
        public UIGrid ItemsCenterer;
        public LabelLocalization CategoryDescription;

        private UIAnimationList _animations = new UIAnimationList(16);
        private List<BigItemPlate> _plates = new List<BigItemPlate>(4);
        private CategoryRef _category;

        /// <summary>
        /// The title always comes from the category Awake resolves from
        /// Config.EQUIPMENT_CATEGORY_ID, whichever tab is selected.
        /// </summary>
        override public string TopPanelTitle
        {
            get { return _category.lid; }
        }

        override public bool HasBottomBoard
        {
            get { return false; }
        }

        override public BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        override public bool IsCached()
        {
            return true;
        }

        protected override void OnActivate()
        {
            for(int i = 0; i < CategoriesControl.Items.Count; ++i)
            {
                var item = CategoriesControl.Items[i].gameObject;
                // Only the tab's x is kept, so a tab at x 120 slides from (120, -400, 0) to (120,
                // 0, 0).
                var postion = Vector3.zero;
                postion.x = item.transform.localPosition.x;
                var startPosition = postion - new Vector3(0, 400, 0);

                // The third argument grows 0.1 per tab (0.1, 0.2, 0.3 for the first three) while
                // the fourth stays 0.3, giving each tab its own timing.
                item.AddMissingComponent<UIAnimationMoveAbsolute>()
                    .Setup(startPosition, postion, i * 0.1f + 0.1f, 0.3f, Interpolators.EasingType.CircularOut)
                    .SetSkipFrame(5)
                    .ForcePlay();
            }

            // If this selection raises OnSelected, Select has already started CategoryChange and
            // set _isChanging, so the check below avoids a second coroutine.
            CategoriesControl.SelectItem(CategoriesControl.InitiallySelectedItem, true, true);

            if(!_isChanging)
            {
                StartCoroutine(CategoryChange());
            }

            Env.playhaven.StoreLaunch();
        }

        protected override void OnDeactivate()
        {
            // Reset so the next activation starts a fresh change even if the last one did not
            // finish.
            _isChanging = false;
            RemovePlates();
        }

        public void Select(TabButton button)
        {
            var categoryPlate = button.GetComponent<EquipmentCategoryPlate>();
            var categoryId = categoryPlate.CategoryRefId;

            _selectedCategoryId = categoryId;

            StartCoroutine(CategoryChange());
        }

        private string _selectedCategoryId;
        private bool _isChanging;

        IEnumerator CategoryChange()
        {
            _isChanging = true;

            _animations.StopAndClear();

            foreach(Transform plate in ItemsCenterer.transform)
            {
                if(plate.gameObject.activeSelf)
                {
                }
            }

            _animations.ForcePlay();

            while(_animations.IsPlaying())
            {
                yield return new WaitForEndOfFrame();
            }

            // ShowCategory repositions the grid, so the localPosition values read below are the
            // new slots.
            ShowCategory(_selectedCategoryId);

            yield return new WaitForEndOfFrame();

            _animations.Clear();

            // Every grid child moves from the grid origin to its slot while scaling from 0.001 to
            // 1.
            foreach(Transform plate in ItemsCenterer.transform)
            {
                _animations.Add(plate.gameObject.AddMissingComponent<UIAnimationMoveAbsolute>()
                    .Setup(new Vector2(0, 0),
                           plate.localPosition, 0, 0.3f, Interpolators.EasingType.CircularOut));


                _animations.Add(plate.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(0.001f, 1.0f, 0, 0.1f, Interpolators.EasingType.CircularOut));
            }

            _animations.ForcePlay();

            while (_animations.IsPlaying())
            {
                yield return new WaitForEndOfFrame();
            }

            _isChanging = false;

        }

        /// <summary>
        /// All StoreItemRef entries are filtered, sorted with CompareItemsByOrder, and one plate
        /// per item is created under the grid in that order before it is repositioned.
        /// </summary>
        void ShowCategory(string id)
        {
            var items = Env.play.reference.GetAll<StoreItemRef>();
            items = items.FindAll((StoreItemRef i) => ShouldShowItemForCategory(i, id));
            items.Sort(Env.play.CompareItemsByOrder);

            RemovePlates();
            foreach(StoreItemRef item in items)
            {
                var plate = BigItemPlate.Create();
                plate.gameObject.PlaceUnder(ItemsCenterer.transform);
                _plates.Add(plate);

                plate.Init(item);
            }

            ItemsCenterer.Reposition();

            var category = Env.play.reference.Get<Model.CategoryRef>(id);
            // Only medkits formats its description, with the health of the first MedkitRef as the
            // argument.
            if(category.id == "medkits")
            {
                float lifeUps = Env.play.reference.GetAll<MedkitRef>()[0].health;
                CategoryDescription.nonLocalizedText = Strings.GetStringFormat(category.lid_description, lifeUps);
            }
            else
            {
                CategoryDescription.nonLocalizedText = Strings.GetString(category.lid_description);
            }
        }

        bool ShouldShowItemForCategory(StoreItemRef sItem, string categoryId)
        {

            if(sItem.Get_category_id() != categoryId)
            {
                return false;
            }

            // A hidden item is listed only if the player already owns it.
            if(sItem.Get_hidden() && !Env.play.rules.gameState.Inventory.HasItem(sItem.item.id))
            {
                return false;
            }

            return true;
        }

        private void RemovePlates()
        {
            // Stopping first keeps the shared list from holding animations on plates about to be
            // removed.
            _animations.StopAndClear();

            _plates.ForEach((BigItemPlate p) => { p.Remove(); });
            _plates.Clear();
        }

        private void Awake()
        {
            _category = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);

            CategoriesControl.OnSelected += Select;
        }
    }

}
