/*
 * Shows one upgrade in an upgrade tree as a node with an icon, the value the upgrade adds, and a
 * countdown while a watchdog item is pending for it. Init reads the screen's info provider, fills
 * the icon and value, and either starts the timer or shows the stats. Update counts the timer down
 * in real time. When it reaches zero, TryFinishUpgrade checks again: it restarts the timer if the
 * watchdog item is still there, or otherwise plays the "complete" animations and ends in the
 * earned state. Unlocking plays the "unlock" animations and ends in the available state. Awake
 * prepares the selection animations, and SetSelection does nothing visible until they exist.
 */
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class UpgradeNodePlate : TreeNodePlate {
        public GameObject Normal;

        public UISpriteCustom Icon;
        public UISpriteCustom AvailableBack;
        public UISpriteCustom SelectedBack;
        public UISpriteCustom EarnedBack;
        public UISprite LockedBack;
        public LabelLocalization ValueLabel;

        public Material AtlasWithHighlight;
        public Material IconAtlas;
        public Material IconAtlasGrayScale;

        public GameObject StatsGroup;
        public GameObject TimerGroup;
        public UITimerLabel TimerLabel;

        public GameObject ContentGroup;

        protected UIAnimationAlpha _selectionAnim;
        protected UIAnimationScaleAbsolute _selectionAnimLooped;

        protected UIAnimationList _completeAnims = new UIAnimationList();
        protected UIAnimationList _unlockAnims = new UIAnimationList();

        protected float _timerBeforeUpgradeEnd;

        protected IUpgradableParameterInfoProvider _infoProvider;

        public static UpgradeNodePlate Create()
        {
            // Builds the plate from its prefab at this resource path.
            return Create<UpgradeNodePlate>("GUI/Menu/Prefabs/UpgradeNodePlate");
        }

        public override void Init(TreeNodesScreen parent, TreeNodeRef nodeRef) {
            // Set before base.Init, because base.Init calls the overridden SetState, which reads
            // _infoProvider.
            _infoProvider = ((UpgradesScreen)parent).infoProvider;
            base.Init(parent, nodeRef);
            AvailableBack.alpha = 1;
            SelectedBack.alpha = 1;
            EarnedBack.alpha = 1;
            LockedBack.alpha = 1;
            Selection.gameObject.SetActive(false);

            UpgradeRef upgradeRef = nodeRef as UpgradeRef;
            Icon.spriteName = _infoProvider.GetUpgradeParameterShortName(upgradeRef.parameter_id);
            Icon.ResizeToSpriteSize();

            double upgradeValue = upgradeRef.parameter_value;
			// The label shows only the increase over the parent upgrade; a value of 15 with a
			// parent at 10 shows 5. With no parent, the full value is shown.
			UpgradeRef upgradeParent = upgradeRef is BaseUpgradeRef ? (UpgradeRef)InventoryUtils.GetBaseUpgradeParent(upgradeRef as BaseUpgradeRef) : InventoryUtils.GetWeaponUpgradeParent(upgradeRef as WeaponUpgradeRef);
            if (upgradeParent != null) {
                upgradeValue -= upgradeParent.parameter_value;
            }
            ValueLabel.nonLocalizedText = UIUtil.ToShortStringEx(upgradeValue);

            _timerBeforeUpgradeEnd = 0;
            StoreItemRef storeItem = Env.play.rules.GetStoreItemOf(_ref.id);
            WatchdogItem watchdogItem = _infoProvider.GetWatchdogItem(storeItem, (UpgradeRef)_ref);
            // A pending watchdog item means the upgrade is still in progress, so the stats are
            // hidden and the remaining seconds drive the timer.
            if (watchdogItem != null) {
				StatsGroup.SetActive(false);
				ValueLabel.gameObject.SetActive(false);
                StartUpgradeTimer(Env.watchdog.GetSecondsToEndWatchdog(watchdogItem.Id));
            }
            else {
                _timerBeforeUpgradeEnd = 0;
                TimerGroup.SetActive(false);
                StatsGroup.SetActive(true);
                ValueLabel.gameObject.SetActive(true);
            }
        }

        public override void SetSelection(bool selected)
	    {
            Selected = selected;
            // Selected is always recorded. The fade runs only after Awake has created
            // _selectionAnim and while no completion animation is playing; PlayEarned's callback
            // later re-applies the flag.
            if (_selectionAnim != null && !_completeAnims.IsPlaying())
            {
                if (selected)
                {
                    Selection.gameObject.SetActive(true);
                    _selectionAnimLooped.Play();
                    _selectionAnim.Setup(0, 1, 0, 0.1f, Interpolators.EasingType.Linear).ForcePlay();
                }
                else
                {
                    _selectionAnimLooped.Stop();
                    _selectionAnim
                        .Setup(1, 0, 0, 0.1f, Interpolators.EasingType.Linear)
                        .ForcePlay(() => Selection.gameObject.SetActive(false));
                }
            }
        }

        public override void SetState(TreeNodePlateState state) {
            StoreItemRef storeItem = Env.play.rules.GetStoreItemOf(_ref.id);
            // A null provider, such as before Init, counts as having no watchdog item.
            WatchdogItem watchdogItem =  _infoProvider == null ? null : _infoProvider.GetWatchdogItem(storeItem, _ref as UpgradeRef);

            State = state;
            Locked.SetActive(State == TreeNodePlateState.LOCKED);
            // While a watchdog item is pending, the available look stays on and the earned look
            // stays off, even if the state is EARNED. Locked nodes get the grayscale icon
            // material.
            Available.SetActive(State == TreeNodePlateState.AVAILABLE || watchdogItem != null);
            Earned.SetActive(State == TreeNodePlateState.EARNED && watchdogItem == null);
            Icon.overrideMaterial = state == TreeNodePlateState.LOCKED ? IconAtlasGrayScale : IconAtlas;
        }

        public override void PlayEarnedAnimation() {
            TryFinishUpgrade();
        }

        public override void PlayUnlockedAnimation() {
            Locked.gameObject.SetActive(true);
            Available.gameObject.SetActive(true);
            _selectionAnim.Stop();
            // The callback on the longest animation is cleared before restarting and set again
            // afterwards, so the state change is tied to this run's finish.
            _unlockAnims.GetLongest().onFinish = null;
            _unlockAnims.ForcePlay();
            _unlockAnims.GetLongest().onFinish = () => {
                SetState(TreeNodePlateState.AVAILABLE);
                SetSelection(Selected);
            };
        }

        private void TryFinishUpgrade() {
            StoreItemRef storeItem = Env.play.rules.GetStoreItemOf(_ref.id);
            WatchdogItem watchdogItem = _infoProvider == null ? null : _infoProvider.GetWatchdogItem(storeItem, _ref as UpgradeRef);
            if (watchdogItem != null) {
                StatsGroup.SetActive(false);
                ValueLabel.gameObject.SetActive(false);
                StartUpgradeTimer(Env.watchdog.GetSecondsToEndWatchdog(watchdogItem.Id));
            }
            else {
                StatsGroup.SetActive(true);
                ValueLabel.gameObject.SetActive(true);
                PlayEarned();
            }
        }

        protected virtual void StartUpgradeTimer(float seconds) {
            // Forces the available look, and shows hours in the label only when more than 3600
            // seconds remain.
            SetState(TreeNodePlateState.AVAILABLE);
            TimerLabel.Hours = seconds > 3600;
            TimerGroup.SetActive(true);
            _timerBeforeUpgradeEnd = seconds;
            // The label gets whole seconds; 12.7 shows as 12.
            TimerLabel.UpdateTimer((int) _timerBeforeUpgradeEnd);
        }
    
        private void PlayEarned() {
			_timerBeforeUpgradeEnd = 0;
			// The timer is zeroed first so the selection is applied to the normal highlight before
			// the completion animations block SetSelection.
			SetSelection(Selected);
            
			Available.gameObject.SetActive(true);
			Earned.gameObject.SetActive(true);
			TimerGroup.SetActive(false);

			_selectionAnim.Stop();
            _completeAnims.GetLongest().onFinish = null;
            _completeAnims.ForcePlay();
			// When the completion animation ends, the state becomes EARNED. The selection is
			// re-applied only if the node is no longer selected, which fades out a highlight left
			// over from the animation.
			_completeAnims.GetLongest().onFinish = () => {
                SetState(TreeNodePlateState.EARNED);
                if (!Selected) {
                    SetSelection(Selected);
                }
            };
        }
    
        protected virtual void Awake()
        {
            AvailableBack.overrideMaterial = AtlasWithHighlight;
            SelectedBack.overrideMaterial = AtlasWithHighlight;
            EarnedBack.overrideMaterial = AtlasWithHighlight;
        
            _selectionAnim = Selection.gameObject.AddComponent<UIAnimationAlpha>();
            _selectionAnimLooped = ContentGroup.AddComponent<UIAnimationScaleAbsolute>();
            // Sets up an endless scale pulse of ContentGroup up to 1.03 while the node is
            // selected.
            _selectionAnimLooped.Setup(1, 1.03f, 0, 1, Interpolators.EasingType.SinusoidalInOut);
            _selectionAnimLooped.SetLoopParameters(true, true);

            // Gathers the child animations tagged "complete" and "unlock" for the earned and
            // unlock sequences.
            _completeAnims.PopulateFrom(this.gameObject, true, (a) => a.id == "complete");
            _unlockAnims.PopulateFrom(this.gameObject, true, (a) => a.id == "unlock");
        }

        protected override void Update()
        {
            base.Update();
            if (_timerBeforeUpgradeEnd > 0)
            {
                // Uses Env.realTime.Delta to count down, then checks again with the watchdog when
                // the value crosses zero.
                _timerBeforeUpgradeEnd -= Env.realTime.Delta;
                if (_timerBeforeUpgradeEnd <= 0)
                {
                    TryFinishUpgrade();
                }
                else
                {
                    TimerLabel.UpdateTimer((int) _timerBeforeUpgradeEnd);
                }
            }
        }
    }
}
