/*
 * Tutorial step that waits for the player to open and then close the info dialog. Start disables
 * colliders and defers StartSequence by a frame. StartSequence re-snapshots colliders, blinks and
 * points at the Info element, shows a hint, and registers one-time open and close handlers on the
 * SupportDroneScreen. Opening the dialog clears the hints; closing it completes the step.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialStep_WaitForInfo : TutorialStep
    {
        private bool _infoDialogShownAndClosed;
        private object _storedCollidersState;
        private UISprite _infoButton;

        protected override void OnStart()
        {
            _infoDialogShownAndClosed = false;

            _storedCollidersState = TutorialColliders.Disable();

            DelayedCall.ExecuteOnNextFrame(StartSequence);
        }

        protected override void OnFinish()
        {
            // Called whether or not OnInfoOpened already stopped the blinking.
            UIAnimationPresets.StopTutorialBlinking(_infoButton);
            _infoButton = null;

            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override void OnCleanup()
        {
        }

        protected override bool IsComplete()
        {
            return _infoDialogShownAndClosed;
        }

        private void OnInfoOpened()
        {
            hud.Arrow.Hide();
            hud.Message.Hide();

            UIAnimationPresets.StopTutorialBlinking(_infoButton);
        }

        private void OnInfoClosed()
        {
            _infoDialogShownAndClosed = true;
        }

        private void StartSequence()
        {
            TutorialColliders.Restore(_storedCollidersState);
            // Restoring and then disabling again keeps the stored flags original and includes the
            // colliders present now.
            _storedCollidersState = TutorialColliders.Disable();

            _infoButton = hud.Elements.GetFirst(TutorialElements.ItemType.Info).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.Info);

            UIAnimationPresets.StartTutorialBlinking(_infoButton);
            hud.Arrow.PointAt(_infoButton, UIWidget.Pivot.BottomRight);

            hud.Message.ShowLocalized("LID_SDT_TAP_INFO");

            SupportDroneScreen screen =
                GameObject.FindObjectOfType(typeof(SupportDroneScreen)) as SupportDroneScreen;

            screen.SetOneTimeInfoHandlers(OnInfoOpened, OnInfoClosed);
        }
    }
}
