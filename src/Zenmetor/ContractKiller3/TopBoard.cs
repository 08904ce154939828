/*
 * Drives the top bar of menu screens: player level and experience, four currency counters, the
 * energy timer, and the back, bank and settings buttons with a notification badge. Start draws
 * current values from Env.play.rules and then subscribes to game messages, which push later
 * changes into the counters. OnDestroy removes those subscriptions and the help-notification
 * handler. Init can be called per screen to set the back action and title; the entry animation
 * plays only on the first call. Update periodically polls the badge and the bank-button blink.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using Services;

namespace Zenmetor.ContractKiller3
{
	public class TopBoard : MonoBehaviour, Message.ISubscriber, MessageBaseUpgraded.ISubscriber, MessageCountableAmountChanged.ISubscriber,
																	MessageEnergyChanged.ISubscriber, MessageEnergyRestoreTimeRemaining.ISubscriber,
																		MessageExperienceChanged.ISubscriber, MessageFourthCurrencyVisibility.ISubscriber
	{
		public LabelLocalization LvlLabel;
		public UISlider ExpProgressBar;
		public LabelLocalization Title;
		public LabelLocalization SoftCurrencyLabel;
		public LabelLocalization HardCurrencyLabel;
		public LabelLocalization ThirdCurrencyLabel;
		public LabelLocalization ThirdCurrencyMaxLabel;
		public LabelLocalization FourthCurrencyLabel;
		public GameObject FourthCurrency;
		public GameObject ThirdCurrencyIcon;
		public UISlider ThirdCurrencyBar;

		public UITimerLabel EnergyTimer;

		public GameObject BackButton;
		public LockableButton BankButton;
		public LockableButton SettingsButton;

		public GameObject HelpShiftBadge;
		public LabelLocalization HelpShiftBadgeLabel;

		public HideablePanel hideablePanel;

		/// <summary>
		/// Starts at -1 so that the first non-negative count differs from it and gets drawn.
		/// </summary>
		private int _settingsHaveUnreadedMessages = -1;

		private bool _backButtonEnabled;
		private Action _onBackEvent;

		/// <summary>
		/// Set on the first Init so that later Init calls skip the entry animation.
		/// </summary>
		private bool _activated;

		private readonly DoRarely _hsDoRarely = new DoRarely();

		/// <summary>
		/// Enabling comes first because SetBackAction keeps the button hidden while
		/// _backButtonEnabled is false.
		/// </summary>
		public void Init(Action onBack, String titleLid)
		{
			SetBackButtonEnabled(true);
			SetBackAction(onBack);
			SetTitle(titleLid);
			UpdateExp();
			
			if (!_activated)
			{
				_activated = true;

				if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
				{
					// Animations
					var alpha = gameObject.AddMissingComponent<UIAnimationMoveHere>();
					alpha.Setup(0, 180, 0, 0.5f, Interpolators.EasingType.CircularOut);
					alpha.ForcePlay();
					var move = gameObject.AddMissingComponent<UIAnimationAlphaPanel>();
					move.Setup(0.0f, 1.0f, 0, 0.3f, Interpolators.EasingType.Linear);
					move.ForcePlay();
				}
			}

			// When the bank is disabled, the blink stops at once instead of waiting for the next
			// periodic check.
			bool bankDisabled = TutorialProps.BankDisabled;

			BankButton.SetLocked(bankDisabled);
			if (bankDisabled)
			{
				AnimateBankButton(false);
			}

			SettingsButton.SetLocked(TutorialProps.StoreLocked);
			// Set here and cleared in OnDestroy.
			CustomAndroidUtils.inMainMenu = true;
		}


		/// <summary>
		/// Disabling also drops the stored back action, so re-enabling needs a new SetBackAction
		/// call.
		/// </summary>
		public void SetBackButtonEnabled(bool buttonEnabled)
		{
			_backButtonEnabled = buttonEnabled;

			if (!_backButtonEnabled)
			{
				SetBackAction(null);
			}
		}

		/// <summary>
		/// The button is visible only when an action is set and the back button is enabled.
		/// </summary>
		public void SetBackAction(Action onBack)
		{
			_onBackEvent = onBack;
			bool active = _onBackEvent != null;
			if (!_backButtonEnabled) active = false;
			BackButton.SetActive(active);
		}

		public void SetSettingsButton(bool enable)
		{
			SettingsButton.gameObject.SetActive(enable);
		}

		public void SetTitle(String titleLid)
		{
			Title.nonLocalizedText = Strings.GetString(titleLid);
		}

		public void Show(bool value)
		{
			hideablePanel.Show(value);
		}

		/// <summary>
		/// Static so that OnPlusPressed can pass it to CheckConnectionAndInvoke. It preloads the
		/// "videoads" video ad when one is not already preloaded, refreshes owned purchases, then
		/// opens the bank dialog.
		/// </summary>
		public static void OpenBank()
		{
			if (AAds_Wrapper.Instance != null && !AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"))
			{
				AAds_Wrapper.Instance.PreloadVideoAd("videoads");
			}

			AIAP_Wrapper.Instance.QueryOwnedItems();
			BankDialog.Create();
		}

		/// <summary>
		/// Values are read before subscribing, and later changes come through the message
		/// callbacks. The fourth currency stays hidden until a visibility message arrives.
		/// </summary>
		private void Start()
		{
			UpdateSC();
			UpdateHC();
			UpdateTC();
			UpdateFC();
			UpdateEnergy();
			UpdateExp();

			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
			GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
			GameMessenger.Get<MessageExperienceChanged>().Subscribe(this);
			GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
			GameMessenger.Get<MessageFourthCurrencyVisibility>().Subscribe(this);

			SetHelpShiftNotification(Env.helpShift.NotificationsCount);
			Env.helpShift.onNotificationsChangeCount += SetHelpShiftNotification;

			FourthCurrency.SetActive(false);

			UpdateBankButtonAnimation();
		}

		/// <summary>
		/// Without the -= here, the helpShift event would keep calling this destroyed board.
		/// </summary>
		private void OnDestroy()
		{
			CustomAndroidUtils.inMainMenu = false;
			Env.helpShift.onNotificationsChangeCount -= SetHelpShiftNotification;
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnBackTapped()
		{
			if (_backButtonEnabled && _onBackEvent != null)
			{
				_onBackEvent.Invoke();
			}
		}

		/// <summary>
		/// Ids that match none of the four currencies are ignored.
		/// </summary>
		public void OnCountableAmountChanged(String id, long amount)
		{
			if (id == CountableItem.id(CountableItemType.sc))
			{
				UpdateSC(amount);
			}
			else if (id == CountableItem.id(CountableItemType.hc))
			{
				UpdateHC(amount);
			}
			else if (id == CountableItem.id(CountableItemType.tc))
			{
				UpdateTC(amount);
			}
			else if (id == CountableItem.id(CountableItemType.fc))
			{
				UpdateFC(amount);
			}
		}
			
		public void OnFourthCurrencyVisibilityChanged(bool visible)
		{
			FourthCurrency.SetActive(visible);
		}

		public void OnEnergyChanged(int amount)
		{
			UpdateEnergy(amount);
		}

		/// <summary>
		/// Negative times are ignored, which leaves the timer as it was.
		/// </summary>
		public void OnEnergyRestoreTimeRemaining(int time)
		{
			if (time >= 0)
			{
				EnergyTimer.UpdateTimer(time);
			}
		}

		public void OnExperienceChanged(int exp)
		{
			UpdateExp();
		}

		public void OnBaseUpgraded()
		{
			UpdateTC();
		}

		public void OnEnergyPressed()
		{
			if(!TutorialProps.IgnoreEnergyButton)
				EnergyDialog.Create();
		}

		public void OnPlusPressed()
		{
			Env.play.CheckConnectionAndInvoke(OpenBank);
		}

		/// <summary>
		/// Until game services start, the board shows level -1 and a bar at 0.5.
		/// </summary>
		private void UpdateExp()
		{
			int level = -1;
			float progress = 0.5f;
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				level = Env.play.rules.GetPlayerLevel();
				progress = Env.play.GetLevelProgress();
			}
			ExpProgressBar.value = progress;
			LvlLabel.nonLocalizedText = Strings.GetStringFormat("LID_PLAYER_LEVEL", level);
		}

		/// <summary>
		/// Each parameterless Update* reads rules only after GameServicesStarted is set; otherwise
		/// the label is left untouched.
		/// </summary>
		private void UpdateSC()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UpdateSC(Env.play.rules.SoftCurrency);
			}
		}

		private void UpdateHC()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UpdateHC(Env.play.rules.HardCurrency);
			}
		}

		private void UpdateTC()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UpdateTC(Env.play.rules.ThirdCurrency);
			}
		}

		private void UpdateFC()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UpdateFC(Env.play.rules.FourthCurrency);
			}
		}

		private void UpdateEnergy()
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UpdateEnergy(Env.play.rules.GetEnergy());
			}
		}

		private void UpdateSC(long amount)
		{
			UIAnimationPresets.SetCountAndAnimate(SoftCurrencyLabel, amount, f => UIUtil.ToShortString((long)f));
		}

		private void UpdateHC(long amount)
		{
			UIAnimationPresets.SetCountAndAnimate(HardCurrencyLabel, amount, f => UIUtil.ToShortString((long)f));
		}

		/// <summary>
		/// Also fills the bar with amount over maxVaultForSupply and shows that maximum. For
		/// example, 250 of 1000 gives 0.25.
		/// </summary>
		private void UpdateTC(long amount)
		{
			UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyLabel, amount, 0.3f, 1f, f => UIUtil.ToShortString((long)f));
			UIAnimationPresets.SetValueAndAnimate(ThirdCurrencyBar, amount / (float) Env.supplyCollector.maxVaultForSupply, 0.3f, 1f);
			UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyMaxLabel, (float) Env.supplyCollector.maxVaultForSupply, 0.3f, 1f, f => UIUtil.ToShortString((long)f));
		}

		private void UpdateFC(long amount)
		{
			UIAnimationPresets.SetCountAndAnimate(FourthCurrencyLabel, amount, f => UIUtil.ToShortString((long)f));
		}

		/// <summary>
		/// Only writes the full text once amount reaches the maximum; below it, this method leaves
		/// the label unchanged.
		/// </summary>
		private void UpdateEnergy(int amount)
		{
			var energyRestored = amount >= Env.play.rules.GetMaxEnergy();
			if (energyRestored)
			{
				EnergyTimer.Label.nonLocalizedText = Strings.GetString("LID_FULL");
			}
		}

		public void SetHelpShiftNotification(int notificationsCount)
		{
			UpdateHSBadge(notificationsCount);
		}

		/// <summary>
		/// Does nothing when the requested state already matches comp.IsPlaying(). Otherwise it
		/// swaps the BG and Effect children. On the first start it builds the blink material and
		/// adds a looping animation that drives _RealTime from 0 to 8 over TimeCycle. Later starts
		/// reuse the animation found under Effect, including inactive ones.
		/// </summary>
		void AnimateBankButton(bool animate)
		{
			var comp = BankButton.GetComponent<UIAnimationAutoPlay>();

			bool toggle = animate != comp.IsPlaying();

			if (toggle)
			{
				Transform bg = BankButton.transform.FindChild("BG");
				bg.gameObject.SetActive(!animate);

				Transform effect = BankButton.transform.FindChild("Effect");
				effect.gameObject.SetActive(animate);

				if (animate)
				{
					UITexture texture = effect.GetComponent<UITexture>();
					var temp = effect.GetComponentsInChildren<UIAnimationUITextureShaderFloat>(true);
					// A null or empty result means the material and animation have not been
					// created yet.
					UIAnimationUITextureShaderFloat real = (temp == null || temp.Length <= 0) ? null : temp[0];
					if (real == null)
					{
						Shader shader = Shader.Find("CK3/UI/StoreIconBlink");
						Material mat = new Material(shader);
						mat.SetColor("_EffectColor", new Color32(254, 197, 2, 255));

						const float TimeCycle = 5.0f;

						var dict = new System.Collections.Generic.Dictionary<String, float>
						{
							{ "_Strength",			1.6f },
							{ "_TimeDelayX",		1.0f },
							{ "_TimeDelayY",		0.0f },
							{ "_TimeShift",			0.0f },
							{ "_TotalDuration",		4.0f },
							{ "_Duration",			1.0f },
							{ "_Speed",				1.0f },
							{ "TimeCycle",			TimeCycle },
						};

						foreach (var key in dict)
						{
							mat.SetFloat(key.Key, key.Value);
						}

						texture.material = mat;

						if (TimeCycle > 0)
						{
							real = texture.gameObject.AddComponent<UIAnimationUITextureShaderFloat>();
							real.looped = true;
							real.ignoreTimeScale = true;
							real.parameter = "_RealTime";
							real.from = 0.0f;
							real.to = 8.0f;
							real.duration = TimeCycle;
						}
					}

					real.Play();
					comp.Play();
				}
				else
				{
					comp.Stop();
				}
			}
		}

		/// <summary>
		/// A locked bank or an offline state stops the blink. Otherwise the get-more source is
		/// tested first, and the video source is tested only when get-more is not free. The button
		/// blinks when either source is free.
		/// </summary>
		void UpdateBankButtonAnimation()
		{
			if (BankButton.IsLocked() || !Env.Online)
			{
				AnimateBankButton(false);
				return;
			}

			String freeAdvertiseText = string.Empty;

			var advertiseAppEnabled = RefUtils.GetBool(Env.play.reference, "watch_video_button_enabled");
			var advertiseFacebookEnabled = RefUtils.GetBool(Env.play.reference, "get_more_button_enabled");

			var freeAdvertiseFacebook = false;
			var freeAdvertiseApp = false;

			if (advertiseFacebookEnabled)
			{
				freeAdvertiseFacebook = Env.rewardEvents.TestFreeAdvertise(FreeAdvertise.Source.GetMore, out freeAdvertiseText);
			}

			if (!freeAdvertiseFacebook)
			{
				if (advertiseAppEnabled)
				{
					// An exception anywhere in this block leaves freeAdvertiseApp false.
					try
					{
						// With doMobVideo enabled, only its availability counts; otherwise
						// videoAds decides. Enabled and available gives true, and enabled but
						// unavailable gives false.
						var hasVideosToWatch = (Env.videoAds.IsVideosAvailable() && !Env.doMobVideo.IsEnabled())
							|| (Env.doMobVideo.IsEnabled() && Env.doMobVideo.IsVideosAvailable);
						if (hasVideosToWatch)
						{
							freeAdvertiseApp = Env.rewardEvents.TestFreeAdvertise(FreeAdvertise.Source.WatchVideo, out freeAdvertiseText);
						}
					}
					catch (Exception)
					{
					}
				}
			}

			AnimateBankButton(freeAdvertiseFacebook || freeAdvertiseApp);
		}

		void UpdateHSBadge()
		{
			UpdateHSBadge(-1);
		}

		/// <summary>
		/// A negative argument means reading the count from helpShift. The what's-new badge adds 1,
		/// so 2 notifications plus news gives 3. The UI is touched only when the total changes.
		/// </summary>
		void UpdateHSBadge(int notificationCount)
		{
			var hasNews = Env.play.IsWhatsNewHasBadge();
			var notificationsCount = (notificationCount >= 0 ? notificationCount : Env.helpShift.NotificationsCount) + (!hasNews ? 0 : 1);
			if (_settingsHaveUnreadedMessages != notificationsCount)
			{
				_settingsHaveUnreadedMessages = notificationsCount;
				HelpShiftBadge.SetActive(_settingsHaveUnreadedMessages > 0);
				HelpShiftBadgeLabel.nonLocalizedText = _settingsHaveUnreadedMessages.ToString();
			}
		}

		/// <summary>
		/// The what's-new badge and ad availability have no message subscription here, so they are
		/// polled on this schedule.
		/// </summary>
		private void Update()
		{
			if (_hsDoRarely.DoEvery(60))
			{
				UpdateHSBadge();
				UpdateBankButtonAnimation();
			}
		}

		public void OnSettingsTapped()
		{
			ScreensManager.Instance.SwitchTo<SettingsScreen>();
		}
	}
}
