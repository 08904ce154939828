/*
 * Shows a panel for a mission whose repeatable set is locked until a reset time. Init reads that
 * time and the store item for the mission's set, rebuilds the buy button, plays the label
 * animations when the quality level allows, and locks the play button. Update either refreshes the
 * HH:MM:SS countdown or hides the panel once server time passes the finish time. A successful
 * purchase unlocks the set, hides this panel and shows the side panel for the selected plate.
 */
using System;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelTimer : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelTimerReset";

		public LabelLocalization TitleLabel;
		public LabelLocalization TextLabel1;
		public LabelLocalization TextLabel2;
		public LabelLocalization TextLabel3;
		public UISprite MissionLine;
		public UIWidget Background;
		
		public LabelLocalization TimerLabel;
		public UnityEngine.Transform BuyButtonPlace;
		
		DateTime _timerFinishTime;

		Model.StoreItemRef _storeItem;
		StoreBuyButton _buyButton;

		DoRarely _timerDoRarely = new DoRarely();
	
		
		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return CampaignScreenSidePanel.Create(parentScreen, PREFAB_PATH);
		}


		public override UnityEngine.Vector2 GetSize()
		{
			return Background.localSize;
		}


		public override void Init(Model.MissionRef mission, bool cheat)
		{
			base.Init(mission, cheat);

			_timerFinishTime = Env.play.GetTimeWhenMissionResets(mission);

			_storeItem = Env.play.GetStoreItemFor(mission.missions_set_ref);

			// Destroys the button from a previous Init, so repeated Init calls keep only one
			// button.
			if (_buyButton != null)
			{
				UnityEngine.Object.Destroy(_buyButton.gameObject);
			}

			_buyButton = StoreBuyButton.CreateButton(_storeItem,
			                                         BuyButtonPlace,
			                                         (currency, price) =>
			                                         {
				// On success the set is unlocked with the currency and conversion flag the
				// purchase reports, then the panel is swapped for the plate's current one.
				Env.play.TryToBuy(_storeItem, currency, price, true,
				                                          (item, currency_, price_, withConversion) =>
				                                          {
					Env.play.UnlockRepeatableMissionsSet(item.id, currency_, withConversion);
					_campaignScreen.HideCurrentSidePanel();
					_campaignScreen.ShowSidePanelForSelectedPlate();
				});
			});

			// Animations are added only when uiAnimationsLod is above 0. AddMissingComponent
			// reuses a component left by an earlier Init instead of adding another.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				TitleLabel.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>().Setup(0.4f, 0.2f, 0.5f, 0.5f, Interpolators.EasingType.Linear).Pause().Play();
				TextLabel1.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(0.7f, 0.5f, Interpolators.EasingType.Linear).Pause().Play();
				TextLabel2.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(1.1f, 0.5f, Interpolators.EasingType.Linear).Pause().Play();
				TextLabel3.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(1.5f, 0.5f, Interpolators.EasingType.Linear).Pause().Play();
				MissionLine.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(new UnityEngine.Vector2(0.1f, 1.0f), UnityEngine.Vector2.one, 0.3f, 0.3f, Interpolators.EasingType.Linear).ForcePlay();
			}

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
		}


		public void OnBuyButtonClicked()
		{
		}
	    
	    private void Update()
		{
			if(_timerDoRarely.DoEvery(1))
			{
				DateTime now = Env.serverTime.UtcNow;
				// Strictly after the finish time; an exact match still shows 00:00:00.
				if (now > _timerFinishTime)
				{
					_campaignScreen.HideCurrentSidePanel();
				}
				else
				{
					var time = _timerFinishTime - now;
					TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
				}
			}
		}
	}
}
