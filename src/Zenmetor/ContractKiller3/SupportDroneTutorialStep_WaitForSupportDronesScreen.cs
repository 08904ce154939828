/*
 * Tutorial step that waits for the support drones screen. Colliders are disabled in OnPrepare,
 * which the step runner calls before OnStart. Start blinks and points at the SupportDrones
 * element, shows a hint and listens for screen openings. Completion is set, with an analytics
 * event, when a SupportDroneScreen opens or is already current at start.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialStep_WaitForSupportDronesScreen : TutorialStep
    {
        private bool _supportDronesScreenOpened;
        private object _storedCollidersState;
        private UISprite _supportDronesButton;

        protected override void OnPrepare()
        {
            _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnStart()
        {
            _supportDronesScreenOpened = false;
            BaseScreen.OnScreenOpened += OnScreenOpened;

            _supportDronesButton = hud.Elements.GetFirst(TutorialElements.ItemType.SupportDrones).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.SupportDrones);

            UIAnimationPresets.StartTutorialBlinking(_supportDronesButton);
            hud.Arrow.PointAt(_supportDronesButton, UIWidget.Pivot.BottomLeft);

            hud.Message.ShowLocalized("LID_SDT_CHECK_DRONE");

            // Checks the screen already showing, because OnScreenOpened only reports later
            // openings.
            UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
        }

        protected override void OnFinish()
        {
            // Blinking is stopped here rather than when the screen opens, so it lasts until the
            // step finishes.
            UIAnimationPresets.StopTutorialBlinking(_supportDronesButton);
            _supportDronesButton = null;

            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _supportDronesScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            if (screen is SupportDroneScreen)
            {
                _supportDronesScreenOpened = true;
                Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_UPGR);
            }
        }
    }
}
