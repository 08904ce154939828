namespace Zenmetor.ContractKiller3
{
    using Zenmetor.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Home screen. Subscribes to supply and base-upgrade messages on activate and drops every
    /// subscription on deactivate, so handlers only run while the screen is active.
    /// </summary>
    public class LandingScreen : BaseScreen, Message.ISubscriber, MessageBaseUpgraded.ISubscriber, MessageSupplyChanged.ISubscriber
    {
        private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
        private const int FREE_ITEMS_UPDATE_TIME = 300;
        private DoRarely _freeItemsUpdate = new DoRarely();
        public LabelLocalization NetworkStatus;
        /// <summary>
        /// Set when a collect request is sent and cleared in OnSupplyChanged, so repeated taps send
        /// at most one request until the supply message comes back.
        /// </summary>
        private bool _isWaitingCollect;
        public WeaponsPanel WeaponPanel;
        public UnityEngine.GameObject RightMovingPivot;
        public UISlider faucetsBar;
        public LabelLocalization faucetsCountLabel;
        public LabelLocalization faucetsMaxLabel;
        public LabelLocalization perHourSpeedLabel;
        public UnityEngine.Transform baseIconOffset;
        public LabelLocalization BaseNameLabel;
        public ItemStarsPlate BaseStarsPlate;
        public UIButton BaseUpgradeButton;
        public Zenmetor.UIAnimation.UIAnimationAutoPlay BaseUpgradeUnavailableAnimation;
        public LabelLocalization BasePowerLabel;
        private string _spawnedPlayerSkin = string.Empty;
        public UnityEngine.GameObject DroneNotAvailablePanel;
        public UnityEngine.GameObject DroneAvailablePanel;
        public LabelLocalization DronePowerLabel;
        public LimitedTimeOfferPlate LTOPlate;
        public UnityEngine.GameObject SupplyBadge;
        public LabelLocalization SupplyBadgeLabel;
        public Zenmetor.UIAnimation.UIAnimation SupplyHintAnimation;
        public UnityEngine.GameObject SocialBadge;
        public LabelLocalization SocialBadgeLabel;
        public LockableButton SocialButton;
        public LockableButton FacebookButton;
        public UIButton GPGSButton;
        public UIButton GCButton;
        public LabelLocalization SkinStoreBadgeLabel;
        public BadgeVisual SkinStoreBadge;
        public LandingStoreSkinButton SkinStoreButton;
        public UnityEngine.GameObject ThirdCurrencyIcon;
        public UnityEngine.GameObject PlayerIconParent;
        public UnityEngine.Transform PlayerIconOffset;
        public UnityEngine.GameObject PlayerModelParent;
        public ScreenModelRotator ModelRotator;
        public TrapsLandingPageGrid trapsGrid;
        public LockableButton EndlessModeButton;
        private BaseDescriptor _baseDescription;
        /// <summary>
        /// Runs once on the next collect tap and is then cleared, so a later tap never runs it
        /// again.
        /// </summary>
        private System.Action _oneTimeCollectAction;
        /// <summary>
        /// Counts down in Update. A start of 0 sets _initialized on the first frame, and 5 during
        /// the tutorial holds it back for five frames.
        /// </summary>
        private int _framesBeforeInit;
        private bool _initialized;
        private MoreGamesService _serviceType;
        private int _countOfBattleLogMails;
        private int _countOfChallengeLogMails;
        private int _countOfClanWarFightLogMails;

        /// <summary>
        /// Also clears the pending-collect flag, so a supply message must arrive before another
        /// collect can be requested.
        /// </summary>
        public void OnSupplyChanged()
        {
            this._isWaitingCollect = false;
            Zenmetor.UIAnimation.UIAnimationPresets.SetValueAndAnimate(this.faucetsBar, Env.supplyCollector.supplyPercent);
            this.faucetsCountLabel.nonLocalizedText = UIUtil.ToShortString((long) Env.supplyCollector.collectedCount);
            this.faucetsMaxLabel.nonLocalizedText = UIUtil.ToShortString(Env.supplyCollector.supplyCap);
            this.perHourSpeedLabel.nonLocalizedText = $"{UIUtil.ToShortString((long) Env.supplyCollector.supplyRestoreSpeed)}";
            // The badge shows only when the supply is full and the tutorial has not locked collect
            // promotion.
            this.SupplyBadge.SetActive(Env.supplyCollector.full && !TutorialProps.CollectSupplyPromotionLocked);
        }

        /// <summary>
        /// Rebuilds the base icon only when the tier changes. The child's name holds "tier" plus
        /// the upgrade tier, for example "tier3", and is compared to decide whether the existing
        /// icon can stay.
        /// </summary>
        public void OnBaseUpgraded()
        {
            this._baseDescription = Env.play.GetEquippedBaseDescriptor();
            if (this.baseIconOffset != null)
            {
                UnityEngine.Transform icon = (this.baseIconOffset.childCount > 0) ? this.baseIconOffset.GetChild(0) : null;
                string iconName = "tier" + this._baseDescription.UpgradeTier;
                if ((icon == null) || (icon.name != iconName))
                {
                    if (icon != null)
                    {
                        // Destroy is deferred to the end of the frame, but the new icon is
                        // parented and named right after, so the name check looks at the new icon
                        // from then on.
                        UnityEngine.Object.Destroy(icon.gameObject);
                    }
                    icon = Utils.LoadAndInstantiate(this._baseDescription.GetUpgradeIconPath()).transform;
                    icon.parent = this.baseIconOffset;
                    icon.localPosition = UnityEngine.Vector3.zero;
                    icon.localRotation = UnityEngine.Quaternion.identity;
                    icon.localScale = UnityEngine.Vector3.one;
                    icon.name = iconName;
                }
            }
            this.BaseNameLabel.nonLocalizedText = this._baseDescription.GetLocalizedName();
            this.BasePowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetPower(this._baseDescription));
            this.BaseStarsPlate.SetCount(this._baseDescription.Tier);
        }

        /// <summary>
        /// Runs each time the screen becomes active. The screen is cached, so every step here must
        /// tolerate running again on the same instance.
        /// </summary>
        protected override void OnActivate()
        {
            Env.playTime.ResetTimeScale();
            this.SupplyBadgeLabel.nonLocalizedText = "!";
            this.WeaponPanel.Init(() => Env.play.rules.gameState.Inventory.GetEquippedWeaponIds().ToList<string>(), delegate (Model.PlayerWeaponRef wRef) {
                return Env.play.GetPower(wRef);
            });
            string str = Model.RefUtils.GetString(Env.play.reference, "more_games_service");
            // Enum.Parse throws if the reference string names no MoreGamesService member, and that
            // would stop the rest of activation.
            this._serviceType = (MoreGamesService) Enum.Parse(typeof(MoreGamesService), str);
            if (AJavaTools.Properties.IsBuildAmazon())
            {
                UnityEngine.GameObject target = UnityEngine.GameObject.Find("MoreGamesButtonActive");
                UnityEngine.GameObject obj3 = UnityEngine.GameObject.Find("MoreGamesButtonUnactive");
                CustomAndroidUtils.Instance.ButtonRemoval(target);
                CustomAndroidUtils.Instance.ButtonRemoval(obj3);
            }
            // Slide-in and fade effects are added only when UI animation quality is above zero.
            // AddMissingComponent reuses the components on later activations rather than stacking
            // copies.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                NGUITools.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationMoveHere>(this.RightMovingPivot).Setup(1500f, 0f, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).SetSkipFrame(2).ForcePlay();
                NGUITools.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationAlphaPanel>(this.RightMovingPivot).Setup(0.5f, 1f, 0.4f, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).SetSkipFrame(2).ForcePlay();
            }
            // Fills the labels once before subscribing, so the screen is right even if no supply
            // message arrives.
            this.OnSupplyChanged();
            GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
            this.OnBaseUpgraded();
            GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
            this.SocialButton.SetLocked(TutorialProps.SocialLocked);
            this.FacebookButton.SetLocked(TutorialProps.FacebookLocked);
            this.RefreshSocialBadge();
            this.SkinStoreButton.SetLocked(TutorialProps.SkinStoreLocked);
            this.RefreshSkinStoreBadge();
            this.EndlessModeButton.SetLocked(TutorialProps.EndlessModeRedirectLocked);
            Env.clan.TryToShowClanSeasonStart();
            Env.clan.TryToShowClanWarTrophiesReward();
            // FB sync runs only when the SDK is initialised and a logged-in user has a non-empty
            // ID.
            if (Env.facebookInit && (Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn()) && (!string.IsNullOrEmpty(Zenmetor.Plugins.ASocial.Facebook.GetID())))
            {
                Env.play.FBUpdate(delegate (Game.Server.Cmd_fbUpdate.Response resp) {
                    UnityEngine.Debug.Log("DDD: FBUpdate response");
                    if(ASocial_Wrapper.Instance != null)
                    {
                        UnityEngine.Debug.Log("DDD: FBUpdate response 1 " + resp.messages.Count());
                        // Caches the server's messages on the Android game services object for use
                        // elsewhere. Count() on the line above runs before this and would throw if
                        // messages were null.
                        ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages = resp.messages;
                        if(ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages != null && ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Count > 0)
                        {
                            UnityEngine.Debug.Log("DDD: Rewards received");
                        }
                    }
                });
                Env.events.TryShowFBRewards();
            }
            Env.offers.TryShowLimitedTimeOfferPopup();
            Env.play.TryToShowCVAOffer();
            Env.play.TryToShowPresentationEarlyUnlockPopup();
            Env.play.TryToShowPVPEventRewardDialogs();
            Env.play.TryToShowClanWarsRewardDialog();
            Env.play.TryToShowSDExplanationDialog();
            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();
            // The offer plate calls UpdateCustomizeButton whenever its state changes. It is also
            // called directly so the button is right now.
            this.LTOPlate.SetStateUpdateHandler(new System.Action(this.UpdateCustomizeButton));
            this.LTOPlate.Refresh();
            this.UpdateCustomizeButton();
            Env.localMail.ShowLocalMail();
            // Reset on every activation so the frame delay from Update starts over.
            this._initialized = false;
            this._framesBeforeInit = 0;
            if (TutorialProps.InProgress)
            {
                this._framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
            }
            this.BaseUpgradeButton.SetEnabled(!TutorialProps.BaseUpgradeLockedOnScreen);
            if (this.BaseUpgradeUnavailableAnimation != null)
            {
                this.BaseUpgradeUnavailableAnimation.gameObject.SetActive(TutorialProps.BaseUpgradeLockedOnScreen);
            }
            this.InitSupportDronePanel();
            EnvComponent.Instance.StartCoroutine(EnvComponent.Instance.LandingScreenActions());
            if (AAds_Wrapper.Instance != null)
            {
                // The preload check adds the lower-cased environment name to the zone key, but the
                // preload call uses the bare key, so these two may name different zones.
                if (!AAds_Wrapper.Instance.IsVideoAdPreloaded("ad_colony_offer_free_items_zone_id_" + Env.ids.envName.ToString().ToLower())) {
                    AAds_Wrapper.Instance.PreloadVideoAd("ad_colony_offer_free_items_zone_id");
                }
            }
            if(AJavaTools.Properties.IsBuildGoogle())
            {
                UnityEngine.GameObject target = UnityEngine.GameObject.Find("GCButton");
                if(target != null)
                {
                    CustomAndroidUtils.Instance.ButtonRemoval(target);
                }
                // The click handler is added only while the list is empty, so repeated activations
                // of this cached screen don't stack duplicate callbacks.
                int gpgsOnClickEventCount = GPGSButton.onClick.Count;
                if(gpgsOnClickEventCount.Equals(0))
                {
                    GPGSButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnASocialButtonPressed)));
                }
            }
            else
            {
                UnityEngine.GameObject target = UnityEngine.GameObject.Find("GPGSButton");
                if (target != null)
                {
                    CustomAndroidUtils.Instance.ButtonRemoval(target);
                }
                if (GCButton.onClick.Count.Equals(0))
                {
                    GCButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnASocialButtonPressed)));
                }
            }
            this.SetupFreeItemsButtons();
            this.trapsGrid.Init();
        }

        protected override void OnDeactivate()
        {
            // Also called from OnDestroy, so the screen is unsubscribed even if it is destroyed
            // without being deactivated first.
            GameMessenger.UnsubscribeFromAll(this);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            this.InitPlayerPanel();
        }

        private void OnDestroy()
        {
            // Assumes ASocial_Wrapper.Instance still exists when this object is destroyed, because
            // no null check is made here.
            ASocial_Wrapper.Instance.AndroidGameServices.DestroyASocialButtons();
            this.OnDeactivate();
        }

        private void InitSupportDronePanel()
        {
            Model.SupportDroneRef currentSupportDroneRef = Env.play.rules.GetCurrentSupportDroneRef();
            this.DroneNotAvailablePanel.SetActive(currentSupportDroneRef == null);
            this.DroneAvailablePanel.SetActive(currentSupportDroneRef != null);
            if (currentSupportDroneRef != null)
            {
                this.DronePowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(currentSupportDroneRef));
            }
        }

        private void OnClick()
        {
            ScreensManager.Instance.SwitchTo<BaseCategoriesScreen>();
        }

        public void SetOneTimeCollectAction(System.Action oneTimeCollectAction)
        {
            this._oneTimeCollectAction = oneTimeCollectAction;
        }

        public void UpdateCustomizeButton()
        {
            this.SkinStoreButton.UpdateState(this.LTOPlate.IsActive());
        }

        /// <summary>
        /// Free-item buttons are refreshed every 300 seconds, except on Amazon builds.
        /// </summary>
        private void Update()
        {
            if (!this._initialized)
            {
                // Counts down first and then compares. From 5 the flag is set on the fifth frame,
                // and from 0 it is set at once.
                if ((this._framesBeforeInit = this._framesBeforeInit - 1) <= 0)
                {
                    this._initialized = true;
                }
            }
            if (!AJavaTools.Properties.IsBuildAmazon())
            {
                if (this._freeItemsUpdate.DoEvery(300f))
                {
                    this.SetupFreeItemsButtons();
                }
            }
        }

        /// <summary>
        /// Spawns the outfit's 3D model or icon only when the equipped skin id differs from the one
        /// last spawned, so reopening with the same outfit reuses it. The two paths share
        /// _spawnedPlayerSkin.
        /// </summary>
        private void InitPlayerPanel()
        {
            Model.PlayerBodySkinRef refOfType = ((Model.IReference) Env.play.reference).Get<Model.PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
            this.PlayerIconParent.SetActive(!refOfType.modelInLanding);
            this.PlayerModelParent.SetActive(refOfType.modelInLanding);
            this.ModelRotator.gameObject.SetActive(refOfType.modelInLanding);
            if (refOfType.modelInLanding)
            {
                if (!string.Equals(refOfType.id, this._spawnedPlayerSkin))
                {
                    this.ModelRotator.RefreshModel(refOfType.landingModelPrefab);
                    this._spawnedPlayerSkin = refOfType.id;
                }
                // Rotation is reset on every open, even when the model is reused.
                this.ModelRotator.ResetRotation();
            }
            else if (!string.Equals(refOfType.id, this._spawnedPlayerSkin))
            {
                UnityExtensions.DestroyChildren(this.PlayerIconOffset);
                UnityEngine.GameObject gameObject = Utils.LoadAndInstantiate(refOfType.landingIconPrefab);
                Utils.PlaceUnderAndApplyLayer(gameObject, this.PlayerIconOffset);
                this._spawnedPlayerSkin = refOfType.id;
            }
            NGUITools.SetLayer(this.PlayerModelParent, UnityEngine.LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// Capped at 10 flying icons. The start times spread evenly over about one second: for 5
        /// icons the step is 1/(5-1) = 0.25 s, giving starts at 0, 0.25, 0.5 and 0.75. At or below
        /// 2 icons the step is 1 s.
        /// </summary>
        private void PlaySupplyCollectAnimation(float crystals)
        {
            crystals = UnityEngine.Mathf.Min(crystals, 10f);
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                UnityEngine.Transform transform = ScreensManager.Instance.TopBoard.transform;
                UnityEngine.GameObject thirdCurrencyIcon = ScreensManager.Instance.TopBoard.ThirdCurrencyIcon;
                UnityEngine.Vector3 v = transform.InverseTransformPoint(this.ThirdCurrencyIcon.transform.position);
                UnityEngine.Vector3 position = transform.InverseTransformPoint(thirdCurrencyIcon.transform.position);
                float maxDelay = UnityEngine.Mathf.Min(new float[] { 1f / UnityEngine.Mathf.Max(crystals - 1f, 1f) });
                // With a fraction, the loop rounds up. For example, 3.5 gives 4 icons, i = 0..3.
                for (int i = 0; i < crystals; i++)
                {
                    float startDelay = i * maxDelay;
                    UnityEngine.GameObject icon = UnityEngine.Object.Instantiate(thirdCurrencyIcon) as UnityEngine.GameObject;
                    Utils.PlaceUnder(icon, transform);
                    icon.AddComponent<Zenmetor.UIAnimation.UIAnimationMoveAbsolute>().Setup(v, position, startDelay + 0.1f, 0.8f, Zenmetor.UIAnimation.Interpolators.EasingType.ExponentialOut).Play();
                    icon.AddComponent<Zenmetor.UIAnimation.UIAnimationScaleAbsolute>().Setup(1.25f, 1f, startDelay + 0.1f, 0.8f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).Play();
                    icon.AddComponent<Zenmetor.UIAnimation.UIAnimationAlpha>().Setup(0f, 1f, startDelay, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play();
                    // The fade-out starts 0.7 s after each icon's start and destroys the clone at
                    // the end, so no copies are left behind.
                    icon.AddComponent<Zenmetor.UIAnimation.UIAnimationAlpha>().Setup(1f, 0f, 0f, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).SetDelayBeforeStart(startDelay + 0.7f).SetOnFinish(() => UnityEngine.Object.Destroy(icon)).Play();
                }
            }
        }

        private void OpenMoreGames()
        {
            MoreGamesService service = this._serviceType;
            if (service != MoreGamesService.AdColony)
            {
                if (service == MoreGamesService.PlayHaven)
                {
                }
            }
            else
            {
                if (Env.videoAds.IsAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID))
                {
                    Env.gameAnalytics.AD__AD_CLICKED(Analytics.AD_Partners.ADCOLONY, "MoreGamesNonCVA");
                    Env.videoAds.ShowAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID, false);
                }
                else
                {
                    string title = Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE");
                    string msgByLID = Strings.GetString("LID_NO_VIDEO_AVAILABLE_MESSAGE");
                    StandardDialog.CreateOK(title, msgByLID, null);
                }
            }
        }

        private void RefreshSkinStoreBadge()
        {
            Model.StoreItemRef storeItemWithBadgeInStore = Env.play.GetSkinStoreItemWithBadgeInStore();
            // No badge while the store button is locked, even when an item has one.
            bool enable = (storeItemWithBadgeInStore != null) && !this.SkinStoreButton.IsLocked();
            if (enable)
            {
                string str = Strings.GetString(storeItemWithBadgeInStore.Get_lid_store_badge_text());
                this.SkinStoreBadge.Refresh(str, storeItemWithBadgeInStore.Get_category_badge_color(), storeItemWithBadgeInStore.Get_category_badge_text_color());
            }
            else
            {
                this.SkinStoreBadge.Refresh(null);
            }
        }

        private void RefreshSocialBadge()
        {
            // The badge stays hidden until mail arrives. The request waits until the mail service
            // is idle, and a failed request leaves it hidden.
            this.HideSocialBadge();
            this._countOfBattleLogMails = 0;
            this._countOfChallengeLogMails = 0;
            List<string> tags = new List<string> {
            "Defense",
            "DefenseBrag",
            "Challenge_Defender",
            "ChallengeDefenseBrag",
            "ClanWars_Attacker",
            "ClanWars_Defender"
        };
            new ActionSequence(new GameAction[] { new ActionTrigger(() => Env.mail.IsInIdleState()), new ActionCall(delegate {
            Env.mail.GetMail(new Action<zenmetor.Gluon.GetMailResponse>(this.OnMailReceived), delegate {
            }, 0, true, tags);
            }) }).Start();
        }

        private void HideSocialBadge()
        {
            this.SocialBadge.SetActive(false);
        }

        private void OnMailReceived(zenmetor.Gluon.GetMailResponse response)
        {
            // The reply can arrive after this object is destroyed. Unity's overloaded == makes
            // "this == null" true for a destroyed object, so the callback quits early.
            if (((this == null) || (base.gameObject == null)) || (response == null))
            {
                return;
            }
            if (response.messages != null)
            {
                if (base.gameObject.activeInHierarchy)
                {
                    this._countOfBattleLogMails = (response.messages == null) ? 0 : response.messages.Count<zenmetor.Gluon.MailMessage>(m => !m.isRead && (m.subject == "Defense"));
                    this._countOfChallengeLogMails = (response.messages == null) ? 0 : response.messages.Count<zenmetor.Gluon.MailMessage>(m => !m.isRead && (m.subject == "Challenge_Defender"));
                    this._countOfClanWarFightLogMails = (response.messages == null) ? 0 : response.messages.Count<zenmetor.Gluon.MailMessage>(m => !m.isRead && (m.subject == "ClanWars_Defender"));
                    // All three unread kinds count toward the badge, which shows only when the
                    // social button is unlocked.
                    bool showSocialBadge = (((this._countOfBattleLogMails + this._countOfChallengeLogMails) + this._countOfClanWarFightLogMails) > 0) && !this.SocialButton.IsLocked();
                    this.SocialBadge.SetActive(showSocialBadge);
                    this.SocialBadgeLabel.nonLocalizedText = (this._countOfBattleLogMails + this._countOfChallengeLogMails + this._countOfClanWarFightLogMails).ToString();
                    if (showSocialBadge)
                    {
                        // The battle-log dialog opens once for new defence or clan-war attacks, or
                        // for challenge mail in the first mail reply after launch.
                        if ((!Env.staticData.NewAttackBattleLogShowed && ((this._countOfBattleLogMails + this._countOfClanWarFightLogMails) > 0)) || (Env.staticData.FirstMailsAfterLaunch && (this._countOfChallengeLogMails > 0)))
                        {
                            Env.staticData.NewAttackBattleLogShowed = true;
                            NewBattleLogDialog.Create(response.messages);
                        }
                    }
                    // Cleared after the first handled reply, even when no dialog was shown.
                    Env.staticData.FirstMailsAfterLaunch = false;
                }
            }
        }

        public void OnTrapsInfoTapped()
        {
            TrapsInformationDialog.Create();
        }

        public void OnSocialTapped()
        {
            ScreensManager.Instance.SwitchTo<SocialScreen>(delegate (BaseScreen s) {
                (s as SocialScreen).Init(this._countOfBattleLogMails, this._countOfChallengeLogMails);
            });
            this.HideSocialBadge();
        }

        public void OnStoreSkinOldTapped()
        {
            ScreensManager.Instance.SwitchTo<BodySkinStoreScreen>(delegate (BaseScreen s) {
                (s as BodySkinStoreScreen).Init();
            });
        }

        public void OnStoreSkinTapped()
        {
            Model.StoreItemRef bestChoice = null;
            Game.Server.InventoryData inventory = Env.play.rules.gameState.Inventory;
            // Lists body-skin store items the player owns, then picks the one with the highest
            // shown power. OrderBy is ascending, so the last item is the strongest.
            List<Model.StoreItemRef> list = Env.play.GetStoreItemsInStore(si => Env.play.GetCustomCategoryFilter("body_skin").Invoke(si) && inventory.HasItem(si.item.id)).ToList<Model.StoreItemRef>();
            if (list.Count > 0)
            {
                bestChoice = list.OrderBy<Model.StoreItemRef, long>(si => Env.play.GetShownPower(si.item, si.inventoryIndex)).LastOrDefault<Model.StoreItemRef>();
            }
            ScreensManager.Instance.SwitchTo<StoreScreen>(delegate (BaseScreen s) {
                StoreScreen.SetupAsDefault("body_skin");
            }, delegate (BaseScreen s) {
                if (bestChoice != null)
                {
                    (s as StoreScreen).SelectAfterUpdate(bestChoice.item.id);
                    // Cleared so a later update of the same store screen doesn't select the item
                    // again.
                    bestChoice = null;
                }
            });
        }

        public void OnEndlessModeRedirectTapped()
        {
            Model.MissionRef endlessMissionFromChapter = StoreUtils.GetEndlessMissionFromChapter();
            if (endlessMissionFromChapter != null)
            {
                StoreUtils.RedirectToEndless(endlessMissionFromChapter);
            }
        }

        public void OnGetMoreGamesTapped()
        {
            AIAP_Wrapper.Instance.LauchGetMoreGames();
            Env.playhaven.MoreGames();
        }

        public void OnTestReceiveMail()
        {
            Services.MailOffline.TestReceiveMessage();
        }

        public void OnChangeNickname()
        {
            NicknameDialog.Create(null, null);
        }

        public void OnShowHiddenMissions()
        {
        }

        /// <summary>
        /// The one-time action plays a fixed 5-icon animation, and the normal collect then runs as
        /// well on the same tap.
        /// </summary>
        public void OnCollectFausets()
        {
            if (this._oneTimeCollectAction != null)
            {
                this._oneTimeCollectAction();
                this._oneTimeCollectAction = null;
                this.PlaySupplyCollectAnimation(5f);
            }
            if (Env.supplyCollector.canCollect && !this._isWaitingCollect)
            {
                this._isWaitingCollect = true;
                Env.play.CollectSupply(delegate (float count) {
                    // The icon count grows with the amount collected. For example, 100 collected
                    // gives 100/20+1 = 6 icons, and from 180 upward it hits the cap of 10.
                    this.PlaySupplyCollectAnimation((count / 20f) + 1f);
                    Zenmetor.SoundManager.SoundManager.Instance.GetEffect("gems_add").Play();
                });
            }
            else if ((Env.supplyCollector.isVaultFull && (Env.supplyCollector.collectedCount > 0.0)) && (this.SupplyHintAnimation != null))
            {
                this.SupplyHintAnimation.Play();
            }
        }

        public void OnBaseTierPressed()
        {
            ScreensManager.Instance.SwitchTo<UpgradesScreen>(delegate (BaseScreen s) {
                (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor());
            }, false, false, false, null);
        }

        public void OnSupportDronePressed()
        {
            ScreensManager.Instance.SwitchTo<SupportDroneScreen>(delegate (BaseScreen s) {
                (s as SupportDroneScreen).Init();
            });
        }

        public void OnBaseUpgradeUnavailableClick()
        {
            if (this.BaseUpgradeUnavailableAnimation != null)
            {
                this.BaseUpgradeUnavailableAnimation.Play();
            }
        }

        public void OnFreeItemsPressed()
        {
            FreeItemsDialog.Create();
        }

        public void OnFreeItemsUnactivePressed()
        {
            StandardDialog.CreateOK(Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE"), Strings.GetString("LID_NO_VIDEO_AVAILABLE_MESSAGE"), null);
        }

        public void SetupFreeItemsButtons()
        {
            bool isEnabled = Env.freeItems.IsEnabled;
            bool active = isEnabled || Env.freeItems.IsAvailable;
        }

        public void SetMoreGamesNotification()
        {
            if (this._serviceType == MoreGamesService.PlayHaven)
            {
            }
        }
        
        public override string TopPanelTitle =>
            "LID_LANDING_SCREEN_TITLE";

        public override BottomBoard.Category BottomBoardCategory =>
            BottomBoard.Category.Home;

        /// <summary>
        /// Cached, so one instance is activated again and again. That is why the one-time setups in
        /// OnActivate are guarded.
        /// </summary>
        public override bool IsCached() =>
            true;

        private void OnASocialButtonPressed()
        {
            ADebug.Log("DDD: ASocial_Wrapper.OnASocialButtonPressed()");
            if (AJavaTools.Properties.IsBuildGoogle())
            {
                if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
                {
                    CustomAndroidUtils.Instance.drawPopUp();
                }
                else
                {
                    Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
                }
            }
            else
            {
                Zenmetor.Plugins.ASocial.Amazon.ShowLeaderBoards();
            }
        }
    }
}
