/*
 * Guides the player through adding a drone item to the fuse screen twice and then tapping Fuse.
 * OnStart hides the back button, disables tutorial colliders and listens for screen openings. It
 * then defers StartSequence by one frame, so the FuseItemsScreen search happens on the next frame.
 * Each plate tap advances a counter until TAPS_COUNT is reached, after which the arrow moves to
 * the fuse button. Opening a SupportDroneWeaponScreen completes the step.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_WaitForFuse : TutorialStep
	{
		public const int TAPS_COUNT = 2;
		private const string BACKGROUND_PATH_IN_BUTTON = "Content/Background";

		private bool _supportDroneWeaponsScreenOpened;

		private object _storedCollidersState;

		private int _currentPlate;
		private List<FuseItemPlate> _plates;

		private UIWidget _plateBackground;
		private UISprite _fuseButton;

		protected override void OnStart()
		{
			ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

			_storedCollidersState = TutorialColliders.Disable();

			_supportDroneWeaponsScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;

			DelayedCall.ExecuteOnNextFrame(StartSequence);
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
			return _supportDroneWeaponsScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			if (screen is SupportDroneWeaponScreen)
			{
				_supportDroneWeaponsScreenOpened = true;
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_FUSE);
			}
		}

		private bool OnPlateTapped()
		{
			if (_currentPlate == 0)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_ADD);
			}
			if (_plateBackground != null)
				Zenmetor.UIAnimation.UIAnimationPresets.StopTutorialBlinking(_plateBackground);

			// Example with TAPS_COUNT 2: the first tap moves 0 to 1, re-points at the plate and
			// returns false; the second tap moves 1 to 2, points at Fuse and returns true.
			if (++_currentPlate < TAPS_COUNT)
				PointOnTheCurrentPlate();
			else
				PointOnFuseButton();

			return _currentPlate == TAPS_COUNT;
		}

		private void StartSequence()
		{
			CollectFuseItemPlates();

			_currentPlate = 0;
			PointOnTheCurrentPlate();
		}

		private void CollectFuseItemPlates()
		{
			FuseItemsScreen screen = UnityEngine.Object.FindObjectOfType(typeof(FuseItemsScreen)) as FuseItemsScreen;
			_plates = new List<FuseItemPlate>(){
				screen.Plates[0]
			};
		}

		private void PointOnTheCurrentPlate()
		{
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();

			// Always the first collected plate, so both taps target the same plate whatever
			// _currentPlate holds.
			FuseItemPlate plate = _plates[0];
			// Re-enables just this plate's collider after the blanket disable above.
			plate.GetComponent<UnityEngine.Collider>().enabled = true;

			_plateBackground = plate.transform.Find(BACKGROUND_PATH_IN_BUTTON).GetComponent<UIWidget>();
			Zenmetor.UIAnimation.UIAnimationPresets.StartTutorialBlinking(_plateBackground);
			hud.Arrow.PointAt(_plateBackground, UIWidget.Pivot.BottomRight);

			// The handler fires once, so it is registered again for each tap.
			plate.SetOneTimeOnPlusEvent(OnPlateTapped);
		}

		private void PointOnFuseButton()
		{
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();

			TutorialElement fuseButton = hud.Elements.GetFirst(TutorialElements.ItemType.Craft);
			UIUtil.SetUIButtonState(fuseButton.gameObject, UIButtonColor.State.Normal);
			_fuseButton = fuseButton.Sprite;

			ShowAndUnlock(TutorialElements.ItemType.Craft);
			Zenmetor.UIAnimation.UIAnimationPresets.StartTutorialBlinking(_fuseButton);
			hud.Arrow.PointAt(_fuseButton, UIWidget.Pivot.TopLeft);
			hud.Message.ShowLocalized("LID_SDT_TAP_ON_FUSE");
		}
	}
}
