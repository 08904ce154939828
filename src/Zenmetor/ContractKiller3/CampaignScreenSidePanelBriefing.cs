/*
 * Fills a campaign side panel with one mission's briefing: the title, description, objective lines
 * and icon, plates for the two weapon types of the first wave set, reward plates and a
 * possible-drop button. Init must run first. It stores the mission through the base class,
 * switches between the regular and trial layouts, and for trial missions passes control to
 * ShowTrialBriefing, which locks the play button until the asset packs are up to date.
 * OnPlayButton then either calls Fight directly or first warns when the win reward's third
 * currency would overflow the vault, and Fight sets a flag so that later presses do nothing.
 */
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CampaignScreenSidePanelBriefing : CampaignScreenSidePanel
    {
        /// <summary>
        /// Resource path of the panel prefab, handed to the base class factory in Create.
        /// </summary>
        private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelBriefing";

        public UIWidget Background;

        public UIPositionsSwitcher PositionSwitcher;

        public LabelLocalization MissionDescriptionTitleRegular;

        public List<LabelLocalization> MissionDescriptionTitleTrial = new List<LabelLocalization>();

        public List<Transform> RewardPlatesPositions = new List<Transform>();

        public LabelLocalization MissionDescriptionTextRegular;

        public LabelLocalization MissionDescriptionTextTrial;

        public UISprite MissionLine;

        public Transform ObjectiveIconOffset;

        public Transform ObjectiveIconLine;

        public LabelLocalization MissionObjectivePrimary;

        public LabelLocalization MissionObjectiveSecondary;

        public GameObject WeaponPlatePrefab;

        public GameObject WeaponPlateEmptyPrefab;

        public Transform LeftWeaponParent;

        public Transform RightWeaponParent;

        public WidgetsCenterer RewardsCenterer;

        public GameObject ViewDropButton;

        public LabelLocalization WeaponPower;

        public StoreItemIcon StoreIcon;

        public ItemStarsPlate StarsPlate;

        public DLCDownloadManager DownloadManager;

        public GameObject RegularGroup;

        public GameObject TrialGroup;

        /// <summary>
        /// Reset to false in Init and set to true in Fight; once set, OnPlayButton returns early.
        /// </summary>
        private bool _missionStarted;

        /// <summary>
        /// Filled in Init from the play environment. OnViewDrop opens its dialog only when this
        /// list is non-empty.
        /// </summary>
        private List<DropRef> _possibleDrop = new List<DropRef>();

        private bool _cheatMission;

        private GameObject _weaponIcon;

        /// <summary>
        /// The left and right plate fields hold the current weapon plates so InitWeapon can destroy
        /// them before a re-init builds new ones.
        /// </summary>
        private GameObject _leftWeaponPlate;

        private GameObject _rightWeaponPlate;

        public CampaignScreenSidePanelBriefing()
        {
        }

        /// <summary>
        /// Delegates to the base Create with this panel's prefab path.
        /// </summary>
        public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
        {
            return CampaignScreenSidePanel.Create(parentScreen, PREFAB_PATH);
        }

        /// <summary>
        /// The panel reports the background widget's size as its own.
        /// </summary>
        public override Vector2 GetSize()
        {
            return this.Background.localSize;
        }

        /// <summary>
        /// Collects the pack ids the trial needs: the weapon's pack, the trial item's icon pack,
        /// and the mission's pack string split into several ids. It passes itself as the manager's
        /// callback, so each time the manager invokes it the briefing is rebuilt against the
        /// current download status.
        /// </summary>
        private void ShowTrialBriefing()
        {
            PlayerWeaponRef playerWeaponRef = this._mission.weapon_trial_item.item as PlayerWeaponRef;
            this.WeaponPower.nonLocalizedText = UIUtil.ToShortString(playerWeaponRef.power);
            List<string> strs = new List<string>();
            if (!string.IsNullOrEmpty(playerWeaponRef.pack_id))
            {
                strs.Add(playerWeaponRef.pack_id);
            }
            if (!string.IsNullOrEmpty(this._mission.weapon_trial_item.icon_pack_id))
            {
                strs.Add(this._mission.weapon_trial_item.icon_pack_id);
            }
            if (!string.IsNullOrEmpty(this._mission.pack_id))
            {
                strs.AddRange(Utils.DefaultSplit(this._mission.pack_id));
            }
            this.DownloadManager.Init(new Action(this.ShowTrialBriefing), strs.ToArray());
            // Only the UpToDate status counts as ready; any other status hides the trial text and
            // weapon icon and locks the play button below.
            bool status = this.DownloadManager.GetStatus() == DLC.AssetBundlePack.Status.UpToDate;
            this.MissionDescriptionTextTrial.gameObject.SetActive(status);
            UIUtil.InitItemIconWithStoreItem(this.StoreIcon, Env.play.GetStoreItemFor(playerWeaponRef), null);
            this.StoreIcon.gameObject.SetActive(status);
            this.StarsPlate.SetCount(playerWeaponRef);
            // Every trial title label gets the same text, taken from the trial item's localization
            // id.
            this.MissionDescriptionTitleTrial.ForEach((LabelLocalization tr) => tr.nonLocalizedText = Strings.GetString(this._mission.weapon_trial_item.Get_lid()));
            ScreensManager.Instance.BottomBoard.SetPlayButtonLock(!status);
        }

        public override void Init(MissionRef mission, bool cheat)
        {
            base.Init(mission, cheat);
            this._missionStarted = false;
            this._cheatMission = cheat;
            // True for trial missions. It chooses switcher position 1 rather than 0, which group
            // is shown, and whether the objective icon is allowed.
            bool mission_type = this._mission.mission_type == MissionType.trial;
            this.PositionSwitcher.SetPositionNumber((!mission_type ? 0 : 1));
            // The single format argument shared by the title, the full description and both
            // objective lines; it stays empty for objective types the switch does not list.
            string str = string.Empty;
            switch (this._mission.objective)
            {
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    {
                        str = Strings.GetString(this._mission.lid_boss_name);
                        break;
                    }
                case ObjectiveType.DestroyObject:
                    {
                        str = ObjectiveDestroyObject.GetSeparatedPrice(this._mission.objective_parameter);
                        break;
                    }
                case ObjectiveType.PlantBomb:
                    {
                        string str1 = this._mission.objective_parameter;
                        // The parameter is read as an integer, and a null or empty parameter
                        // becomes 0. For example "3" yields "3" and "" yields "0".
                        str = string.Concat(string.Empty, (!string.IsNullOrEmpty(str1) ? int.Parse(str1) : 0));
                        break;
                    }
            }
            this.MissionDescriptionTitleRegular.nonLocalizedText = Strings.GetStringFormat(mission.lid_name, new object[] { str });
            string stringFormat = Strings.GetStringFormat(mission.lid_description_full, new object[] { str });
            this.MissionDescriptionTextRegular.nonLocalizedText = stringFormat;
            this.MissionDescriptionTextTrial.nonLocalizedText = stringFormat;
            // Clears any icon from a previous Init so icons don't stack when the panel is reused.
            this.ObjectiveIconOffset.DestroyChildren();
            string iconPrefabPathBriefing = this._mission.icon_prefab_path_briefing;
            // The icon line is optional. It stays hidden unless an icon prefab is actually
            // instantiated below.
            if (this.ObjectiveIconLine != null)
            {
                this.ObjectiveIconLine.gameObject.SetActive(false);
            }
            // Objective icons are shown only for regular missions that name a briefing prefab.
            if (!string.IsNullOrEmpty(iconPrefabPathBriefing) && !mission_type)
            {
                GameObject gameObject = Utils.LoadAndInstantiate(iconPrefabPathBriefing);
                if (gameObject != null)
                {
                    Utils.PlaceUnder(gameObject, this.ObjectiveIconOffset);
                    if (this.ObjectiveIconLine != null)
                    {
                        this.ObjectiveIconLine.gameObject.SetActive(true);
                    }
                }
            }
            this.MissionObjectivePrimary.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringBriefing1(), str);
            this.MissionObjectiveSecondary.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringBriefing2(), str);
            // For trials the download status decides the lock; regular missions always unlock
            // play.
            if (mission_type)
            {
                this.ShowTrialBriefing();
            }
            else
            {
                ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
            }
            this.RegularGroup.SetActive(!mission_type);
            this.TrialGroup.SetActive(mission_type);
            this.InitWeapons();
            // Clears the reward slots before they are refilled, so a re-init shows only the new
            // mission's rewards.
            this.RewardPlatesPositions.ForEach((Transform t) => t.DestroyChildren());
            // Each CreatePlate call receives this counter by reference. Plates are requested in
            // the order XP, SC, TC, HC, FC, intel, and only for positive amounts, so a reward of
            // 100 XP and 5 TC asks for exactly two plates.
            int num = 0;
            RewardRef rewardRef = Env.play.reference.Find<RewardRef>(mission.reward_id_win);
            if (rewardRef.xp > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/XPRewardPlate", rewardRef.xp);
            }
            if (rewardRef.sc > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/SCRewardPlate", rewardRef.sc);
            }
            if (rewardRef.tc > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/TCRewardPlate", rewardRef.tc);
            }
            if (rewardRef.hc > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/HCRewardPlate", rewardRef.hc);
            }
            if (rewardRef.fc > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/FCRewardPlate", rewardRef.fc);
            }
            if (mission.intel > 0)
            {
                RewardPlate.CreatePlate(ref num, this.RewardPlatesPositions, "GUI/Menu/Prefabs/IntelRewardPlate", mission.intel);
            }
            this._possibleDrop = Env.play.GetPossibleDropForMission(mission).ToList<DropRef>();
            // The drop button appears only when at least one drop is possible.
            this.ViewDropButton.SetActive((this._possibleDrop.Count > 0));
            // Centering runs after all plates exist, so it accounts for however many were created.
            this.RewardsCenterer.Center();
            // Animations run only when the UI animation LOD is above zero. AddMissingComponent
            // reuses a component left from an earlier Init instead of adding a second one.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                this.MissionDescriptionTitleRegular.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>().Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();
                this.MissionDescriptionTitleTrial.ForEach((LabelLocalization tr) => tr.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>().Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play());
                this.MissionDescriptionTextRegular.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(0.7f, 1f, EasingType.Linear).Pause().Play();
                this.MissionDescriptionTextTrial.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(0.7f, 1f, EasingType.Linear).Pause().Play();
                // The mission line grows from a tenth of its width to full size.
                this.MissionLine.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(new Vector2(0.1f, 1f), Vector2.one, 0.3f, 0.3f, EasingType.Linear).ForcePlay();
                // The secondary objective blinks with a slightly longer first value (1.2 against
                // 1.0) than the primary.
                UIAnimationPresets.SetupPresetSmallBlink(this.MissionObjectivePrimary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>()).Setup(1f, 0.3f, EasingType.Linear).ForcePlay();
                UIAnimationPresets.SetupPresetSmallBlink(this.MissionObjectiveSecondary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>()).Setup(1.2f, 0.3f, EasingType.Linear).ForcePlay();
            }
        }

        /// <summary>
        /// Ignored once Fight has run. The overwhelm warning appears only when the reward would
        /// overwhelm the vault and the tutorial allows the warning; otherwise the fight starts at
        /// once.
        /// </summary>
        public override void OnPlayButton()
        {
            if (this._missionStarted)
            {
                return;
            }
            if (!this.RewardOverhelmsBaseCapacity() || !TutorialProps.CanShowBaseOverhelmWarning)
            {
                this.Fight();
            }
            else
            {
                this.ShowBaseOverhelmWarningDialog();
            }
        }

        /// <summary>
        /// Does nothing when no drop is possible; otherwise lists the possible drops under a
        /// localized title.
        /// </summary>
        public void OnViewDrop()
        {
            if (this._possibleDrop.Count <= 0)
            {
                return;
            }
            DropDialog.Create(this._possibleDrop, Strings.GetString("LID_POSSIBLE_DROP"), null);
        }

        /// <summary>
        /// Free room is the vault cap parameter minus the third currency held now. This returns
        /// true only when the win reward exists, grants TC, base upgrades are not all complete, and
        /// either there is no free room or the TC divided by the free room exceeds 1 plus the
        /// configured percent / 100. Example: cap 1000 with 800 held leaves 200; at 20 percent the
        /// threshold is 1.2, so 300 TC (ratio 1.5) warns and 200 TC (ratio 1.0) does not.
        /// </summary>
        private bool RewardOverhelmsBaseCapacity()
        {
            RewardRef rewardRef = Env.play.reference.Find<RewardRef>(this._mission.reward_id_win);
            PlayRules rules = Env.play.rules;
            double initEconomyBaseParameter = rules.GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap) - rules.gameState.Inventory.ThirdCurrency;
            bool flag = Env.play.AreAllBaseUpgradesCompleted();
            return rewardRef != null && rewardRef.tc > 0 && !flag && (initEconomyBaseParameter <= 0 || rewardRef.tc / initEconomyBaseParameter > 1f + RefUtils.GetInt(rules.reference, "tc_reward_overwhelm_percent_to_warn") * 0.01f);
        }

        /// <summary>
        /// The attack choice runs Fight as normal. The upgrade choice switches to the upgrades
        /// screen and initializes it with the equipped base descriptor, without starting the
        /// mission.
        /// </summary>
        private void ShowBaseOverhelmWarningDialog()
        {
            Action action = delegate()
            {
                ScreensManager.Instance.SwitchTo<UpgradesScreen>(delegate(BaseScreen s)
                {
                    (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor());
                }, false, false, false, null);
            };
            GirlStandardDialog.Create(Strings.GetString("LID_TC_OVERWHELM_TITLE"), Strings.GetString("LID_TC_OVERWHELM_TEXT"), Strings.GetString("LID_TC_OVERWHELM_ATTACK"), new Action(this.Fight), Strings.GetString("LID_TC_OVERWHELM_UPGRADE"), action);
        }

        /// <summary>
        /// Reads only the first wave set and its first two weapon types; the first goes to the left
        /// slot and the second to the right.
        /// </summary>
        private void InitWeapons()
        {
            WeaponType[] availableWeapons = this._mission.room_wave_sets[0].GetAvailableWeapons();
            this.InitWeapon(availableWeapons[0], this.LeftWeaponParent, ref this._leftWeaponPlate);
            this.InitWeapon(availableWeapons[1], this.RightWeaponParent, ref this._rightWeaponPlate);
        }

        /// <summary>
        /// Destroys the previous plate immediately and clears the reference. It then searches the
        /// equipped weapons in order and takes the first one whose type matches. If none matches,
        /// an empty plate is built that shows only the weapon type.
        /// </summary>
        private void InitWeapon(WeaponType type, Transform parent, ref GameObject plate)
        {
            if (plate != null)
            {
                UnityEngine.Object.DestroyImmediate(plate);
                plate = null;
            }
            List<string> list = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds().ToList<string>();
            PlayerWeaponRef playerWeaponRef = null;
            foreach (string item in list)
            {
                PlayerWeaponRef playerWeaponRef1 = Env.play.reference.Get<PlayerWeaponRef>(item);
                if (playerWeaponRef1.Get_type() != type)
                {
                    continue;
                }
                playerWeaponRef = playerWeaponRef1;
                break;
            }
            if (playerWeaponRef == null)
            {
                plate = Utils.Instantiate(this.WeaponPlateEmptyPrefab);
                plate.GetComponent<WeaponPlateEmpty>().Init(type);
            }
            else
            {
                plate = Utils.Instantiate(this.WeaponPlatePrefab);
                plate.GetComponent<WeaponPlate>().Init(playerWeaponRef);
            }
            Utils.PlaceUnderAndApplyLayer(plate, parent);
        }

        /// <summary>
        /// The started flag is set before anything else, so any press that arrives during the
        /// switch is ignored by OnPlayButton.
        /// </summary>
        private void Fight()
        {
            this._missionStarted = true;
            ScreensManager.StartFrom<PVECampaignScreen>();
            // Cleared so the campaign screen does not treat the side panel as shown when it is
            // next reached.
            PVECampaignScreen.LastTimeSidePanelWasShown = false;
            GameMessenger.Get<MessageMissionStarted>().Send(this._mission.id);
            // Missions started by the tutorial only send the tutorial message. All other missions
            // build a PVE descriptor and launch the game here.
            if (TutorialProps.MissionStartedByTutorial(this._mission.id))
            {
                GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Send();
            }
            else
            {
                PrototypeGame.Mission = MissionDescriptor.CreatePVE(this._mission);
                PrototypeGame.Start();
            }
        }
    }
}
