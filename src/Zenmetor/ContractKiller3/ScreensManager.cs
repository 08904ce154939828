/*
 * Runs menu navigation. One current screen at a time is instantiated from a prefab and swapped in
 * by a coroutine that closes the outgoing screen, runs init callbacks, rebuilds the top and bottom
 * boards and records a stack of replay actions used for back navigation. Start sets the static
 * Instance, opens the screen requested through StartFrom or else the landing screen, and
 * subscribes to watchdog expiry messages. Update then re-checks finished upgrades, which can show
 * a completion dialog leading to UpgradesScreen. IsSwitchEnabled works as a lock, so a switch
 * requested while another is running is dropped; PreloadUI creates and removes menu prefabs ahead
 * of time.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using Zenmetor.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
	public class ScreensManager : MonoBehaviour, ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
        /// <summary>
        /// True only while PreloadUI is creating and removing its elements.
        /// </summary>
        public static bool IsPreloadingUI = false;

        /// <summary>
        /// Each dialog request is added as a condition entry followed by the call that shows it;
        /// this queue's condition is "manager exists and no gameplay is active".
        /// </summary>
        static GameActionQueue _dialogsQueue = new GameActionQueue();
        /// <summary>
        /// Same pairing, but the condition is IsInMenu, so these dialogs also wait for switching to
        /// be enabled and no loading screen to be present.
        /// </summary>
        static GameActionQueue _mainScreenDialogsQueue = new GameActionQueue();

        /// <summary>
        /// Screen prefabs load from this folder plus the screen type's name, so each prefab must be
        /// named exactly like its class.
        /// </summary>
        const string PATH_TO_SCREENS = "GUI/Menu/Prefabs/Screens/";

		public Transform GUIParent;
		
		public TopBoard TopBoard;
		public BottomBoard BottomBoard;
		public string MenuMusicID;
        public FontProvider FontProvider;
        public ChatView ChatView;
		

		public static void StartFrom<T>() where T : BaseScreen { StartFrom<T>(null); }
		/// <summary>
		/// Only records the request in static data; the next ScreensManager.Start reads it once and
		/// clears it.
		/// </summary>
		public static void StartFrom<T>(Action<BaseScreen> onInit) where T : BaseScreen
		{
			Env.staticData.StartScreenType = typeof(T);
			Env.staticData.StartScreenOnInit = onInit;
		}

        public static void ShowDialogInMenu(Action showDialogFactory)
        {
            _mainScreenDialogsQueue.Add(new ActionTrigger(IsInMenu));
            _mainScreenDialogsQueue.Add(new ActionCall(showDialogFactory));
        }

        public static void ShowDialogWhenAvailable(Action showDialogFactory)
        {
            _dialogsQueue.Add(new ActionTrigger(() => Exists() && (!GameplayController.Present || !GameplayController.isGameplayActive)));
            _dialogsQueue.Add(new ActionCall(showDialogFactory));
        }

        public static ScreensManager Instance
		{
			get; private set;
		}

		public static bool Exists()
		{
			return Instance != null;
		}

		IEnumerator Start()
		{
			Instance = this;

            // Created here, so GoBack or any SwitchTo call before Start has run would find no
            // stack.
            _switchActions = new Stack<Action>();


			SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, SoundManager.AudioType.Music);

			if (MenuMusicID != string.Empty)
			{
				_menuMusic = SoundManager.SoundManager.Instance.GetEffectInstance(MenuMusicID);
	            _menuMusic.Play();
			}

            if (Env.staticData.StartScreenType != null)
            {
                // Starting on another screen pushes a landing-screen switch underneath it. If the
                // start screen has a back button, its own push makes the count 2, so back is
                // available and GoBack leads to the landing screen.
                if (Env.staticData.StartScreenType != typeof(LandingScreen))
                {
                    _switchActions.Push(SwitchTo<LandingScreen>);
                }

                SwitchTo(Env.staticData.StartScreenType, Env.staticData.StartScreenOnInit, false);
                // Cleared so the requested start screen applies to this Start only.
                Env.staticData.StartScreenType = null;
                Env.staticData.StartScreenOnInit = null;
            }
            else
            {
                SwitchTo<LandingScreen>();
            }

			
			if (!TutorialProps.InProgress)
			{
				Env.netflow.EnableAutoResolver();
			}

			CheckUpgradeFinished();
			
			Env.play.CheckAndProcessPendingVIPEventRewards();
			
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);

            Env.supplyCollector.UpdateSupplyCount();

            _upgradeFinishedPopupShowed = false;
            _hasFinishedUpgrade = false;

            Env.gameAnalytics.FIRST_GAMEPLAY();

            OnChangeScreens += Env.playhaven.ChangeScreens;

			// The loading screen is hidden only after the menu resources have been prepared.
			yield return StartCoroutine(Env.resourcesManager.PrepareForMenu());

            LoadingScreen.HideImmediately();
		}

		void Update()
		{
            if (Env.deepLinking.HaveLink)
            {
                Env.deepLinking.ProcessLink();
            }
            // A watchdog expiry only raises the flag; the actual check waits for a frame with no
            // switch in progress, so the upgrade popup never opens mid-switch.
            if (_hasFinishedUpgrade && IsSwitchEnabled)
            {
                _hasFinishedUpgrade = false;
                CheckUpgradeFinished();
            }
		}

		void OnDestroy()
		{
			// Teardown errors are logged rather than propagated out of OnDestroy.
			try
			{
                OnChangeScreens = null;
				CloseCurrentScreen();

				if(_menuMusic != null)
				{
					_menuMusic.Stop();
					_menuMusic.Dispose();
					_menuMusic = null;
				}
				
				GameMessenger.UnsubscribeFromAll(this);
				Instance = null;
			}
			catch (Exception ex)
			{
				ADebug.LogError("DDD: ScreensManager.onDestroy -> " + ex);
			}
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			// The item id is not used; any expiry triggers a full re-check of finished upgrades.
			_hasFinishedUpgrade = true;
		}

        private bool _hasFinishedUpgrade;
        private bool _upgradeFinishedPopupShowed;

        public bool IsSwitchEnabled = true;

		public static bool IsInMenu()
		{
            // Menu means the manager exists, no switch is running, and no gameplay or loading
            // screen is present.
            return Exists() && Instance.IsSwitchEnabled && !GameplayController.Present && !Env.flags.Has(EnvFlags.GameplayRunning) && !LoadingScreen.Present;
		}

		public void GoBack()
		{
			if(!IsGoingBackAvailable())
			{
				return;
			}

            // The top entry replays the current screen, so it is discarded and the entry below it
            // is invoked. For example, [Landing, Store] becomes empty, the landing switch runs,
            // and that switch pushes its own entry again, leaving [Landing].
            _switchActions.Pop();
            LangUtils.InvokeEvent(_switchActions.Pop());
		}
        /// <summary>
        /// Removes the top history entry without invoking anything.
        /// </summary>
        public void PopGoBackAction()
        {
            if(_switchActions.Count > 0)
            {
                _switchActions.Pop();
            }
        }
		public void SwitchTo<T>() where T : BaseScreen
		{
			SwitchTo<T>(null);
		}

        public void SwitchTo<T>(Action<BaseScreen> onInit) where T : BaseScreen
        {
            SwitchTo<T>(onInit, false, false, false);
        }

		public void SwitchTo<T>(Action<BaseScreen> onInit, Action<BaseScreen> onPostInit) where T : BaseScreen
		{
			SwitchTo<T>(onInit, false, false, false, onPostInit);
		}

		/// <summary>
		/// dontAnimate is inverted into withTransition, so this overload animates by default, while
		/// the three overloads above pass no transition.
		/// </summary>
		public void SwitchTo<T>(Action<BaseScreen> callback = null, Action<BaseScreen> actionAfterShow = null, bool dontAnimate = false) where T : BaseScreen
		{
			SwitchTo<T>(callback, !dontAnimate, false, false, actionAfterShow);
		}

		public void SwitchTo<T>(Action<BaseScreen> onInit, bool withTransition, bool preserveBackButton = false, bool onlyInClanTransition = false, Action<BaseScreen> onPostInit = null) where T : BaseScreen
		{
			Env.crittercism.LeaveBreadcrumb("swtch_to_screen:" + typeof(T).Name);

			SwitchTo(typeof(T), onInit, withTransition, preserveBackButton, onlyInClanTransition, onPostInit);
		}

		public void SwitchTo(Type screenType, Action<BaseScreen> onInit, bool withTransition, bool preserveBackButton = false, bool onlyInClanTransition = false, Action<BaseScreen> onPostInit = null)
		{
			// Returns at once; the switch completes over later frames, since the screenshot and
			// store population both yield.
			StartCoroutine(SwitchToCoroutine(screenType, onInit, withTransition, preserveBackButton, onlyInClanTransition, onPostInit));
		}

		private IEnumerator SwitchToCoroutine(Type screenType, Action<BaseScreen> onInit, bool withTransition, bool preserveBackButton, bool onlyInClanTransition, Action<BaseScreen> onPostInit = null) 
		{
            // Taken before anything changes, so it can be compared with the new screen's id to
            // avoid pushing a duplicate history entry.
            string oldScreenId = GetScreenId(_screen);
			// A switch requested while another is in progress is silently dropped.
			if(!IsSwitchEnabled)
			{
				yield break;
			}
			IsSwitchEnabled = false;

			// A UI animation level of zero or below turns the transition off.
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod <= 0)
			{
				withTransition = false;
			}

			//This transition is basically a screen shot, let's make sure that IT happens before
			//the current screen is removed.
			if(withTransition)
			{
				bool hasScreenShot = false;
				MaskTransitionEffect.CaptureScreen(() => { hasScreenShot = true; }  );

				// Waits frame by frame until the capture callback reports the screenshot is taken.
				while(!hasScreenShot)
				{
					yield return null;
				}	
			}

			bool wasPurchaising = false;
			// Switching to the same type reuses the existing instance, and onInit and the later
			// steps run on it again.
			bool newScreen = _screen == null || _screen.GetType() != screenType;

			// Clears any previous screen still held, so _prevScreen stays null unless a new screen
			// is created below.
			ClosePrevScreen();

			if (newScreen)
			{
				// The outgoing screen is kept alive until the end of the switch so that its
				// OnClosed and the change listeners can still reach it.
				_prevScreen = _screen;
				_screen = UIElement.CreateNGUI<BaseScreen>( PATH_TO_SCREENS + screenType.Name, GUIParent);
			}

			if (_prevScreen is StoreScreen)
			{
				// Leaving the store asks the DLC system to unload its packs.
				Env.dlc.dlc.TryUnloadPacks();
			}

			StoreScreen ss = _screen as StoreScreen;
			if (ss != null)
			{
				// The default store setup is applied before onInit, so any setup that onInit does
				// comes after it.
				StoreScreen.SetupAsDefault(null);
			}

            if(onInit != null)
            {
                onInit(_screen);
            }

			if(_prevScreen != null)
			{
				wasPurchaising = _prevScreen is IPurchaisingScreen;
			}
			
			bool isPurchaising = _screen is IPurchaisingScreen;
			
			// Only moving from a purchasing screen to a non-purchasing one reports the store as
			// closed.
			if (wasPurchaising && !isPurchaising)
			{
				Env.playhaven.StoreClose();
			
			}
			
            BottomBoard.Reinit(_screen.HasBottomBoard, _screen.Play);
            BottomBoard.Select(_screen.BottomBoardCategory);

            if (ss != null)
            {
                // Store population runs under a modal wait with updates disabled, and the switch
                // does not go on until it finishes.
                DialogWait.ShowModal();
                ss.Init();
                ss.EnableUpdates = false;
                yield return StartCoroutine(ss.Populate());
                ss.EnableUpdates = true;
                DialogWait.HideModal();
            }

            // onPostInit runs after store population, unlike onInit.
            if(onPostInit != null)
            {
                onPostInit(_screen);
            }

            // A screen without a back button starts a new history unless preserveBackButton is
            // set.
            if(!_screen.HasBackButton && !preserveBackButton)
			{
				_switchActions.Clear();
			}

            string newScreenId = GetScreenId(_screen);
            // The id includes the store's display type, category and drone slot, so reopening the
            // same store view does not push a second entry.
            if (_switchActions.Count == 0 || !string.Equals(oldScreenId, newScreenId))
			{
                // The replay passes on only the type, onInit and transition flag;
                // preserveBackButton and onPostInit are not repeated. With onlyInClanTransition, a
                // player no longer in a clan skips this screen by invoking the next entry down.
                Action switching = delegate() 
				{
					if(onlyInClanTransition && !Env.clan.rules.IsInClan())
					{
						if(_switchActions.Count > 0)
						{
							LangUtils.InvokeEvent(_switchActions.Pop());
						}
					}
					else
					{
						SwitchTo(screenType, onInit, withTransition);
					}
				};

				_switchActions.Push(switching);    
			}

			Action goBack = null;
			// A back button is offered only when there is a history entry below the current one.
			if(IsGoingBackAvailable())
			{
				goBack = GoBack;
			}

            TopBoard.Init(goBack, _screen.TopPanelTitle);
            // The settings button is shown only on the landing screen.
            TopBoard.SetSettingsButton(screenType.Name == "LandingScreen");

			ChatView.SetLocked(TutorialProps.ChatLocked);
			ChatView.SetDisabled(false);

			// The old screen's OnClosed runs before the new screen's OnOpened.
			if (_prevScreen != null)
			{
				_prevScreen.OnClosed();
			}

			_screen.OnOpened();
			
			if(withTransition)
			{
				MaskTransitionEffect.PlayTransition();
			}
			
            Env.gameAnalytics.NAV__NAVIGATION(_screen.GetScreenName());

            TryToShowPopups();
			// Every NGUI rect under the new screen is invalidated and its anchors are reset, so
			// the layout is recomputed under its parent.
			UIRect[] rects = _screen.gameObject.GetComponentsInChildren<UIRect>();
			for (int i = 0, imax = rects.Length; i < imax; ++i)
			{
				UIRect rect = rects[i];
				rect.ParentHasChanged();
				rects[i].Invalidate(false);
				UIWidget widget = rects[i] as UIWidget;
				if(widget != null)
				{
					widget.ResetAnchors();
					widget.UpdateAnchors();
				}
			}
			
			if (OnChangeScreens != null)
			{
				OnChangeScreens(_prevScreen, _screen);
			}

			// The old instance is destroyed last, after the listeners have seen it.
			if (newScreen && _prevScreen != null)
			{
				_prevScreen.Remove();
				_prevScreen = null;
			}

			IsSwitchEnabled = true;
		}

        /// <summary>
        /// Returns an empty id while there is no current screen; otherwise it returns the type
        /// name, with store display settings appended for store screens.
        /// </summary>
        string GetScreenId(BaseScreen screen)
        {
            string id = string.Empty;
            if (_screen == null)
            {
                return id;
            }

            id += screen.GetType().ToString();

            if (screen is StoreScreen)
            {
                id += StoreScreen.displaySettings.type.ToString();
                id += StoreScreen.displaySettings.categoryId;

                if (StoreScreen.displaySettings.droneWeaponSlot != null)
                {
                    id += StoreScreen.displaySettings.droneWeaponSlot.id;
                }
            }
            return id;
        }

		public void OnLoadLevel()
		{
			CloseCurrentScreen();
		}

		public BaseScreen GetCurrentScreen()
		{
			return _screen;
		}

		public string GetCurrentScreenName()
		{
			return _screen != null ? _screen.GetScreenName() : string.Empty;
		}
	    
		/// <summary>
		/// Also used on level load and destroy, where no replacement screen follows.
		/// </summary>
		void CloseCurrentScreen()
		{
			if (_screen != null)
			{
				_screen.OnClosed();
				_screen.Remove();
				_screen = null;
			}
		}
        void ClosePrevScreen()
        {
            if (_prevScreen != null)
            {
                _prevScreen.OnClosed();
                _prevScreen.Remove();
                _prevScreen = null;
            }
        }

		private BaseScreen _screen;
        private BaseScreen _prevScreen;
        private ISoundEffectInstance _menuMusic;

		private Stack<Action> _switchActions;
		bool IsGoingBackAvailable()
		{
			// Needs the current screen's entry plus at least one entry to return to.
			return _switchActions.Count > 1;
		}

		/// <summary>
		/// Receives the previous and the new screen after each switch; it is set in Start and
		/// cleared in OnDestroy.
		/// </summary>
		private Action<BaseScreen, BaseScreen> OnChangeScreens;

		private void ShowUpgradeMessagePopup(EntityRef upgradableItemRef, UpgradeRef upgradeRef, Action closeAction)
		{
			// While set, CheckUpgradeFinished returns early; both dialog buttons clear it again
			// and run closeAction.
			_upgradeFinishedPopupShowed = true;
			string name = string.Empty;
			PlayerWeaponDescriptor descriptor = null;
			if(upgradeRef is BaseUpgradeRef)
			{
				name = Strings.GetString("LID_BASE");
			}
			else
			{
				descriptor = Env.player.GetWeapon(upgradableItemRef.id);
				name = descriptor.GetLocalizedName();
			}

			string localizedString = Strings.GetStringFormat("LID_YOUR_{0}_UPGRADE_IS_FINISHED", name);
			UpgradeCompletedDialog.Create(localizedString, delegate()
			{
				if(upgradeRef is BaseUpgradeRef)
				{
					// The confirm button opens UpgradesScreen for the equipped base, or for the
					// weapon's descriptor when it is a weapon upgrade.
					SwitchTo<UpgradesScreen>( s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()), false);
				}
				else
				{
					SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(descriptor));
				}
				_upgradeFinishedPopupShowed = false;
				if (closeAction != null)
				{
					closeAction();
				}
			}, delegate()
			{
				_upgradeFinishedPopupShowed = false;
				if (closeAction != null)
				{
					closeAction();
				}
			});
		}

		private void CheckUpgradeFinished()
		{
			// No check runs during gameplay or while a completion dialog is open.
			if (Env.flags.Has(EnvFlags.GameplayRunning) || _upgradeFinishedPopupShowed)
			{
				return;
			}

			string[] upgradesStarted = Env.play.GetUpgradesStartedWithTimer();
			string equippedBase = Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
			BaseUnitSetRef baseRef = Env.play.reference.Get<BaseUnitSetRef>(equippedBase);
			Dictionary<EntityRef, List<UpgradeRef>> upgradables = new Dictionary<EntityRef, List<UpgradeRef>>();
			for (int i = 0; i < upgradesStarted.Length; ++i )
			{
				string upgrade = upgradesStarted[i];
				// Each entry holds the upgrade id and the item id, split by the comma. Entries of
				// two characters or fewer, entries without a comma and upgrades not found in the
				// inventory are skipped.
				if (string.IsNullOrEmpty(upgrade) || upgrade.Length <= 2)
				{
					continue;
				}

				string[] pair = upgrade.Split(",".ToCharArray());

				if(pair.Length <= 1 || !Env.play.rules.gameState.Inventory.HasUpgrade(pair[1], pair[0]))
				{
					continue;
				}

				EntityRef upgradableItemRef   = null;
				UpgradeRef upgradeRef = null;
				// The equipped base's id selects base references; any other id is treated as a
				// weapon.
				if (equippedBase == pair[1])
				{
					upgradableItemRef = baseRef;
					upgradeRef = Env.play.reference.Get<BaseUpgradeRef>(pair[0]);
				}
				else
				{
					upgradableItemRef = Env.play.reference.Get<PlayerWeaponRef>(pair[1]);
					upgradeRef = Env.play.reference.Get<WeaponUpgradeRef>(pair[0]);
				}
				
				List<UpgradeRef> upgradeList;
				// Finished upgrades are grouped per item, so one dialog covers one item and uses
				// its first upgrade.
				if (!upgradables.TryGetValue(upgradableItemRef, out upgradeList))
				{
					upgradeList = new List<UpgradeRef>();
					upgradables.Add(upgradableItemRef, upgradeList);
				}
				
				upgradeList.Add(upgradeRef);
			}

			// Closing the dialog refreshes the timed-upgrade list; a finished base economy upgrade
			// also adds a call that shows the base's end-of-upgrade screen.
			Action closeAction = Env.play.UpdateUpgradesStartedWithTimer;

			UpgradeRef economyUpgrade = null;
			List<UpgradeRef> list;
			if (upgradables.TryGetValue(baseRef, out list))
			{
				economyUpgrade = list.Find(u => u.parameter_id == UpgradeType.base_parameter_economy);
			}

			if (economyUpgrade != null)
			{
				closeAction += delegate()
				{
					var bb = Env.play.GetEquippedBaseDescriptor();
					bb.TryShowEndUpgradedScreen(economyUpgrade as BaseUpgradeRef);
				};
			}

			foreach (KeyValuePair<EntityRef, List<UpgradeRef>> upgradable in upgradables)
			{
				// No popup is shown during the tutorial.
				if (TutorialProps.InProgress)
				{
                    continue;
				}

				// The popup is skipped only when UpgradesScreen already shows the same item: a
				// base screen with a base upgrade, or the same weapon. Only the first item that
				// qualifies gets a dialog, then the method returns.
				if (!(_screen is UpgradesScreen) || 
				    (_screen is UpgradesScreen 
				 		&& (((_screen as UpgradesScreen).infoProvider) is BaseDescriptor) && (upgradable.Key is PlayerWeaponRef)
				 		|| ((_screen as UpgradesScreen).infoProvider) is PlayerWeaponDescriptor && (upgradable.Key is BaseUnitSetRef)
				 		|| ((_screen as UpgradesScreen).infoProvider) is PlayerWeaponDescriptor && (upgradable.Key is PlayerWeaponRef) && ((((_screen as UpgradesScreen).infoProvider.Ref)as PlayerWeaponRef).id != upgradable.Key.id)
				   )
				)
				{

					ShowUpgradeMessagePopup(upgradable.Key, upgradable.Value[0], closeAction);
					return;
				}
			}

			// With no dialog shown, the close steps run directly.
			Env.play.UpdateUpgradesStartedWithTimer();

            if (closeAction != null)
            {
                closeAction();
            }
		}
	
        void TryToShowPopups()
        {
        }




        public static void PreloadUI()
        {
            // Each element is created and removed right away, so nothing is kept. Better quality
            // levels go through twelve kinds of element and the rest go through four.
            IsPreloadingUI = true;
            PreloadInfo[] _info;
            if (Env.qualitySettings.Quality.IsBetterThanCurrent(GraphicsQuality.Quality.Normal))
            {
                _info = new PreloadInfo[]
                {
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(LandingScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(StoreCategoriesScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(UpgradesScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(EquipmentStoreScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(StoreScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(ClansScreen).Name),
                        count = 1
                    },		
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(PVECampaignScreen).Name),
                        count = 1
                    },		

                    new PreloadInfo()
                    {
                        createCall = () => CampaignScreenSidePanelBriefing.Create( null ),
                        count = 1
                    },		
                    
                    new PreloadInfo()
                    {
                        createCall = () => CampaignScreenSidePanelWeaponLock.Create( null ),
                        count = 1
                    },		
                
                    new PreloadInfo()
                    {
                        createCall = () => CampaignScreenSidePanelTimer.Create(null),
                        count = 1
                    },		
                
                    new PreloadInfo()
                    {
                        createCall = () => UpgradeNodePlate.Create(),
                        count = 20
                    },		
                    
                    new PreloadInfo()
                    {
                        createCall = () => MissionNodePlate.Create(),
                        count = 50
                    },
                }; 
            }
            else
            {
                _info = new PreloadInfo[]
                {
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(LandingScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(EquipmentStoreScreen).Name),
                        count = 1
                    },
                    
                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(StoreScreen).Name),
                        count = 1
                    },

                    new PreloadInfo()
                    {
                        createCall = () => UIElement.Create<UIElement>( PATH_TO_SCREENS + typeof(PVECampaignScreen).Name),
                        count = 1
                    },		
                }; 
            }

            // The capacity of 64 covers the largest batch of 50 mission plates, and the pool is
            // emptied after each entry.
            List<UIElement> pool = new List<UIElement>(64);
            
            foreach (var item in _info)
            {
                for (int i = 0; i < item.count; i++)
                {
                    pool.Add(item.createCall());
                }
                
                pool.ForEach(p => p.Remove());
                pool.Clear();
            }
            IsPreloadingUI = false;
        }

        /// <summary>
        /// One preload entry, made up of a factory and how many instances to create in one batch.
        /// </summary>
        struct PreloadInfo
        {
            public Func<UIElement> createCall;
            public int count;
        }
    }
}
