/*
 * Base menu hub screen that stays cached and shows three category plates: drones, base and traps.
 * Each activation refreshes the traps badge, plays the plate appear animations and applies the
 * tutorial traps lock. It then triggers the store launch and the reward alert and reward checks.
 * The selection handlers either open the upgrades or support drone screens, or play a "not
 * available" animation.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;


using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class BaseCategoriesScreen : BaseScreen, IPurchaisingScreen {

        public override string TopPanelTitle {
            get {
                return "LID_BASE_CATEGORIES_SCREEN_TITLE";
            }
        }

        public override BottomBoard.Category BottomBoardCategory {
            get {
                return BottomBoard.Category.Base;
            }
        }

		public CategoryPlateVisual DronesPlate;
		public CategoryPlateVisual BasePlate;
		public CategoryPlate TrapsPlate;
		public BadgeVisual DroneBadge;
		public UIAnimationAutoPlay DroneNotAvailableAnimation;
		public BadgeVisual TrapsBadge;
		public UIAnimationAutoPlay TrapsNotAvailableAnimation;
		
		/// <summary>
		/// Overrides the BaseScreen default of false.
		/// </summary>
		public override bool IsCached() {
			return true;
		}
		
		protected override void OnActivate() {
			RefreshDroneBadge();
			RefreshTrapsBadge();
			DronesPlate.PlayAppearAnimation();
			BasePlate.PlayAppearAnimation();
			TrapsPlate.OnActivate();
			// The lock is re-read from tutorial props on every activation, so it tracks tutorial
			// progress each time the screen reopens.
			TrapsPlate.SetLocked(TutorialProps.TrapsLocked);

            Env.playhaven.StoreLaunch();
            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            RefreshTrapsBadge();
		}
		
		public void OnBaseSelected() {
			// The upgrades screen is initialised with the descriptor of the currently equipped
			// base before it shows.
			ScreensManager.Instance.SwitchTo<UpgradesScreen>((s) => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()), false);
		}
		
		public void OnDronesSelected() {
			// Navigation happens only when the inventory holds at least one support drone;
			// otherwise the not-available animation plays and the screen stays.
			if (Env.play.rules.gameState.Inventory.HasAnySupportDrone()) {
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>((s) => (s as SupportDroneScreen).Init());
			} else {
				DroneNotAvailableAnimation.Play();
			}
		}
		
		public void OnTrapsSelected() {
			// While traps are tutorial-locked, tapping plays the not-available animation and
			// returns early.
			if (TutorialProps.TrapsLocked) {
				TrapsNotAvailableAnimation.Play();
				return;
			}
		}
		
		private void RefreshDroneBadge()
        {
        }
		
		private void RefreshTrapsBadge() {
			// The badge is visible only while play reports traps evolving.
			TrapsBadge.gameObject.SetActive(Env.play.HasTrapsEvolving());
		}
	}
}
