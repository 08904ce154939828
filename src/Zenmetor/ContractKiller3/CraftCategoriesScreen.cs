/*
 * Shows the craft category plates and marks those where something can be crafted now. Activation
 * passes OnActivate to every CategoryPlate found in Awake, plays the title label animations,
 * subscribes to override changes until deactivation, triggers reward-event alerts and refreshes
 * the badges; an override change refreshes each plate's own badge and then the craftable badges.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class CraftCategoriesScreen : BaseScreen, Message.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        public UILabel[] TitleLabels;
        public GameObject Background;
        public CategoryPlateVisual[] visualPlates;

        private CategoryPlate[] _plates;

        public override string TopPanelTitle
        {
            get { return "LID_CRAFT_CATEGORIES_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Craft; }
        }

        public override bool IsCached()
        {
            return true;
        }

        protected override void OnActivate()
        {
            foreach (var p in _plates)
            {
                p.OnActivate();
            }

            foreach(var label in TitleLabels)
            {
                label.ForEachUIAnimation((a) => a.ForcePlay());
            }

            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

            // Turning the background off and on again makes Unity run its components' disable and
            // enable callbacks on every activation.
            Background.SetActive(false);
            Background.SetActive(true);

            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            RefreshPlateBadges();
        }

        private void RefreshPlateBadges()
        {
            // A plate gets the badge when at least one store item in its craft category can be
            // crafted now; with a count of 0 nothing is changed, so an existing badge is not
            // cleared here.
            foreach (var plateVisual in visualPlates)
            {
                var plate = plateVisual.GetComponent<CategoryPlate>();
                int canCraftItemCount =
                    Env.play.GetStoreItemsInStore(Env.play.GetCraftCategoryFilter(plate.CategoryId))
                        .Count(s => Env.store.CanBeCraftedNow(s));

                if (canCraftItemCount > 0)
                {
                    plateVisual.RefreshBadge("LID_CRAFT_CATEGORY_BADGE");
                }
            }
        }

        protected override void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Returns the first plate with a matching id, or null when none matches.
        /// </summary>
        public CategoryPlate GetPlateForCategory(string categoryId)
        {
            foreach(var p in _plates)
            {
                if(p.CategoryId == categoryId)
                {
                    return p;
                }
            }
            return null;
        }

        #region WeaponAddedListener

        public void OnOverrideChanged()
        {
            foreach(var p in _plates)
            {
                p.RefreshBadge();
            }

            RefreshPlateBadges();
        }

        #endregion

        private void Awake()
        {
            // Without includeInactive, only plates on active objects at this point are collected.
            _plates = GetComponentsInChildren<CategoryPlate>();
        }
    }
}
