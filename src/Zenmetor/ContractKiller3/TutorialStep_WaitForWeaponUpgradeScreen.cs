/*
 * Waits for the player to open the assault weapon's upgrade screen from the campaign screen.
 * OnStart disables the back button and subscribes to screen openings and to briefing side panel
 * shown and hidden messages. It also evaluates the campaign screen already in the scene, because
 * the screen-opened event only covers later screens. A shown panel gets a blinking arrow on its
 * upgrade button, and a hidden panel clears the message. The step completes once an UpgradesScreen
 * opens for the assault weapon id, and OnFinish reports the analytics step.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForWeaponUpgradeScreen : TutorialStep
		, Message.ISubscriber
		, MessageBriefingSidePanelHided.ISubscriber
		, MessageBriefingSidePanelShowed.ISubscriber
	{
		private const string UPGRADE_BUTTON_OBJECT_NAME = "ButtonUpgrade";
		private const string UPGRADE_BUTTON_BACKGROUND_NAME = "Background";

		private bool _weaponUpgradeScreenOpened;

		protected override void OnStart()
		{
			_weaponUpgradeScreenOpened = false;

			BaseScreen.OnScreenOpened += OnScreenOpened;

			GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

			// If no campaign screen exists, the cast passes null through and UpdateScreen then
			// does nothing.
			PVECampaignScreen campaignScreen = (PVECampaignScreen)UnityEngine.Object.FindObjectOfType( typeof(PVECampaignScreen) );
			UpdateScreen(campaignScreen);
		}

		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_UPGRADE);
		}

		protected override void OnCleanup()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;

			GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _weaponUpgradeScreenOpened;
		}

		private void OnScreenOpened(BaseScreen screen)
		{
			UpdateScreen(screen);
		}

		public void OnBriefingSidePanelHided()
		{
			ShowMessage(null, false);
		}

		public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
		{
			FocusOnUpgradeButton(panel);
		}

		private void ShowMessage(string message, bool shift)
		{
			// Deferred one frame; a null message means hide, which is done only when the message
			// object is active.
			DelayedCall.ExecuteOnNextFrame(() =>
			{
				if(message != null)
				{
					hud.Message.SetShift(shift);
					hud.Message.ShowLocalized(message);
				}
				else if(hud.Message.gameObject.activeSelf)
					hud.Message.Hide();
			});
		}

		private void UpdateScreen(BaseScreen screen)
		{
			var campaignScreen = screen as PVECampaignScreen;
			if(campaignScreen)
			{
				LockNotRecommendedMissions(campaignScreen);

				// A campaign screen without a side panel is handled as if the panel had just been
				// hidden.
				if(!campaignScreen.HasSidePanel)
					OnBriefingSidePanelHided();
			}

			var upgradesScreen = screen as UpgradesScreen;
			// Opening the upgrade screen for any other item does not complete the step.
			if(upgradesScreen && upgradesScreen.GetUpgradeableItemId() == PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference))
				_weaponUpgradeScreenOpened = true;
		}

		private void LockNotRecommendedMissions(PVECampaignScreen screen)
		{
		}
		
		private void LockIfNotRecommended(TreeNodePlate treeNodePlate)
		{
			MissionNodePlate missionPlate = treeNodePlate as MissionNodePlate;
			if(!missionPlate.RecommendedLabel.activeSelf)
				missionPlate.SetState(TreeNodePlateState.LOCKED);
		}

		private void FocusOnUpgradeButton(CampaignScreenSidePanel panel)
		{
			Transform upgradeButton = Utils.FindChildTransform(panel.transform, UPGRADE_BUTTON_OBJECT_NAME);
			UIWidget upgradeButtonBackground = Utils.FindChildTransform(upgradeButton, UPGRADE_BUTTON_BACKGROUND_NAME).GetComponent<UIWidget>();
			UIAnimationPresets.StartTutorialBlinking(upgradeButtonBackground);
			hud.Arrow.PointAt(upgradeButtonBackground, UIWidget.Pivot.TopLeft);
		}
	}
}
