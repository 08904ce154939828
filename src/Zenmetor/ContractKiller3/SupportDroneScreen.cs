/*
 * Runs the support drone screen. It shows the drone model with its equipped weapons, previews XP,
 * health and power for the fuse items selected, and offers fusing for TC or HC. Init reads the
 * current drone ref and the selection, then builds stats, progress bars, the fuse plates and the
 * weapon-slot plates in that order. Purchases go through restriction and currency checks, then
 * FuseAnimationCoroutine. The coroutine flies each item's icon to the XP label, steps the XP bar
 * across level boundaries, commits the fuse and calls Init again with an empty selection. While
 * the screen is active, currency, IAP and override messages rebuild the fuse controls and the slot
 * plates.
 */
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneScreen : BaseScreen,
            IPurchaisingScreen,
            Message.ISubscriber,
            MessageCountableAmountChanged.ISubscriber,
            MessageIAPPurchaised.ISubscriber,
            MessageOverrideChanged.ISubscriber
    {
        public override string TopPanelTitle { get { return "LID_SUPPORT_DRONE_SCREEN_TITLE"; } }
        public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }

        public GameObject TopLeftBlock;

        public LabelLocalization ItemName;
        public LabelLocalization PowerLabel;
        public LabelLocalization MaxPowerLabel;
        public Transform PowerArrow;

        public UIGrid SlotsContainer;

        public StoreScreenModelRotator ModelRotator;

        public UIWidget FuseButton;
        public UIGrid FuseItemsContainer;
        public GameObject BuyBlock;
        public UIWidget BuyButtonTC;
        public LabelLocalization BuyButtonTCLabel;
        public UIWidget BuyButtonHC;
        public LabelLocalization BuyButtonHCLabel;

        public UITwoValuesSlider HealthProgressBar;
        public LabelLocalization HealthLabel;
        public Transform HealthArrow;

        public UITwoValuesSlider XpProgressBar;
        public LabelLocalization XpLevelLabel;
        public LabelLocalization XpProgressBarLabel;
        public LabelLocalization XpLevelMaxLabel;
        public Transform XpArrow;

        public Color ParamYellowColor;
        public Color ParamOrangeColor;
        public Color DefaultPowerColor;
        public Color UpgradedPowerColor;
        public Color DefaultNumberColor;

        private const float SLOT_SPACING_X = 0;

        private const int FUSE_PLATES_COUNT = 4;

        /// <summary>
        /// Rebuilt by InitFuseStats and walked by FuseAnimationCoroutine to animate each selected
        /// item.
        /// </summary>
        private List<AddFuseItemButton> _fuseButtons = new List<AddFuseItemButton>();

        /// <summary>
        /// Shown while the fuse animation runs, together with disabling screen switches.
        /// </summary>
        public GameObject Blocker;

        /// <summary>
        /// The open handler runs only on the next info press and is then cleared; the close handler
        /// is handed to every dialog opened.
        /// </summary>
        private System.Action _oneTimeInfoOpenHandler;
        private System.Action _oneTimeInfoCloseHandler;

        private bool _isAnimating;
        private SupportDroneRef _supportDroneRef;
        /// <summary>
        /// The items currently chosen for fusing; Init() resets it to an empty list.
        /// </summary>
        private List<FuseItemData> _fuseItems;

        protected override void OnActivate()
        {
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);

            // Reports a store launch to the playhaven service each time the screen activates.
            Env.playhaven.StoreLaunch();
        }

        protected override void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void Init()
        {
            Init(new List<FuseItemData>());
        }

        public void Init(List<FuseItemData> fuseItems)
        {
            _fuseItems = fuseItems;
            _supportDroneRef = Env.play.rules.GetCurrentSupportDroneRef();
            // XP the selected items would add, used as the preview gain on the progress bars.
            var gain = Env.play.rules.GetItemsFuseXp(_supportDroneRef, _fuseItems);

            InitStats();
            InitProgressBars(gain);
            InitFuseStats();
            RefreshSlots();

            // necessary adjustments to fix incorrect transparency rendering on specific models
            if (SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2"))
            {
                // The short-name Find only gates the branch; the full path locates the object
                // under this screen's clone. Its local z is then set to 1, keeping x and y.
                GameObject StoreBackgroundObject2 = GameObject.Find("SupportDroneScreen(Clone)/Background/StoreBackground2");
				if(null != StoreBackgroundObject2)
				{
					Debug.Log("TKW: SupportDroneWeaponScreen StoreBackground2 found, changing z-position");
					StoreBackgroundObject2.transform.localPosition = new Vector3(StoreBackgroundObject2.transform.localPosition.x, StoreBackgroundObject2.transform.localPosition.y, 1.0f);
				}
            }

        }

        public void OnFuse()
        {
            // Opens the item picker with the drone ref, index 0 and the current selection, so
            // picks made there can come back through Init.
            ScreensManager.Instance.SwitchTo<FuseItemsScreen>(screen =>
                (screen as FuseItemsScreen).Init(_supportDroneRef, 0, _fuseItems)
            );
        }

        public void OnBuyForHC()
        {
            // A confirmation dialog is shown first when the player setting asks for it; BuyHc runs
            // only on OK.
            if (Env.play.NeedHcConfirmDialog(CountableItemType.hc))
            {
                StandardDialog.CreateOKCancel(
                        Strings.GetString("LID_HC_CONFIRM_TITLE"),
                        Strings.GetString("LID_HC_CONFIRM_TEXT"),
                        () => BuyHc());
            }
            else
            {
                BuyHc();
            }
        }

        public void OnBuyForTC()
        {
            // A fuse that is already affordable and allowed starts at once. Otherwise the code
            // finds out why it failed: too little TC, or, when TC is enough, a restriction.
            if (Env.play.rules.CanFuseItems(_supportDroneRef, -1, _fuseItems, false))
            {
                StartCoroutine(FuseAnimationCoroutine(hc: false, conversion: false));
            }
            else
            {
                var price = Env.play.rules.GetItemsFusePriceForLevelUp(_supportDroneRef, -1, _fuseItems, false);
                var enough = Env.play.rules.HasEnoughCurrency(CountableItemType.tc, price);
                if (!enough)
                {
                    const CountableItemType countableType = CountableItemType.tc;
                    var lack = Env.play.rules.GetLackOfCurrency(countableType, price);
                    // A TC shortfall can be covered with HC; the HC price is derived from the
                    // lacking amount and the drone's tier coefficient.
                    if (Env.play.rules.IsConversionToHCAvailable(countableType, lack))
                    {
                        var tierCoeff = Env.play.GetTierCoeffForItemFuse(_supportDroneRef);
                        var hcPrice = Env.play.rules.GetConvertedHCPrice(countableType, tierCoeff, lack);

                        Env.play.ShowCurrencyConvertDialog(countableType, lack, hcPrice, true, ok =>
                        {
                            // A declined conversion is reported as a failed buy.
                            if (ok) { new System.Action(BuyTcWithConversion).InvokeEvent(); }
                            else { GameMessenger.Get<MessageBuyOperationFailed>().Send(); }
                        });
                    }
                    else
                    {
                        GameMessenger.Get<MessageBuyOperationFailed>().Send();

                        Env.play.ShowInsufficiencyOf(countableType, true);
                    }
                }
                else
                {
                    TryShowRestrictionPopup();
                }
            }
        }

        /// <summary>
        /// The three message handlers rebuild only the fuse controls and the slots; stats and
        /// progress bars keep their values.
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

        public void OnInfoButtonPressed()
        {
            if (_oneTimeInfoOpenHandler != null)
            {
                _oneTimeInfoOpenHandler();
                _oneTimeInfoOpenHandler = null;
            }

            var dialog = SupportDroneHelpDialog.Create();
            dialog.SetOneTimeButtonHandler(_oneTimeInfoCloseHandler);
            _oneTimeInfoOpenHandler = null;
        }

        public void SetOneTimeInfoHandlers(System.Action onOpenHandler, System.Action onCloseHandler)
        {
            _oneTimeInfoOpenHandler = onOpenHandler;
            _oneTimeInfoCloseHandler = onCloseHandler;
        }

        private IEnumerator Start()
        {
            RefreshSlots();
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator FuseAnimationCoroutine(bool hc, bool conversion)
        {
            // Guards against a second fuse starting while one is animating.
            if (_isAnimating)
            {
                yield break;               
            }

            _isAnimating = true;
            Blocker.SetActive(true);
            ScreensManager.Instance.IsSwitchEnabled = false;
            
            // Shows the bars with zero gain and no animation, so the steps below start from the
            // real current XP.
            InitProgressBars(gain: 0l, animDuration: 0f);
            yield return new WaitForSeconds(0.3f);

            var xpGain = 0l;
            foreach (var fuseButton in _fuseButtons)
            {
                if (fuseButton.FuseItem != null)
                {
                    if (fuseButton != null)
                    {
                        var flyingGo = fuseButton.IconOffset.gameObject;
                        // Reparented to the container so the icon survives when its button is
                        // destroyed below.
                        flyingGo.transform.parent = FuseItemsContainer.transform;
                        var positionTo = flyingGo.transform.InverseTransformPoint(XpLevelLabel.transform.position) +
                            fuseButton.IconOffset.transform.localPosition;
                        // The icon moves toward the XP level label, scaling from 1.25 to 1, fading
                        // in, then fading out after 0.3 seconds.
                        flyingGo.AddComponent<UIAnimationMoveAbsolute>().Setup(
                            flyingGo.transform.localPosition,
                            positionTo, 0.1f, .3f, Zenmetor.UIAnimation.Interpolators.EasingType.ExponentialOut).Play();
                        flyingGo.AddComponent<UIAnimationScaleAbsolute>().Setup(1.25f, 1, 0.1f, .3f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).Play();
                        flyingGo.AddComponent<UIAnimationAlpha>().Setup(0f, 1, 0f, .15f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play();
                        var final = flyingGo.AddComponent<UIAnimationAlpha>().Setup(1, 0, 0f, .2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear)
                            .SetDelayBeforeStart(0.3f).Play();
                        // The button fades and destroys itself when its fade finishes.
                        fuseButton.gameObject.AddComponent<UIAnimationAlpha>().Setup(
                            1, 0f, 0.0f, .15f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear)
                            .SetDelayBeforeStart(0f)
                            .SetOnFinish(() => Destroy(fuseButton.gameObject)).Play();
                        // Waits for the icon's last fade, so items fly one after another.
                        while (final.isPlaying)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        Destroy(flyingGo);
                    }

                    // xpGain carries the XP already shown for earlier items, so each item's steps
                    // start where the previous item's ended.
                    var xpNow = Env.play.rules.GetUpgradableLevelItemXP(_supportDroneRef, 0) + xpGain;
                    var currentViewLevel =
                        Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, xpNow);

                    var endXpGain = xpNow + Env.play.rules.GetItemsFuseXp(_supportDroneRef,
                        new List<FuseItemData> { fuseButton.FuseItem });

                    var endViewLevel =
                        Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, endXpGain);

                    // Past the last level, the max level stands in as the end level.
                    if (endViewLevel == null)
                    {
                        endViewLevel = Env.play.GetDroneLevelMax();
                    }

                    var gainIterations = new List<long>();
                    // Each level crossed is split into a step to one below its xp_req and a step
                    // of 1. With xpNow 90, one crossing at xp_req 100 and endXpGain 130, the steps
                    // are 9, 1 and 30.
                    if (endViewLevel.level > currentViewLevel.level)
                    {
                        var nextViewLevel = Env.play.rules.GetUpgradableLevelNext(currentViewLevel);
                        while (!ReferenceEquals(nextViewLevel, endViewLevel))
                        {
                            var gain = nextViewLevel.xp_req - 1 - xpNow;
                            gainIterations.Add(gain);
                            xpNow = xpNow + gain;
                            gainIterations.Add(1);
                            ++xpNow;

                            nextViewLevel = Env.play.rules.GetUpgradableLevelNext(nextViewLevel);
                        }

                        if (ReferenceEquals(nextViewLevel, endViewLevel))
                        {
                            var gain = nextViewLevel.xp_req - 1 - xpNow;
                            gainIterations.Add(gain);
                            xpNow = xpNow + gain;
                            gainIterations.Add(1);
                            ++xpNow;
                        }

                        // Adds whatever XP is left after the last threshold crossed.
                        if (endXpGain > xpNow)
                        {
                            gainIterations.Add(endXpGain - xpNow);
                        }
                    }
                    else
                    {
                        gainIterations.Add(endXpGain - xpNow);
                    }

                    foreach (var gain in gainIterations)
                    {
                        // Steps of 1 (the level crossings) animate in 0.03 seconds; larger steps
                        // take 0.2 seconds.
                        var progressbarnimLength = gain <= 1 ? 0.03f : 0.2f;
                        xpGain = xpGain + gain;
                        InitProgressBars(xpGain, progressbarnimLength);
                        yield return new WaitForSeconds(progressbarnimLength);
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            // The fuse is committed only after every animation, with the hc and conversion flags
            // chosen by the buy path.
            Env.play.FuseToItem(_supportDroneRef, -1, _fuseItems, hc, conversion);

            // Reinitializes with an empty selection, so the screen shows the fused state.
            Init();
            _isAnimating = false;

            Blocker.SetActive(false);
            ScreensManager.Instance.IsSwitchEnabled = true;
        }

        private void BuyTcWithConversion()
        {
            StartCoroutine(FuseAnimationCoroutine(hc: false, conversion: true));
        }

        private void InitStats()
        {
            ItemName.nonLocalizedText = Strings.GetString("LID_SUPPORT_DRONE");

            // The max-power label always shows the top drone level's power.
            var powerMax = Env.play.GetDroneLevelMax().power;
            MaxPowerLabel.nonLocalizedText = powerMax.ToShortString();

            if (_supportDroneRef != null)
            {
                // InitDroneWeapons runs on the new model before its parts move under the rotator's
                // pivots.
                ModelRotator.Init(_supportDroneRef.prefab_store, InitDroneWeapons);
            }
            else
            {
                ModelRotator.Clear();
            }
        }

        private void InitDroneWeapons(GameObject modelGO)
        {
            var model = modelGO.GetComponent<StoreSupportDroneModel>();
            if (model != null)
            {
                var weapons = new List<SupportDroneWeaponRef>();
                var lvls = new List<SupportDroneWeaponLevelRef>();

                Env.play.rules.GetEquippedSupportDroneWeaponsData().ForEach(weap =>
                { 
                    var weaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(weap.Id);
                    weapons.Add(weaponRef);
                    lvls.Add(Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(weaponRef, weap.Inventory_index));
                });

                foreach (var weapon in weapons)
                {
                    GameObject weaponGameObject = Utils.LoadAndInstantiate(weapon.prefab_player);

                    // Each equipped weapon's type must appear in model.WeaponTypes, because the
                    // index found here selects the slot in WeaponSlots.
                    int slotIndex = model.WeaponTypes.FindIndex(wepType => wepType == weapon.weapon_type);
                    weaponGameObject.transform.localPosition = Vector3.zero;
                    weaponGameObject.transform.localRotation = Quaternion.identity;

                    weaponGameObject.PlaceUnderAndApplyLayer(model.WeaponSlots[slotIndex]);
                }
            }
        }

        private void InitProgressBars(long gain, float animDuration = 0f)
        {
            var currentLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(_supportDroneRef);
            var currentXp = Env.play.rules.GetUpgradableLevelItemXP(_supportDroneRef);

            // The bars show the level reached by current XP plus gain; prevLevel is the level just
            // below viewLevel's threshold.
            var viewLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, currentXp + gain);
            var nextLevel = Env.play.rules.GetUpgradableLevelNext<SupportDroneLevelRef>(viewLevel);
            var prevLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(_supportDroneRef, viewLevel.xp_req - 1);

            var maxLevel = Env.play.GetDroneLevelMax();

            var xpClamped = Utils.LongClamp(currentXp + gain, 0, maxLevel.xp_req);
            var isAnimating = animDuration > 0f;
            // With viewLevel xp_req 100, next 250, currentXp 120 and gain 50, the bar span is 150,
            // xpCurrent 70 and xpPrevious 20, giving values 0.467 and 0.133. At the top level (no
            // nextLevel) the span is measured back to prevLevel and the bar reads full.
            var xpProgressBarMax = nextLevel == null ? viewLevel.xp_req - prevLevel.xp_req : nextLevel.xp_req - viewLevel.xp_req;
            // A gain that crosses into a new level puts the previous marker at 0, because
            // currentXp lies below that level's xp_req.
            var xpPrevious = nextLevel == null ? ((isAnimating || gain <= 0) ? xpProgressBarMax : 0) : Utils.LongMax(currentXp - viewLevel.xp_req, 0);
            var xpCurrent = nextLevel == null ? xpProgressBarMax : xpClamped - viewLevel.xp_req;

            var isLevelChanged = viewLevel.level != currentLevel.level;
            XpLevelLabel.nonLocalizedText = viewLevel.level.ToString();
            XpLevelLabel.label.color = isLevelChanged ? ParamYellowColor : DefaultNumberColor;
            XpLevelMaxLabel.nonLocalizedText = "/" + maxLevel.level;
            XpArrow.gameObject.SetActive(isLevelChanged);
            // The arrow points up (90) for a level gain and down (-90) otherwise.
            XpArrow.localEulerAngles = new Vector3(0, 0, viewLevel.level > currentLevel.level ? 90 : -90);

            XpProgressBarLabel.nonLocalizedText = xpCurrent.ToShortString() + "/" + xpProgressBarMax.ToShortString();
            var xp1 = (float)xpCurrent / xpProgressBarMax;
            var xp2 = (float)xpPrevious / xpProgressBarMax;

            XpProgressBar.value1 = xp1;
            XpProgressBar.twoValuesEnabled = !isAnimating;
            // When animating, the single-value mode is used and UIAnimationPresets animates the
            // bar over animDuration.
            if (isAnimating)
            {
                UIAnimationPresets.SetValue2AndAnimate(XpProgressBar, xp1, 0, animDuration);
            }
            else
            {
                XpProgressBar.value2 = xp2;
            }

            var hp1 = currentLevel.health;
            var hp2 = viewLevel.health;
            var healthChanged = Mathf.Abs(hp2 - hp1) > 0.01f;
            var healthMax = maxLevel.health;

            HealthLabel.nonLocalizedText = ((long)hp2).ToShortString();
            HealthLabel.label.color = healthChanged ? ParamYellowColor : DefaultNumberColor;
            HealthArrow.gameObject.SetActive(healthChanged);
            HealthArrow.localEulerAngles = new Vector3(0, 0, hp2 > hp1 ? 90 : -90);

            // value1 is the preview level's health and value2 the current level's health, both as
            // fractions of max-level health.
            var health1 = hp2 / healthMax;
            var health2 = hp1 / healthMax;

            HealthProgressBar.value1 = health1;
            HealthProgressBar.twoValuesEnabled = !isAnimating;
            if (isAnimating)
            {
                UIAnimationPresets.SetValue2AndAnimate(HealthProgressBar, health1, 0, animDuration);
            }
            else
            {
                HealthProgressBar.value2 = health2;
            }
            var powerChanged = isLevelChanged;

            // Power turns yellow on a level change; otherwise the color shows whether the drone is
            // upgraded.
            PowerLabel.label.color = powerChanged ? ParamYellowColor : (Env.play.IsDroneUpgraded(_supportDroneRef) ? UpgradedPowerColor : DefaultPowerColor);
            PowerLabel.nonLocalizedText = viewLevel.power.ToShortString();
            PowerArrow.gameObject.SetActive(powerChanged);
            PowerArrow.localEulerAngles = new Vector3(0, 0, viewLevel.level > currentLevel.level ? 90 : -90);
        }

        private void InitFuseStats()
        {
            var currentLevel = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(_supportDroneRef);
            var maxLevel = Env.play.GetDroneLevelMax();
            // Max level is detected by reference identity with the max level ref.
            var isMaxLevel = ReferenceEquals(currentLevel, maxLevel);

            FuseItemsContainer.transform.DestroyChildren();
            _fuseButtons.Clear();
            if (!isMaxLevel)
            {
                // Always four plates; plates beyond the selection get null and act as empty slots,
                // each opening the picker.
                for (var i = 0; i < FUSE_PLATES_COUNT; ++i)
                {
                    var fuseButton = AddFuseItemButton.Create(FuseItemsContainer.transform);
                    fuseButton.Init(i >= _fuseItems.Count ? null : _fuseItems[i], OnFuse);
                    _fuseButtons.Add(fuseButton);
                }

                FuseItemsContainer.Reposition();
            }

            // With items selected, the fuse button stays active but hidden, and both price buttons
            // show the level-up prices for HC and TC.
            if (_fuseItems.Count > 0 && !isMaxLevel)
            {
                var ruby = Env.play.rules.GetItemsFusePriceForLevelUp(_supportDroneRef, -1, _fuseItems, true);
                var gold = Env.play.rules.GetItemsFusePriceForLevelUp(_supportDroneRef, -1, _fuseItems, false);
                BuyButtonHCLabel.nonLocalizedText = ruby.ToShortString();
                BuyButtonTCLabel.nonLocalizedText = gold.ToShortString();

                BuyBlock.SetActive(true);

                SetupButton(FuseButton, visible: false, active: true);
                SetupButton(BuyButtonHC, active: true, visible: true);
                SetupButton(BuyButtonTC, active: true, visible: true);
            }
            else
            {
                BuyBlock.SetActive(false);
                // With no selection, only the fuse button shows, and it is hidden at max level.
                SetupButton(FuseButton, visible: !isMaxLevel, active: true);
            }
        }

        private void BuyHc()
        {
            // The restriction is checked before HC affordability, so a restricted fuse shows the
            // popup rather than an insufficiency prompt.
            var canByRestriction = Env.play.rules.CanFuseItemsByRestriction(_supportDroneRef, -1, _fuseItems);
            if (canByRestriction)
            {
                var canFuse = Env.play.rules.CanFuseItems(_supportDroneRef, -1, _fuseItems, true);
                if (canFuse)
                {
                    StartCoroutine(FuseAnimationCoroutine(hc: true, conversion: false));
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

        private void SetupButton(UIWidget button, bool visible, bool active = true)
        {
            // Inactive buttons are dimmed to 30% alpha and lose their collider; visible toggles
            // the whole object.
            button.alpha = active ? 1f : 0.3f;
            button.collider.enabled = active;
            button.gameObject.SetActive(visible);
        }

        private void Refresh()
        {
            InitFuseStats();
            RefreshSlots();
        }

        private void RefreshSlots()
        {
            // Rebuilds one plate per slot ref on every refresh.
            SlotsContainer.transform.DestroyChildren();
            var allSlots = Env.play.reference.GetAll<SupportDroneWeaponSlotRef>();

            foreach (var slot in allSlots)
            {
                var plate = SupportDroneWeaponPlate.Create();
                plate.gameObject.PlaceUnderAndApplyLayer(SlotsContainer.transform);
                plate.Init(slot);
            }

            // Found during compatibility testing
            SlotsContainer.cellWidth = UIUtil.ScreenWidth() / allSlots.Count();

            SlotsContainer.Reposition();
        }

        private void TryShowRestrictionPopup()
        {
            var canFuse = Env.play.rules.CanFuseItemsByRestriction(_supportDroneRef, -1, _fuseItems);
            // The popup appears only when the restriction blocks fusing. Its first button opens
            // the campaign screen without animation, and the second has an empty handler.
            if (!canFuse)
            {
                var title = Strings.GetString("TITLE_YOU_CANT_FUSE");
                var text = Strings.GetString("TEXT_YOU_CANT_LEVEL_UP_DRONE_BECAUSE_YOU_LEVEL_BECAME_LOWER_DRONE_LEVEL");
                var buttonText1 = Strings.GetString("LID_CAMPAIGN");
                var buttonHandler1 = new System.Action(() => ScreensManager.Instance.SwitchTo<PVECampaignScreen>(dontAnimate: true));
                var buttonText2 = Strings.GetString("LID_CONTINUE");
                var buttonHandler2 = new System.Action(() => { });
                GirlStandardDialog.Create(title, text,
                    buttonText1, buttonHandler1,
                    buttonText2, buttonHandler2);
            }
        }
    }
}
