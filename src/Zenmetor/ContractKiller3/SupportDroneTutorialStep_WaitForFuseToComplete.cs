/*
 * Tutorial step that walks the player through paying for a fuse with third currency. Start hides
 * the back button, disables colliders and points at the TC buy button. The screen's
 * SetupForTutorial gets two handlers: a pre-handler that credits the player with the fuse price it
 * returned, and a post-handler that clears the hints and arms completion. The step ends once that
 * post-handler has run and the screen has stopped animating. Finish hides the message, restores
 * colliders and shows the back button.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialStep_WaitForFuseToComplete : TutorialStep
    {
        private const string BUTTON_BACKGROUND_PATH = "Background";

        private object _storedCollidersState;
        private SupportDroneWeaponScreen _screen;

        private bool _lookForAnimationToComplete;
        private long _fusePrice;

        private UIWidget _tcButtonBackground;
        private UIWidget _upgradeButtonBackground;

        protected override void OnStart()
        {
            _lookForAnimationToComplete = false;

            ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

            _storedCollidersState = TutorialColliders.Disable();

            hud.Message.ShowLocalized("LID_SDT_TAP_ON_TC");
            PointToTCButton();
        }

        protected override void OnFinish()
        {
            hud.Message.Hide();

            TutorialColliders.Restore(_storedCollidersState);
            ScreensManager.Instance.TopBoard.BackButton.SetActive(true);
        }

        protected override void OnCleanup()
        {
        }

        protected override bool IsComplete()
        {
            return _lookForAnimationToComplete && !_screen.IsAnimating;
        }

        private void OnPreTCBuyButton()
        {
            Env.play.rules.gameState.Inventory.AddThirdCurrency(_fusePrice);
        }

        private void OnPostTCBuyButton()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_TC);

            hud.Arrow.Hide();
            hud.Message.Hide();

            UIAnimationPresets.StopTutorialBlinking(_tcButtonBackground);

            _lookForAnimationToComplete = true;
        }

        private void PointToTCButton()
        {
            _tcButtonBackground = PointToTutorialButton(TutorialElements.ItemType.TCBuy);
            OverwriteTCBuyButton();
        }

        private UIWidget PointToTutorialButton(TutorialElements.ItemType itemType)
        {
            // Restoring before disabling again makes the new snapshot record the original enabled
            // flags rather than all false, and it also covers colliders created since Start.
            TutorialColliders.Restore(_storedCollidersState);
            _storedCollidersState = TutorialColliders.Disable();

            ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
            ShowAndUnlock(itemType);
            TutorialElement element = hud.Elements.GetFirst(itemType);

            UIWidget background = Utils.FindChildTransform(element.transform, BUTTON_BACKGROUND_PATH).GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(background);

            hud.Arrow.PointAt(background, UIWidget.Pivot.TopLeft);

            return background;
        }

        private void OverwriteTCBuyButton()
        {
            // Expects a SupportDroneWeaponScreen in the scene; IsComplete reads _screen again
            // later.
            _screen = GameObject.FindObjectOfType(typeof(SupportDroneWeaponScreen)) as SupportDroneWeaponScreen;

            Action preHandler = OnPreTCBuyButton;
            Action postHandler = OnPostTCBuyButton;

            _fusePrice = _screen.SetupForTutorial(preHandler, postHandler);
        }
    }
}
