/*
 * Tutorial step that waits for the fuse items screen to open. Start hides the back button,
 * disables every collider while keeping their old states, subscribes to screen openings and shows
 * a hint. One frame later it re-enables, blinks and points at the top-left add button. The step is
 * complete once a FuseItemsScreen opens; Finish restores the colliders and Cleanup unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialStep_WaitForFuseItemsScreen : TutorialStep
    {
        private const string BACKGROUND_PATH_IN_BUTTON = "EmptyBlock/Background";

        private bool _fuseItemsScreenOpened;
        private object _storedCollidersState;

        protected override void OnStart()
        {
            ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

            _storedCollidersState = TutorialColliders.Disable();

            _fuseItemsScreenOpened = false;
            BaseScreen.OnScreenOpened += OnScreenOpened;

            hud.Message.ShowLocalized("LID_SDT_USE_EXTRA_GUNS");
            DelayedCall.ExecuteOnNextFrame(PointAtFirstAddButton);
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
            return _fuseItemsScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            if (screen is FuseItemsScreen)
                _fuseItemsScreenOpened = true;
        }

        private void PointAtFirstAddButton()
        {
            AddFuseItemButton button = GetTopLeftButton();
            // Re-enabled after Start disabled all colliders, so this button can take taps.
            button.GetComponent<Collider>().enabled = true;

            UIWidget background = button.transform.Find(BACKGROUND_PATH_IN_BUTTON).GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(background);

            hud.Arrow.PointAt(background, UIWidget.Pivot.TopLeft);
        }

        private static AddFuseItemButton GetTopLeftButton()
        {
            List<AddFuseItemButton> buttons = new List<AddFuseItemButton>(GameObject.FindObjectsOfType<AddFuseItemButton>());
            buttons.Sort(ButtonsComparer);
            // Assumes at least one AddFuseItemButton exists in the scene.
            return buttons[0];
        }

        private static int ButtonsComparer(AddFuseItemButton b1, AddFuseItemButton b2)
        {
            Vector3 p1 = b1.transform.position;
            Vector3 p2 = b2.transform.position;
            // Sorting by ascending x - y puts the leftmost, highest button first: (0,5) gives -5
            // and sorts before (3,1), which gives 2.
            return (p1.x - p1.y).CompareTo(p2.x - p2.y);
        }
    }
}
