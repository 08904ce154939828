/*
 * Builds and runs a modal level-up dialog whose prefab is picked by the equipped body skin. The
 * static Create method chooses and instantiates the prefab, assigns fonts, and fills in the old
 * and new level numbers. It also lays out the currency reward plates and the health bonus line,
 * logs a navigation event, stores the continue callback and calls Init. Unity later runs the Start
 * coroutine, which plays the level-up animation and sound and shows RewardsBlock only when the
 * longest animation ends. OnContinueTapped closes the dialog and then invokes the stored callback.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LevelUpDialog : ModalDialogContent
    {
        private const string CUTSCENE_TAG = "level_up";

        private const string FONTPROVIDER_PATH = "GUI/Common/Fonts/FontProvider";

        public LabelLocalization LevelPrevLabel;

        public LabelLocalization LevelNewLabel;

        public GameObject RewardsBlock;

        public RewardPlate RewardSc;

        public RewardPlate RewardTc;

        public RewardPlate RewardHc;

        public UIAnimationAutoPlay LevelUpAnimation;

        /// <summary>
        /// Slot lists for one, two and three visible reward plates. Plates fill slots from index 0
        /// in the order Sc, Tc, Hc, so each list needs at least as many entries as the plates it
        /// serves.
        /// </summary>
        public List<Transform> OneRewardPlatesPositions = new List<Transform>();

        public List<Transform> TwoRewardPlatesPositions = new List<Transform>();

        public List<Transform> ThreeRewardPlatesPositions = new List<Transform>();

        public LabelLocalization HealthRewardText;

        public string levelUpSoundId = "level_up";

        /// <summary>
        /// Set by Create and cleared by OnContinueTapped after it is invoked.
        /// </summary>
        private Action _onContinue;

        public static LevelUpDialog Create(int level, RewardRef reward, Action onContinue)
        {
            PlayerBodySkinRef equippedBodySkin = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
            // The skin's cutscene entry whose type_tag equals CUTSCENE_TAG supplies the settings
            // tag used to look up candidate dialog prefabs.
            string cutsceneTag = equippedBodySkin.cutscenesMap.Find((PlayerBodySkinRef.CutsceneSettings cs) => string.Equals(cs.type_tag, CUTSCENE_TAG)).settings_tag;
            // One asset is picked at random from those available for the tag, so repeated
            // level-ups can show different dialog prefabs.
            OptionalAssetRef opt = Env.play.GetAvailableOptionalAssetsByTag(cutsceneTag).GetRandom();
            string path = opt.path;

            var instance = ModalDialog.CreateFrom(path) as LevelUpDialog;
            var fontProvider = Utils.Load(FONTPROVIDER_PATH) as FontProvider;
            // The true argument includes inactive children, so labels under hidden reward plates
            // also get the font provider and are refreshed.
            foreach(var text in instance.GetComponentsInChildren<LabelLocalization>(true))
            {
                text.fontProvider = fontProvider;
                text.HandleLocaleChanged(string.Empty);
            }

            // For level 5 the labels read "4" and "5".
            instance.LevelPrevLabel.nonLocalizedText = (level - 1).ToString();
            instance.LevelNewLabel.nonLocalizedText = level.ToString();

            // Counts the non-zero currencies to choose a slot layout. For example, sc = 100, tc =
            // 0 and hc = 5 gives 2, so TwoRewardPlatesPositions is used with Sc in slot 0 and Hc
            // in slot 1, while Tc is hidden.
            int rewardsCount = 0;
            if (reward.sc > 0) rewardsCount++;
            if (reward.hc > 0) rewardsCount++;
            if (reward.tc > 0) rewardsCount++;

            if (rewardsCount > 0)
            {
                List<Transform> positions = null;
                switch (rewardsCount)
                {
                    case 1:
                        positions = instance.OneRewardPlatesPositions;
                        break;
                    case 2:
                        positions = instance.TwoRewardPlatesPositions;
                        break;
                    case 3:
                        positions = instance.ThreeRewardPlatesPositions;
                        break;
                }
                int i = 0;
                if (reward.sc > 0)
                {
                    instance.RewardSc.rewardAmountLabel.nonLocalizedText = UIUtil.ToShortString(reward.sc);
                    Utils.PlaceUnder(instance.RewardSc.gameObject, positions[i]);
                    instance.RewardSc.gameObject.SetActive(true);
                    i++;
                }
                else
                {
                    instance.RewardSc.gameObject.SetActive(false);
                }

                if (reward.tc > 0)
                {
                    instance.RewardTc.rewardAmountLabel.nonLocalizedText = UIUtil.ToShortString(reward.tc);
                    Utils.PlaceUnder(instance.RewardTc.gameObject, positions[i]);
                    instance.RewardTc.gameObject.SetActive(true);
                    i++;
                }
                else
                {
                    instance.RewardTc.gameObject.SetActive(false);
                }

                if (reward.hc > 0)
                {
                    instance.RewardHc.rewardAmountLabel.nonLocalizedText = UIUtil.ToShortString(reward.hc);
                    Utils.PlaceUnder(instance.RewardHc.gameObject, positions[i]);
                    instance.RewardHc.gameObject.SetActive(true);
                    i++;
                }
                else
                {
                    instance.RewardHc.gameObject.SetActive(false);
                }

                // Every slot in the chosen list gets a scale animation set up from 2 to 1 and an
                // alpha animation set up from 0 to 1, both with CircularOut easing. This happens
                // whether or not a plate was placed in the slot.
                foreach (var position in positions)
                {
                    var scale = position.gameObject.AddComponent<UIAnimationScaleAbsolute>();
                    scale.Setup(2f, 1f, 0f, 0.4f, EasingType.CircularOut);
                    scale.Play();

                    var alpha = position.gameObject.AddComponent<UIAnimationAlpha>();
                    alpha.Setup(0f, 1f, 0f, 0.4f, EasingType.CircularOut);
                    alpha.animateChildren = true;
                    alpha.Play();
                }
            }

            if (instance.HealthRewardText != null) 
            {
                // The line shows the health gained between the previous and the new level. For
                // example, level_health going from 100 to 120 shows "+" followed by 20 formatted
                // by UIUtil.ToShortString.
                var levels = Env.play.reference.GetAll<PlayerLevelRef>();
            
                var newLevelRef = levels.Find(l => l.level_index == level);
                var oldLevelRef = levels.Find(l => l.level_index == level - 1);
                instance.HealthRewardText.nonLocalizedText = 
                    string.Format("+{0}", UIUtil.ToShortString(
                        (newLevelRef.level_health  - oldLevelRef.level_health)));
            }


            Env.gameAnalytics.NAV__NAVIGATION(CUTSCENE_TAG);

            instance._onContinue = onContinue;
            // Called only after labels, plates and the callback are set; subclasses override it.
            instance.Init();

            return instance;
        }

        /// <summary>
        /// Runs as a Unity coroutine and waits for the end of the first frame. The onFinish hook on
        /// the longest collected animation activates RewardsBlock, so rewards appear only after the
        /// whole level-up animation completes.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();

            LevelUpAnimation.collectedAnimations.GetLongest().onFinish = 
                () => RewardsBlock.SetActive(true);

            LevelUpAnimation.Play();
            // An empty levelUpSoundId skips both the sound-system pause and the effect. The using
            // block disposes the effect handle right after Play is called.
            if (!string.IsNullOrEmpty(levelUpSoundId))
            {
                Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.Sound);
                using(var effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(levelUpSoundId)) effect.Play();
            }
        }

        /// <summary>
        /// Destroys the dialog first, then invokes the callback, then clears the field so a second
        /// tap cannot run the same callback again.
        /// </summary>
        public void OnContinueTapped()
        {
            Destroy();
            LangUtils.InvokeEvent(_onContinue);
            _onContinue = null;
        }
    }
}
