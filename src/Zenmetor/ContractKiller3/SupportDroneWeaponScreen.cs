/*
 * Shows one support drone weapon with its stats and the items queued to fuse into it, and runs the
 * paid fuse that levels it up. Init stores the weapon, its inventory index and the queued list,
 * previews the XP those items would add, then draws the name and icon, the XP, damage, cooldown
 * and power blocks, and the eight fuse slots with their prices. Tapping a slot hands the same list
 * to FuseItemsScreen. The buy buttons check price and restrictions before FuseAnimationCoroutine
 * plays the items into the bars and calls FuseToItem. Currency, purchase and override messages,
 * received only while the screen is active, rebuild the slots and prices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public partial class SupportDroneWeaponScreen : BaseScreen, IPurchaisingScreen, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public Color DefaultWhiteColor = Color.white;
		public LabelLocalization ItemName;
		public LabelLocalization PowerLabel;
		public LabelLocalization MaxPowerLabel;
		public Transform PowerArrow;
		public UIWidget FuseButton;
		public UIGrid FuseItemsContainer;
		public GameObject BuyBlock;
		public UIWidget BuyButtonTC;
		public LabelLocalization BuyButtonTCLabel;
		public UIWidget BuyButtonHC;
		public LabelLocalization BuyButtonHCLabel;
		public UITwoValuesSlider CooldownProgressBar;
		public LabelLocalization CooldownLabel;
		public Transform CooldownArrow;
		public UITwoValuesSlider DamageProgressBar;
		public LabelLocalization DamageProgressBarLabel;
		public LabelLocalization DamageLabel;
		public Transform DamageArrow;
		public UITwoValuesSlider XpProgressBar;
		public LabelLocalization XpLevelLabel;
		public LabelLocalization XpProgressBarLabel;
		public LabelLocalization XpLevelMaxLabel;
		public Transform XpArrow;
		public Transform IconContainer;
		public StoreScreenModelRotator ModelRotator;
		public Color ParamYellowColor;
		public Color ParamOrangeColor;
		public Color DefaultPowerColor;
		public Color UpgradedPowerColor;
		public GameObject Blocker;
		public ItemStarsPlate Stars;
		/// <summary>
		/// True from the start of FuseAnimationCoroutine until the fuse has been applied; read from
		/// outside through IsAnimating.
		/// </summary>
		private bool _isAnimating;
		private int _weaponInventoryIndex;
		private SupportDroneWeaponRef _weapon;
		private List<AddFuseItemButton> _fuseButtons = new List<AddFuseItemButton>();
		/// <summary>
		/// The very list the caller passed to Init, kept by reference; OnFuse passes this same list
		/// on to FuseItemsScreen.
		/// </summary>
		private List<FuseItemData> _fuseItems;
		/// <summary>
		/// Set by SetupForTutorial; while true, OnBuyForTC skips the affordability check and fuses
		/// straight away.
		/// </summary>
		private bool _inSupportDroneTutorial;
		/// <summary>
		/// Tutorial callbacks that run at most once each around the next TC press and are then
		/// cleared.
		/// </summary>
		private Action _beforeTCBuyButtonOneTimeHandler;
		private Action _afterTCBuyButtonOneTimeHandler;

		public override string TopPanelTitle
		{
			get
			{
				return "LID_SUPPORT_DRONE_WEAPON_SCREEN_TITLE";
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.None;
			}
		}

		protected override void OnActivate()
		{
			// Each of the three messages ends in Refresh, and OnDeactivate drops all three
			// subscriptions.
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		protected override void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		/// <summary>
		/// Starts with an empty queue; the fuse coroutine calls this after applying a fuse to reset
		/// the screen.
		/// </summary>
		public void Init(SupportDroneWeaponRef weapon, int weaponInventoryIndex)
		{
			Init(weapon, weaponInventoryIndex, new List<FuseItemData>());
		}

		/// <summary>
		/// xpGain is computed from the whole queue before the bars are drawn, so the bars preview
		/// the level the fuse would reach while InitFuseStats draws the slots and prices for the
		/// same list.
		/// </summary>
		public void Init(SupportDroneWeaponRef weapon, int weaponInventoryIndex, List<FuseItemData> fuseItems)
		{
			_weapon = weapon;
			_weaponInventoryIndex = weaponInventoryIndex;
			_fuseItems = fuseItems;
			long xpGain = Env.play.rules.GetItemsFuseXp(_weapon, _fuseItems);
			InitStats();
			InitProgressBars(xpGain);
			InitFuseStats();
			// On one specific device model a background object is pushed to z = 1; the Find by
			// short name only gates the second Find by full path.
			if (UnityEngine.SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2") != null)
			{
				GameObject storeBackground = GameObject.Find("SupportDroneWeaponScreen(Clone)/Background/StoreBackground2");
				if (null != storeBackground)
				{
					Debug.Log ("ABC: SupportDroneWeaponScreen StoreBackground2 found, changing z-position");
					storeBackground.transform.localPosition = new Vector3(storeBackground.transform.localPosition.x, storeBackground.transform.localPosition.y, 1);
				}
			}
		}

		public bool IsAnimating
		{
			get
			{
				return _isAnimating;
			}
		}

		/// <summary>
		/// Every fuse slot calls this on click, so tapping any slot opens the selection screen with
		/// the current weapon, index and queue.
		/// </summary>
		public void OnFuse()
		{
			ScreensManager.Instance.SwitchTo<FuseItemsScreen>(delegate(BaseScreen s)
			{
				(s as FuseItemsScreen).Init(_weapon, _weaponInventoryIndex, _fuseItems);
			});
		}

		/// <summary>
		/// When NeedHcConfirmDialog asks for it, BuyHc runs only after the player presses OK;
		/// Cancel has no handler.
		/// </summary>
		public void OnBuyForHC()
		{
			if (Env.play.NeedHcConfirmDialog(CountableItemType.hc))
			{
				StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), BuyHc, null);
			}
			else
			{
				BuyHc();
			}
		}

		/// <summary>
		/// Three outcomes: if CanFuseItems passes for TC, or the tutorial is on, the animation
		/// starts with no further checks; if TC is short, the deficit may be offered as an HC
		/// conversion, otherwise a failure message and the shortage dialog follow; if TC suffices
		/// yet CanFuseItems failed, TryShowRestrictionPopup shows its dialog only when the
		/// restriction check fails.
		/// </summary>
		public void OnBuyForTC()
		{
			bool freeFuseAvailable = Env.play.rules.CanFuseItems(_weapon, _weaponInventoryIndex, _fuseItems, false);
			if (_inSupportDroneTutorial)
			{
				freeFuseAvailable = true;
				if (_beforeTCBuyButtonOneTimeHandler != null)
				{
					_beforeTCBuyButtonOneTimeHandler();
					_beforeTCBuyButtonOneTimeHandler = null;
				}
			}
			if (freeFuseAvailable)
			{
				StartCoroutine(FuseAnimationCoroutine(false, false));
			}
			else
			{
				CountableItemType ct = CountableItemType.tc;
				long tcPrice = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, false);
				bool hasEnough = Env.play.rules.HasEnoughCurrency(ct, tcPrice);
				if (!hasEnough)
				{
					// Only the deficit is converted, priced through this weapon's tier
					// coefficients, not the whole TC price.
					long deficite = Env.play.rules.GetLackOfCurrency(ct, tcPrice);
					if (Env.play.rules.IsConversionToHCAvailable(ct, deficite))
					{
						TierCoefficientsRef coefTable = Env.play.GetTierCoeffForItemFuse(_weapon);
						long hcPrice = Env.play.rules.GetConvertedHCPrice(ct, coefTable, deficite);
						Env.play.ShowCurrencyConvertDialog(ct, deficite, hcPrice, true, delegate(bool ok)
						{
							// Accepting starts the fuse with the conversion flag set; declining
							// sends the same failure message as a plain shortage.
							if (ok)
							{
								LangUtils.InvokeEvent(BuyTcWithConversion);
							}
							else
							{
								GameMessenger.Get<MessageBuyOperationFailed>().Send();
							}
						});
					}
					else
					{
						GameMessenger.Get<MessageBuyOperationFailed>().Send();
						Env.play.ShowInsufficiencyOf(ct, true);
					}
				}
				else
				{
					TryShowRestrictionPopup();
				}
			}
			// Runs after every branch, even one that only opened a dialog still waiting for an
			// answer, and is cleared after one call.
			if (_afterTCBuyButtonOneTimeHandler != null)
			{
				_afterTCBuyButtonOneTimeHandler();
				_afterTCBuyButtonOneTimeHandler = null;
			}
		}

		/// <summary>
		/// The TC button is shown labelled as free and the next TC press bypasses the price checks
		/// in OnBuyForTC. Returns the TC price the current queue would normally cost.
		/// </summary>
		public long SetupForTutorial(Action beforeTCBuyButtonOneTimeHandler, Action afterTCBuyButtonOneTimeHandler)
		{
			SetupButton(BuyButtonTC, true);
			BuyButtonTCLabel.nonLocalizedText = Strings.GetString("LID_FREE");
			_beforeTCBuyButtonOneTimeHandler = beforeTCBuyButtonOneTimeHandler;
			_afterTCBuyButtonOneTimeHandler = afterTCBuyButtonOneTimeHandler;
			_inSupportDroneTutorial = true;
			return Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, false);
		}

		/// <summary>
		/// All three message handlers only rebuild slots and prices; the stats and bars keep what
		/// Init last drew.
		/// </summary>
		public void OnOverrideChanged()
		{
			Refresh();
		}

		public void OnIAPPurchaised()
		{
			Refresh();
		}

		public void OnCountableAmountChanged(string id, long amount)
		{
			Refresh();
		}

		/// <summary>
		/// IconContainer is emptied first so a repeated Init never stacks icons. With a store model
		/// the rotator shows it; without one the rotator is cleared and a 2D icon is used, and with
		/// neither the area stays empty.
		/// </summary>
		private void InitStats()
		{
			StoreItemRef item = Env.play.GetStoreItemFor(_weapon);
			ItemName.nonLocalizedText = Strings.GetString(item.Get_lid());
			long maxPower = Env.play.GetMaxPower(_weapon);
			MaxPowerLabel.nonLocalizedText = maxPower.ToShortString();
			Stars.SetCount(_weapon);
			bool isModel = !string.IsNullOrEmpty(_weapon.prefab_store_model);
			IconContainer.DestroyChildren();
			if (!isModel)
			{
				ModelRotator.Clear();
				if (!string.IsNullOrEmpty(_weapon.store_icon))
				{
					GameObject icon = Utils.LoadAndInstantiate(_weapon.store_icon);
					Utils.PlaceUnder(icon, IconContainer);
				}
			}
			else
			{
				ModelRotator.Init(_weapon.prefab_store_model);
			}
			ModelRotator.gameObject.SetActive(isModel);
		}

		/// <summary>
		/// Draws the four stat blocks for the stored XP plus xpGain. Without animDuration each bar
		/// shows two values, value1 for the state after the gain and value2 for the current state,
		/// so the gap between them is the gain; with a duration the second value is switched off
		/// and the preset is given the new portion and the duration instead.
		/// </summary>
		private void InitProgressBars(long xpGain, float animDuration = 0f)
		{
			SupportDroneWeaponLevelRef currentLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(_weapon, _weaponInventoryIndex);
			long currentDefenseXp = Env.play.rules.GetUpgradableLevelItemXP(_weapon, _weaponInventoryIndex);
			SupportDroneWeaponLevelRef newLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, currentDefenseXp + xpGain);
			// nextLevel is null at the top level; the bar then measures the last span, from the
			// level below up to the top, and shows it full.
			SupportDroneWeaponLevelRef nextLevel = Env.play.rules.GetUpgradableLevelNext(newLevel);
			SupportDroneWeaponLevelRef prevLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, newLevel.xp_req - 1L);
			SupportDroneWeaponLevelRef maxLevel = Env.play.GetDroneWeaponLevelMax(_weapon);
			SupportDroneWeaponLevelRef minLevel = Env.play.GetDroneWeaponLevelMin(_weapon);
			long defenseXp = Utils.LongClamp(currentDefenseXp + xpGain, 0L, maxLevel.xp_req);
			bool animating = animDuration > 0f;
			long xpRange = ((nextLevel == null) ? (newLevel.xp_req - prevLevel.xp_req) : (nextLevel.xp_req - newLevel.xp_req));
			// Example with thresholds 0, 100, 250 and 400 and 120 XP stored: a gain of 50 gives
			// the span 100 to 250, xpRange 150, xp 70 and deltaXp 20, so the bar fills to 70/150
			// with the first 20/150 already owned; a gain of 200 lands in 250 to 400 with deltaXp
			// 0. At the top level the owned part is the whole bar when animating or with no gain,
			// and empty otherwise.
			long deltaXp = ((nextLevel == null) ? ((animating || xpGain <= 0L) ? xpRange : 0L) : Utils.LongMax(currentDefenseXp - newLevel.xp_req, 0L));
			long xp = ((nextLevel == null) ? xpRange : (defenseXp - newLevel.xp_req));
			bool levelChanged = newLevel.level != currentLevel.level;
			XpLevelLabel.nonLocalizedText = newLevel.level.ToString();
			XpLevelLabel.label.color = ((!levelChanged) ? DefaultWhiteColor : ParamYellowColor);
			XpLevelMaxLabel.nonLocalizedText = "/" + maxLevel.level;
			XpArrow.gameObject.SetActive(levelChanged);
			// The arrow turns to +90 when the level rises and -90 when it falls, and is shown only
			// when the level differs.
			XpArrow.localEulerAngles = new Vector3(0f, 0f, (newLevel.level > currentLevel.level) ? 90 : (-90));
			XpProgressBarLabel.nonLocalizedText = xp.ToShortString() + "/" + xpRange.ToShortString();
			float portion = xp / (float)xpRange;
			float deltaPortion = deltaXp / (float)xpRange;
			XpProgressBar.value1 = portion;
			XpProgressBar.twoValuesEnabled = !animating;
			if (animating)
			{
				UIAnimationPresets.SetValue2AndAnimate(XpProgressBar, portion, 0f, animDuration);
			}
			else
			{
				XpProgressBar.value2 = deltaPortion;
			}
			float currentDamage = currentLevel.damage;
			float newDamage = newLevel.damage;
			// Differences of 0.01 or less count as no change, so float noise neither shows the
			// arrow nor turns the label yellow.
			bool damageChanged = Mathf.Abs(newDamage - currentDamage) > 0.01f;
			float maxDamage = maxLevel.damage;
			DamageLabel.nonLocalizedText = newDamage.ToShortString();
			DamageLabel.label.color = ((!damageChanged) ? DefaultWhiteColor : ParamYellowColor);
			DamageArrow.gameObject.SetActive(damageChanged);
			DamageArrow.localEulerAngles = new Vector3(0f, 0f, (!(newDamage > currentDamage)) ? (-90) : 90);
			DamageProgressBarLabel.nonLocalizedText = UIUtil.GetLocalizedDamageParamName(_weapon.weapon_type);
			// Damage is a share of the top level's damage, with value2 at the current level's
			// share so the difference shows what the fuse adds.
			float damagePortion = newDamage / maxDamage;
			float deltaDamagePortion = currentDamage / maxDamage;
			DamageProgressBar.value1 = damagePortion;
			DamageProgressBar.twoValuesEnabled = !animating;
			if (animating)
			{
				UIAnimationPresets.SetValue2AndAnimate(DamageProgressBar, damagePortion, 0f, animDuration);
			}
			else
			{
				DamageProgressBar.value2 = deltaDamagePortion;
			}
			float currentCooldown = currentLevel.cooldown;
			float newCooldown = newLevel.cooldown;
			bool cooldownChanged = Mathf.Abs(newCooldown - currentCooldown) > 0.01f;
			float minCooldown = minLevel.cooldown;
			CooldownLabel.nonLocalizedText = newCooldown.ToString();
			CooldownLabel.label.color = ((!cooldownChanged) ? DefaultWhiteColor : ParamYellowColor);
			CooldownArrow.gameObject.SetActive(cooldownChanged);
			CooldownArrow.localEulerAngles = new Vector3(0f, 0f, ((!(newCooldown > currentCooldown)) ? (-90) : 90));
			// Cooldown is divided by the cooldown of the level from GetDroneWeaponLevelMin rather
			// than the top level; with 10 there and 8 at the new level the bar shows 0.8.
			float cooldownPortion = newCooldown / minCooldown;
			float deltaCooldownPortion = currentCooldown / minCooldown;
			CooldownProgressBar.value1 = cooldownPortion;
			CooldownProgressBar.twoValuesEnabled = !animating;
			if (animating)
			{
				UIAnimationPresets.SetValue2AndAnimate(CooldownProgressBar, cooldownPortion, 0f, animDuration);
			}
			else
			{
				CooldownProgressBar.value2 = deltaCooldownPortion;
			}
			// Yellow when the level would change; otherwise the upgraded or default power colour,
			// depending on IsWeaponUpgraded for this inventory index.
			PowerLabel.label.color = ((!levelChanged) ? ((!Env.play.IsWeaponUpgraded(_weapon.id, _weaponInventoryIndex)) ? DefaultPowerColor : UpgradedPowerColor) : ParamYellowColor);
			PowerLabel.nonLocalizedText = newLevel.power.ToShortString();
			PowerArrow.gameObject.SetActive(levelChanged);
			PowerArrow.localEulerAngles = new Vector3(0f, 0f, (newLevel.level > currentLevel.level) ? 90 : (-90));
		}

		/// <summary>
		/// At the top level no slots are made and neither the fuse button nor the buy block is
		/// shown. Otherwise eight slots are made, slot i holding the i-th queued item or left
		/// empty; with at least one item the TC and HC prices replace the fuse button, and with
		/// none only the fuse button shows.
		/// </summary>
		private void InitFuseStats()
		{
			SupportDroneWeaponLevelRef currentLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(_weapon, _weaponInventoryIndex);
			SupportDroneWeaponLevelRef maxLevel = Env.play.GetDroneWeaponLevelMax(_weapon);
			bool fullLevel = currentLevel == maxLevel;
			// Old slots are destroyed and _fuseButtons cleared before rebuilding, since Refresh
			// calls this again on every message.
			FuseItemsContainer.transform.DestroyChildren();
			_fuseButtons.Clear();
			if (!fullLevel)
			{
				for (int cellCount = 0; cellCount < 8; cellCount++)
				{
					AddFuseItemButton button = AddFuseItemButton.Create(FuseItemsContainer.transform);
					button.Init((cellCount >= _fuseItems.Count) ? null : _fuseItems[cellCount], OnFuse);
					_fuseButtons.Add(button);
				}
				FuseItemsContainer.Reposition();
			}
			if (_fuseItems.Count > 0 && !fullLevel)
			{
				// The last argument picks the currency: true for the HC label, false for the TC
				// label, as in the buy paths.
				long priceHc = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, true);
				long priceTc = Env.play.rules.GetItemsFusePriceForLevelUp(_weapon, _weaponInventoryIndex, _fuseItems, false);
				BuyButtonHCLabel.nonLocalizedText = priceHc.ToShortString();
				BuyButtonTCLabel.nonLocalizedText = priceTc.ToShortString();
				BuyBlock.SetActive(true);
				SetupButton(FuseButton, false);
				SetupButton(BuyButtonHC, true);
				SetupButton(BuyButtonTC, true);
			}
			else
			{
				BuyBlock.SetActive(false);
				SetupButton(FuseButton, !fullLevel);
			}
		}

		/// <summary>
		/// The same flow as the drone's own fuse screen: a second press during the animation is
		/// ignored, the queued items fly into the XP label one by one while the bars fill, and the
		/// fuse is applied only at the end, after which the screen is rebuilt with no items.
		/// </summary>
		private IEnumerator FuseAnimationCoroutine(bool hc, bool conversion)
		{
			if (_isAnimating)
			{
				yield break;
			}
			_isAnimating = true;
			// Blocker stays shown and screen switching stays off until the fuse is applied at the
			// end.
			Blocker.SetActive(true);
			ScreensManager.Instance.IsSwitchEnabled = false;
			// Redraws the bars with no gain, dropping the preview drawn by Init, so the XP climbs
			// from the stored value.
			InitProgressBars(0L, 0f);
			yield return new WaitForSeconds(0.3f);
			// Sum of the XP of the items animated so far; the stored XP itself only changes in
			// FuseToItem.
			long xpGain = 0L;
			foreach (AddFuseItemButton fuseButton in _fuseButtons)
			{
				// Empty slots are skipped.
				if (fuseButton.FuseItem == null)
				{
					continue;
				}
				GameObject flyingGo = fuseButton.IconOffset.gameObject;
				// The icon is moved out of its slot so it keeps flying after the slot fades and is
				// destroyed.
				flyingGo.transform.parent = FuseItemsContainer.transform;
				Vector3 positionTo = flyingGo.transform.InverseTransformPoint(XpLevelLabel.transform.position) + fuseButton.IconOffset.transform.localPosition;
				flyingGo.AddComponent<UIAnimationMoveAbsolute>().Setup(flyingGo.transform.localPosition, positionTo, 0.1f, 0.3f, Interpolators.EasingType.ExponentialOut).Play();
				flyingGo.AddComponent<UIAnimationScaleAbsolute>().Setup(1.25f, 1f, 0.1f, 0.3f, Interpolators.EasingType.CircularOut).Play();
				flyingGo.AddComponent<UIAnimationAlpha>().Setup(0f, 1f, 0f, 0.15f, Interpolators.EasingType.Linear).Play();
				UIAnimation.UIAnimation final = flyingGo.AddComponent<UIAnimationAlpha>().Setup(1f, 0f, 0f, 0.2f, Interpolators.EasingType.Linear).SetDelayBeforeStart(0.3f).Play();
				AddFuseItemButton button = fuseButton;
				fuseButton.gameObject.AddComponent<UIAnimationAlpha>().Setup(1f, 0f, 0f, 0.15f, Interpolators.EasingType.Linear).SetOnFinish(delegate
				{
					UnityEngine.Object.Destroy(button.gameObject);
				}).Play();
				// Waits for the flying icon's last fade before this item's XP is shown.
				while (final.isPlaying)
				{
					yield return new WaitForEndOfFrame();
				}
				UnityEngine.Object.Destroy(flyingGo);
				// The item's XP is shown in steps: the bar fills to one short of each level
				// threshold it crosses, then steps by 1 across it, then fills the rest.
				long xpNow = Env.play.rules.GetUpgradableLevelItemXP(_weapon, _weaponInventoryIndex) + xpGain;
				long xpEnd = xpNow + Env.play.rules.GetItemsFuseXp(_weapon, new List<FuseItemData> { fuseButton.FuseItem });
				SupportDroneWeaponLevelRef nextLevel = Env.play.rules.GetUpgradableLevelNext(Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(_weapon, xpNow));
				// With 90 XP, an item worth 30, a threshold at 100 and the next one at 250, gains
				// become 9, 1 and 20; an item that ends exactly on a threshold leaves a final gain
				// of 0, which gets the short step.
				List<long> gains = new List<long>();
				while (nextLevel != null && nextLevel.xp_req <= xpEnd)
				{
					gains.Add(nextLevel.xp_req - 1L - xpNow);
					gains.Add(1L);
					xpNow = nextLevel.xp_req;
					nextLevel = Env.play.rules.GetUpgradableLevelNext(nextLevel);
				}
				gains.Add(xpEnd - xpNow);
				foreach (long gain in gains)
				{
					// Fill steps longer than one XP take 0.2 s; the one-XP steps across a
					// threshold, and any zero step, take 0.03 s.
					float animLength = (gain > 1L) ? 0.2f : 0.03f;
					xpGain += gain;
					InitProgressBars(xpGain, animLength);
					yield return new WaitForSeconds(animLength);
					yield return new WaitForEndOfFrame();
				}
			}
			// The fuse is applied only now, with the currency flags the caller chose; Init with
			// one argument then swaps in an empty queue and redraws everything.
			Env.play.FuseToItem(_weapon, _weaponInventoryIndex, _fuseItems, hc, conversion);
			Init(_weapon, _weaponInventoryIndex);
			_isAnimating = false;
			Blocker.SetActive(false);
			ScreensManager.Instance.IsSwitchEnabled = true;
		}

		/// <summary>
		/// Called from the conversion dialog when the player accepts; the true flag reaches
		/// FuseToItem.
		/// </summary>
		private void BuyTcWithConversion()
		{
			StartCoroutine(FuseAnimationCoroutine(false, true));
		}

		/// <summary>
		/// Called directly or after the HC confirmation. When CanFuseItemsByRestriction returns
		/// true, the HC affordability check picks between the animation and the HC shortage dialog;
		/// otherwise TryShowRestrictionPopup runs.
		/// </summary>
		private void BuyHc()
		{
			bool restricted = Env.play.rules.CanFuseItemsByRestriction(_weapon, _weaponInventoryIndex, _fuseItems);
			if (restricted)
			{
				bool hasEnough = Env.play.rules.CanFuseItems(_weapon, _weaponInventoryIndex, _fuseItems, true);
				if (hasEnough)
				{
					StartCoroutine(FuseAnimationCoroutine(true, false));
				}
				else
				{
					Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
				}
			}
			else
			{
				TryShowRestrictionPopup();
			}
		}

		/// <summary>
		/// Only the slots, prices and buttons are rebuilt; the bars are left as they are.
		/// </summary>
		private void Refresh()
		{
			InitFuseStats();
		}

		/// <summary>
		/// visible switches the whole GameObject; active sets alpha to 0.3 and turns off the
		/// collider. Every call here leaves active at true.
		/// </summary>
		private void SetupButton(UIWidget button, bool visible, bool active = true)
		{
			button.alpha = ((!active) ? 0.3f : 1f);
			button.collider.enabled = active;
			button.gameObject.SetActive(visible);
		}

		/// <summary>
		/// The dialog appears only when the restriction check fails; its upgrade button opens
		/// SupportDroneScreen, and the continue button has an empty handler.
		/// </summary>
		private void TryShowRestrictionPopup()
		{
			if (!Env.play.rules.CanFuseItemsByRestriction(_weapon, _weaponInventoryIndex, _fuseItems))
			{
				GirlStandardDialog.Create(Strings.GetString("TITLE_YOU_CANT_FUSE"), Strings.GetString("TEXT_YOU_CANT_LEVEL_UP_DRONE_WEAPON_BECAUSE_DRONE_POWER_BECAME_LOWER_THIS_WEAPON_POWER"), Strings.GetString("LID_UPGRADE"), delegate
				{
					ScreensManager.Instance.SwitchTo<SupportDroneScreen>(delegate(BaseScreen s)
					{
						(s as SupportDroneScreen).Init();
					});
				}, Strings.GetString("LID_CONTINUE"), delegate
				{
				});
			}
		}
	}
}
