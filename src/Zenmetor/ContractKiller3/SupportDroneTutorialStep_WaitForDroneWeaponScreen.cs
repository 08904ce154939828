/*
 * Drives the drone equip-then-upgrade step on the store screen. OnStart hides the back button,
 * disables tutorial colliders and routes the store's equip action to OnEquip. OnEquip equips the
 * item, points at the upgrade button and only then subscribes to screen-opened events. The step
 * completes when a SupportDroneWeaponScreen opens, and OnFinish stops the blinking and restores
 * the colliders.
 */
using System;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_WaitForDroneWeaponScreen : TutorialStep
	{
		private const string BUTTON_BACKGROUND_PATH = "Background";

		/// <summary>
		/// State object returned by TutorialColliders.Disable; it is handed back to Restore as
		/// received.
		/// </summary>
		private object _storedCollidersState;

		private UIWidget _equipButtonBackground;
		private UIWidget _upgradeButtonBackground;

		private bool _supportDroneWeaponsScreenOpened;

		protected override void OnStart()
		{
			ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

			_storedCollidersState = TutorialColliders.Disable();

			_supportDroneWeaponsScreenOpened = false;
			PointToEquipButton();
		}

		protected override void OnFinish()
		{
			UIAnimationPresets.StopTutorialBlinking(_upgradeButtonBackground);

			TutorialColliders.Restore(_storedCollidersState);
		}

		protected override void OnCleanup()
		{
			// The handler is added only after equipping; removing a delegate that was never added
			// has no effect in C#, so cleanup works whether or not equipping happened.
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _supportDroneWeaponsScreenOpened;
		}

		private void OnEquip(StoreScreenContent content)
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_EQUIP);

			UIAnimationPresets.StopTutorialBlinking(_equipButtonBackground);
			hud.Arrow.Hide();

			Env.play.rules.EquipItem(content.ItemRef.item.id, content.ItemRef.inventoryIndex);
			content.Refresh();

			PointToUpgradeButton();

			hud.Message.ShowLocalized("LID_SDT_LETS_UPGRADE");

			StoreScreen storeScreen = UnityEngine.Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
			// Removes the override so later equip taps no longer reach OnEquip.
			if (storeScreen != null)
				storeScreen.SetEquipOverride(null);
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			// Any screen opening stops the upgrade blink, not just the drone weapon screen.
			UIAnimationPresets.StopTutorialBlinking(_upgradeButtonBackground);

			if (screen is SupportDroneWeaponScreen)
			{
				_supportDroneWeaponsScreenOpened = true;
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_UPGRADE);
			}
		}

		private void PointToEquipButton()
		{
			_equipButtonBackground = PointToTutorialButton(TutorialElements.ItemType.Equip);

			StoreScreen store = UnityEngine.Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
			store.SetEquipOverride(OnEquip);
		}

		private void PointToUpgradeButton()
		{
			TutorialElement upgradeButton = hud.Elements.GetFirst(TutorialElements.ItemType.Upgrade);

			foreach (UIButton colorButton in upgradeButton.GetComponents<UIButton>())
				colorButton.SetState(UIButtonColor.State.Normal, true);

			_upgradeButtonBackground = PointToTutorialButton(TutorialElements.ItemType.Upgrade);

			// Reset before subscribing so only screens opened after equipping count toward
			// completion.
			_supportDroneWeaponsScreenOpened = false;
			BaseScreen.OnScreenOpened += OnScreenOpened;
		}

		private UIWidget PointToTutorialButton(TutorialElements.ItemType itemType)
		{
			// Restoring first undoes the previous Disable, so the new snapshot captures the
			// colliders as they were rather than the disabled ones, and OnFinish can restore them.
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();
			ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
			ShowAndUnlock(itemType);

			TutorialElement button = hud.Elements.GetFirst(itemType);

			UIWidget buttonBackground = Utils.FindChildTransform(button.transform, BUTTON_BACKGROUND_PATH).GetComponent<UIWidget>();
			UIAnimationPresets.StartTutorialBlinking(buttonBackground);
			hud.Arrow.PointAt(buttonBackground, UIWidget.Pivot.TopLeft);

			return buttonBackground;
		}
	}
}
