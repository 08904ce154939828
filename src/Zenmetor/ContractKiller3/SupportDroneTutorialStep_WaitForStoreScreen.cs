/*
 * Tutorial step that waits for the store screen to open. Start hides the back button, disables
 * colliders, subscribes to screen openings, shows a hint, and points at the store button on the
 * minigun's weapon plate, re-enabling only that button's collider. A StoreScreen opening marks the
 * step complete and reports analytics; Finish restores colliders and Cleanup unsubscribes. A store
 * screen already open at Start is not counted, since only later openings are checked.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialStep_WaitForStoreScreen : TutorialStep
    {
        private const string BUTTON_PATH_IN_SLOT = "EmptyBlock/ButtonStore";
        private const string BACKGROUND_PATH_IN_BUTTON = "Background";

        private bool _storeScreenOpened;
        private object _storedCollidersState;

        protected override void OnStart()
        {
            ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

            _storedCollidersState = TutorialColliders.Disable();

            _storeScreenOpened = false;
            BaseScreen.OnScreenOpened += OnScreenOpened;
            hud.Message.ShowLocalized("LID_SDT_LETS_EQUIP");
            PointAtFirstInventoryButton();
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _storeScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void PointAtFirstInventoryButton()
        {
            TutorialColliders.Restore(_storedCollidersState);
            // Re-snapshot: restoring first keeps the stored flags original, and the new disable
            // also reaches colliders created since the first one.
            _storedCollidersState = TutorialColliders.Disable();

            hud.Elements.OnTutorialElementsUpdate();

            ShowAndUnlock(TutorialElements.ItemType.ModelRotator);

            UIWidget button = GetInventoryButton(DroneWeaponType.minigun);
            // Enabled after the disable above, so this is the one button here that can be tapped.
            button.GetComponent<Collider>().enabled = true;

            UIWidget background = button.transform.Find(BACKGROUND_PATH_IN_BUTTON).GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(background);

            hud.Arrow.PointAt(background, UIWidget.Pivot.TopRight);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            if (screen is StoreScreen)
            {
                _storeScreenOpened = true;
                Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_INV);
            }
        }

        private UIWidget GetInventoryButton(DroneWeaponType weaponType)
        {
            // GetWeaponPlate returns null when no plate matches, so a minigun plate must be on
            // screen.
            SupportDroneWeaponPlate plate = GetWeaponPlate(weaponType);
            UnityEngine.Transform button = plate.transform.Find(BUTTON_PATH_IN_SLOT);

            return button.GetComponent<UIWidget>();
        }

        private SupportDroneWeaponPlate GetWeaponPlate(DroneWeaponType weaponType)
        {
            SupportDroneWeaponPlate[] plates = UnityEngine.GameObject.FindObjectsOfType<SupportDroneWeaponPlate>();

            foreach (SupportDroneWeaponPlate plate in plates)
            {
                // If several plates share the weapon type, the first match wins.
                if (plate.WeaponSlotRef.weapon_type == weaponType)
                    return plate;
            }

            return null;
        }
    }
}
