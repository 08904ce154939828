/*
 * Runs the gameplay scene as a single MonoBehaviour instance. Start launches LoadCoroutine, which
 * loads the HUD and builds the objective, sound, endless-mode, timer, player and effects
 * controllers in a fixed order. It then waits for the player controller and a LevelLoadedMessage,
 * plays an optional intro cutscene and traps dialog, activates the timer and sends
 * GameplayStarted. Static properties reach the controllers through _instance, which Awake sets and
 * OnDestroy clears, so they only work while the scene's controller exists. Message handlers adjust
 * the timer, isGameplayActive and the shared MissionResult. GameplayFinished freezes time and
 * submits the result through the route that matches the mission kind.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.EndlessMode;
using PrototypeGame = Zenmetor.ContractKiller3.PrototypeGame;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.GameplayUtils;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayController : MonoBehaviour,
		LevelLoadedMessage.ISubscriber,
		MessageCheckPointTriggered.ISubscriber,
		Message.ISubscriber,
		MessageBombPlanted.ISubscriber,
		MessageClearAfterCutscene.ISubscriber,
		MessageFinalSequence.ISubscriber,
		MessageGame.ISubscriber,
		MessageObjectiveResult.ISubscriber,
		MessageTargetExplosionOccured.ISubscriber,
		MessageUnitDied.ISubscriber
	{
		/// <summary>
		/// Every static accessor dereferences this field, so reading one with no live controller
		/// throws NullReferenceException; Present reports whether it is set.
		/// </summary>
		static GameplayController _instance = null;

		/// <summary>
		/// Pending one-second auto-run wait started by OnPlayerStartedMovingToCheckPoint. While it
		/// is non-null, no second wait is created, and OnDestroy cancels it.
		/// </summary>
		WaitForSecondsOperation _autorunningWait;

		EndlessModeController _endlessModeController;
		GameplayEffectsController _gameplayEffectsController;
		PlayerController _playerController;
		ObjectiveController _objectiveController;
		IObjectDetectionController _detectionController;
		MissionTimer _missionTimer;
		GameplaySoundManager _gameplaySoundManager;

		/// <summary>
		/// Collects item use, the win flag from objective results and armor damage during the
		/// mission. FinishLevel hands it to whichever finishing routine the mission kind selects.
		/// </summary>
		MissionResult _missionResult = new MissionResult();

		/// <summary>
		/// Set by OnLevelLoaded; LoadCoroutine polls it before making gameplay active.
		/// </summary>
		bool _isLevelLoaded = false;
		/// <summary>
		/// True for the whole of LoadCoroutine, and OnAppPause ignores pause events while it is
		/// set.
		/// </summary>
		bool _isLoadingInProgress = false;

		public static EndlessModeController EndlessModeController { get { return _instance._endlessModeController; } }
		public static PlayerController PlayerController { get { return _instance._playerController; } }
		public static ObjectiveController ObjectiveController { get { return _instance._objectiveController; } }
		public static GameplayEffectsController GameplayEffectsController { get { return _instance._gameplayEffectsController; } }
		public static IObjectDetectionController DetectionController { get { return _instance._detectionController; } }
		/// <summary>
		/// Reads through the player controller, so it only works once that controller has been
		/// created in LoadCoroutine.
		/// </summary>
		public static Room CurrentRoom { get { return PlayerController.Protagonist.roomBehaviour.CurrentRoom; } }
		public static MissionResult CurrentMissionResult {get {return _instance._missionResult; } }

		//
		// PUBLIC INTERFACE
		//
		public static void ConsumeItem(string itemId)
		{
			// && binds tighter than ||, so this is true only for a medkit while the medkit
			// tutorial step is active, or a sticky grenade while the grenade step is active; a
			// medkit during the grenade step gives false.
			bool isTutoTempItem = itemId == CountableItem.id(CountableItemType.medkit) &&
				Env.contextualTutorial.GetActiveTutorial () is ContextualTutorialStep_Medkit ||
				itemId == CountableItem.id(CountableItemType.sticky_grenade) &&
				Env.contextualTutorial.GetActiveTutorial () is ContextualTutorialStep_Grenade;
			
			// When the tutorial ignores consumption, only the item its active step teaches is
			// taken; any other item returns here with no inventory change, analytics or message.
			if (TutorialProps.IgnoreItemConsuming && !isTutoTempItem)
				return;

			Env.play.rules.gameState.Inventory.ConsumeItem(itemId, 1);

			// Tutorial-step items still leave the inventory but are not counted in the mission
			// result.
			if (!isTutoTempItem)
				_instance._missionResult.ItemConsumed(itemId);
			
			Env.gameAnalytics.OnCountableConsumed(CountableItem.fromString(itemId));

			// The count is read back from the inventory after the consume, so listeners receive
			// the new amount.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(
				itemId, Env.play.rules.gameState.Inventory.GetCountableItemCount(itemId));
		}

		/// <summary>
		/// Negative seconds shorten the countdown, as HandleStartEffects does for TimeDecrease.
		/// When the tutorial disabled the timer the call does nothing.
		/// </summary>
		public static void UpdateTimerByValue(int seconds)
		{
			if (_instance._missionTimer != null)
				_instance._missionTimer.UpdateTimeBy(seconds);
		}

        public static bool Present {get {return _instance != null;} }

		/// <summary>
		/// False from Awake until loading ends, during a final sequence, after FinishLevel and on
		/// destroy; OnClearAfterCutscene sets it back to true.
		/// </summary>
		public static bool isGameplayActive
		{
			get; 
			private set;
		}
		
		//
		// INITIALIZATION
		//
		void Awake()
		{
			// The most recent Awake wins; earlier instances are no longer reachable through the
			// static accessors.
			_instance = this;
			isGameplayActive = false;
		}

		void OnDestroy()
		{
			// Removed first so a pause event arriving during teardown no longer reaches this
			// object.
			Env.applicationPause -= OnAppPause;

			_gameplaySoundManager.Release();
			_gameplaySoundManager = null;
			_gameplayEffectsController.Stop();
			_gameplayEffectsController = null;

			if (_endlessModeController != null)
			{
				_endlessModeController.Destroy();
				_endlessModeController = null;
			}

			// The wait's own callback also checks _instance and the operation's exception before
			// sending input.
			if (_autorunningWait != null)
			{
				_autorunningWait.Cancel();
				_autorunningWait = null;
			}

			// Drops every GameMessenger subscription this object holds, including all those made
			// in SubscribeToEvents.
			GameMessenger.UnsubscribeFromAll(this);

			_instance = null;
			isGameplayActive = false;
		}

		void OnAppPause(bool pause)
		{
			// Pauses are ignored during loading, while gameplay is inactive (cutscene or finished
			// mission), and before the GameStarted flag is set.
			if (_isLoadingInProgress || !isGameplayActive || !Env.flags.Has (EnvFlags.GameStarted))
				return;

			// Pausing only notifies the timer; resuming requests the pause menu after a short
			// delay instead.
			if (pause)
			{
				if (_missionTimer != null)
					_missionTimer.OnPauseStarted();
			}
			else
			{
				StartCoroutine (DelayedPauseMenuShow ());
			}
		}

		/// <summary>
		/// Sends a Pause input as if the player had pressed it, 0.25 seconds of scaled time after
		/// the app resumes.
		/// </summary>
		IEnumerator DelayedPauseMenuShow()
		{
			yield return new WaitForSeconds (0.25f);
			
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
		}

		static bool SwitchToDelayPauseMenu
		{
			get
			{
				string kFilesPath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty);
				
				string kPath = kFilesPath + ".DDD";
				
				bool found = System.IO.File.Exists (kPath) || System.IO.Directory.Exists (kPath);
				
				ADebug.Log ("DDD: SwitchToDelayPauseMenu = " + found);
				
				return found;
			}
		}
		
		void Start()
		{
			// Paired with the removal in OnDestroy.
			Env.applicationPause += OnAppPause;

			// Cameras left from the previous scene are removed before loading, except those on the
			// loading screen's layer.
			DestroyExistingCameras();
			Rand.Init();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			StartCoroutine(LoadCoroutine());
		}

        /// <summary>
        /// Spreads loading over several frames with yields. The timer is created before
        /// GameplayEffectsController.Start, so its TimeDecrease effect reaches an existing timer.
        /// </summary>
        IEnumerator LoadCoroutine()
        {
			_isLoadingInProgress = true;

            Env.playhaven.CancelRequest();
            
            // When the current quality tier does not keep the UI menu cache, that cache is cleared
            // before the HUD scene loads.
            if (!Env.qualitySettings.Quality.currentQuality.uiMenuCache)
                UIElement.manager.ClearCache(false);

            // The HUD scene is loaded additively, so the gameplay scene stays in place.
            LoadHUD();
            yield return new WaitForEndOfFrame();
			LoadFPSMemChecker();

			// ATTENTION: THE CODE SEQUENCE BELOW IS VERY IMPORTANT, BE EXTREMELY CAREFUL TOUCHING
            SubscribeToEvents();
			// SubscribeToEvents runs just above, before anything else is built. If
			// LevelLoadedMessage arrived before the subscription, _isLevelLoaded would stay false
			// and the wait below would never end.
			_objectiveController = gameObject.AddComponent<ObjectiveController>();
            
			_gameplaySoundManager = new GameplaySoundManager();
			_gameplaySoundManager.Init();

			// Endless missions get their own controller, seeded with the stored high score.
			if (PrototypeGame.Mission.IsEndless)
			{
				_endlessModeController = new EndlessModeController();
				_endlessModeController.SetLastHighScore(Env.play.rules.gameState.endlessModeHiScore);
			}
			yield return new WaitForEndOfFrame();


			// The countdown is set up here (unless the tutorial disables the timer) but kept
			// deactivated until loading ends, when it is activated.
			InitTimer();
			if (_missionTimer != null)
			{
				_missionTimer.Deactivate();
			}
			
            // The prefab path for the player controller comes from reference data under
            // "player_controller".
            GameObject go = LoadPlayerController();
			_playerController = go.transform.GetComponent<PlayerController>();

			// Started once the player controller hears the medkit bonus, and before the player spawns.
			_gameplayEffectsController = new GameplayEffectsController();
            _gameplayEffectsController.Start();

            // Polls once per frame until the player controller reports that it has loaded.
            while (!_playerController.Loaded)
                yield return null;

			

            GlobalCutsceneSequence sequence = null;
            var introCutsceneTag = PrototypeGame.Mission.GetIntroCutsceneTag();
            // With an intro cutscene tag, the HUD switches to final-sequence state, one tagged
            // cutscene asset is picked at random, and the screen fades to black with zero
            // duration, so the level stays hidden.
            if (!String.IsNullOrEmpty(introCutsceneTag))
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);

                var cutsceneSettingsPath = Env.play.GetAvailableOptionalAssetsByTag(introCutsceneTag).GetRandom();
                var cutsceneSettings = Utils.Load(cutsceneSettingsPath.path) as GlobalCutsceneSettings;
                sequence = GlobalCutsceneSequence.Create(cutsceneSettings);
                sequence.sequenceType = ObjectiveFinalSequenceType.Intro;

                var controller = sequence.GetSequence().fadeToBlack;
                controller.Fade(null, true, 0f);
            }

			yield return new WaitForEndOfFrame();
			PrecompileShaders();
			yield return new WaitForEndOfFrame();
			
            yield return new WaitForSeconds(2.0f);
            GameMessenger.Get<GameplayLoadedMessage>().Send();
            
            // Disable exceptions handling to get crash reports with stack traces on Play
            Env.netflow.DisableExceptionsHandling();
            // Ends only after OnLevelLoaded has run.
            while (!_isLevelLoaded)
                yield return new WaitForEndOfFrame();
            // Gameplay is active from here, before any cutscene or traps dialog, so OnAppPause
            // starts reacting, although loading is still in progress.
            isGameplayActive = true;

			PrototypeGame.RecordLevelLoadFinish();

			yield return new WaitForSeconds (0.5f);

            if (sequence != null)
            {
                var cutsceneIsActive = true;
                // If the scene can't be played, onComplete may never fire, so the wait is
                // skipped and the screen, black since loading, is cleared at once.
                sequence.onComplete += (skipped) => { cutsceneIsActive = false; };
                if (sequence.IsSceneAvailaibleForPlaying()) { sequence.StartSequence(true); }
                else { cutsceneIsActive = false; sequence.GetSequence().fadeToBlack.Fade(null, false, 0f); }

                while (cutsceneIsActive)
                    yield return null;
            }

            // Time scale is pushed to 0 while the traps dialog animates and popped once its
            // callback fires; the push and pop must stay paired.
            if (PrototypeGame.Mission.trapsWasActivated)
            {
                Env.playTime.PushTimeScale(0f);

                bool isAnimationFinished = false;
                var dialog = TrapsAnimationDialog.Create (PrototypeGame.Mission, () => {
					isAnimationFinished = true;
				});
                dialog.Show ();

                while (!isAnimationFinished)
                    yield return null;

                Env.playTime.PopTimeScale ();
            }

            // ObjectiveController here is the static property, which reads _instance.
            ObjectiveController.ShowObjectiveTitleMessage ();
			
			// Detection starts only after cutscenes and dialogs and tracks the PlayerUnit and
			// CorpseActor types.
			_detectionController = gameObject.AddComponent<UnitDetectionController> ();
			_detectionController.Init (new List<Type> { typeof(PlayerUnit), typeof(CorpseActor) });

			// Runs alongside loading; the remaining steps do not wait for the story dialog.
			StartCoroutine(DialogsTutorialCoroutine());
			if (_missionTimer != null)
			{
				_missionTimer.Activate();
			}

			// Send gameplay started message after all content is loaded
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayStarted);

			// From here on, OnAppPause handles pause and resume.
			_isLoadingInProgress = false;
		}

		/// <summary>
		/// Waits one frame, starts the contextual tutorial, then waits as long as the mission-start
		/// story dialog is visible; when no dialog is shown it ends at once.
		/// </summary>
		IEnumerator DialogsTutorialCoroutine()
		{
			yield return new WaitForEndOfFrame ();
			
			Env.contextualTutorial.StartMission();

			var dialog = Env.play.TryToShowStoryDialog (PrototypeGame.Mission.Ref.id, StoryDialogPlacement.MissionStart);

			while (dialog != null && dialog.IsVisible())
			{
				yield return new WaitForEndOfFrame ();
			}

			yield break;
		}

		static void LoadHUD()
		{
			// The breadcrumb naming the scene is written before the load request.
			Env.crittercism.LeaveBreadcrumb(string.Format("add_level:{0}", Env.props.SKU.Runtime.HUD_SceneName));
            Application.LoadLevelAdditive(Env.props.SKU.Runtime.HUD_SceneName);
		}

		static void LoadKeyboardInput()
		{
			Utils.LoadAndInstantiate("Input/Prefabs/KeyboardInput");
		}

		static GameObject LoadPlayerController()
		{
			string path = PlayerRef.GetString(Env.play.reference, "player_controller");
			return Utils.LoadAndInstantiate(path);
		}

		static void LoadFPSMemChecker()
		{
			Utils.LoadAndInstantiate("Utils/Prefabs/FPSMemVisualizer");
		}

		/// <summary>
		/// DestroyImmediate removes each camera object within this call rather than at the end of
		/// the frame.
		/// </summary>
		static void DestroyExistingCameras()
		{
			UnityEngine.Object[] cams = GameObject.FindObjectsOfType(typeof(Camera));
			foreach (UnityEngine.Object camera in cams)
			{
				GameObject cameraObject = (camera as Camera).gameObject;
				if (cameraObject.layer != LoadingScreen.LoadingLayer)
					GameObject.DestroyImmediate(cameraObject);
			}
		}

		/// <summary>
		/// With the tutorial's timer disabled, _missionTimer stays null, which is why other methods
		/// null-check it.
		/// </summary>
		void InitTimer()
		{
			if (!TutorialProps.DisableMissionTimer)
			{
				_missionTimer = gameObject.AddComponent<MissionTimer>();
				SetupStartTimer();
			}
		}

		void SetupStartTimer()
		{
			if (_missionTimer != null)
			{
				// PvP, challenge and clan-war duel missions share the "pvp_mission_timer"
				// reference value, and the flag is passed along; an ordinary mission with time 300
				// counts down 300 seconds with the flag false.
				bool isSpecialMissionType = PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel;
				int duration = !isSpecialMissionType ? PrototypeGame.Mission.Ref.time : RefUtils.GetInt(Env.play.reference, "pvp_mission_timer");
				_missionTimer.StartCountdown(
					duration,
					isSpecialMissionType);
			}
		}
		
		/// <summary>
		/// The tutorial is finished, achievements are flushed and graphics are frozen before the
		/// result is delivered to exactly one finishing routine.
		/// </summary>
		void FinishLevel()
		{
			Env.contextualTutorial.FinishMission();

			ProcessAchievements();
			FreezeGraphics();

			Analytics.Calculator.PlayerFinishRoom();

			// The first match wins: clan-war duel, then challenge, then non-walled-garden PvP,
			// then endless with a controller. Walled-garden PvP and any remaining mission go to
			// FinishMission.
			if (PrototypeGame.Mission.IsClanWarDuel)
			{
				Env.clan.warRules.FinishFight(_missionResult);
			}
			else if (PrototypeGame.Mission.IsChallenge)
			{
				Env.play.FinishChallengeDuel(_missionResult);
			}
			else if (PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsWalledGarden)
			{
				Env.play.FinishDuel(_missionResult);
			}
			else if (PrototypeGame.Mission.IsEndless && _endlessModeController != null)
			{
				_endlessModeController.FinishMission(_missionResult);
			}
			else
			{
				Env.play.FinishMission(_missionResult);
			}

			isGameplayActive = false;
			// Restores the exception handling that LoadCoroutine disabled.
			Env.netflow.EnableExceptionsHandling();
		}

		void ProcessAchievements()
		{
			// Win achievements are processed only on a win, but pending achievements are flushed
			// either way.
			if (_missionResult.win)
				ProcessWinAchievements();
			
			Env.achievements.Flush();
		}
		
		void ProcessWinAchievements()
		{
			// KillBoss is processed on every win. The mission reference comes from the last played
			// mission id, or from the current mission when that id is empty.
			string playedMissionId = Env.play.rules.gameState.LastPlayedMissionID;
			Env.achievements.Process(AchievementType.KillBoss, playedMissionId);
			
			MissionRef mission = null;
			if (!String.IsNullOrEmpty(playedMissionId))
				mission = Env.play.reference.Get<MissionRef>(playedMissionId);
			else
				mission = PrototypeGame.Mission.Ref;
			
			// Special modes count as PvP wins. Otherwise the mission_type decides, and types other
			// than open and challenge add nothing beyond KillBoss.
			if (PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel)
				Env.achievements.Process(AchievementType.WinPVP);
			else
			{
				switch (mission.mission_type)
				{
				case MissionType.open:
					Env.achievements.Process(AchievementType.CompleteContract);
					break;
				case MissionType.challenge:
					Env.achievements.Process(AchievementType.CompleteChallenge);
					break;
				}
			}
		}

		void PrecompileShaders()
		{
			// Shader.Find loads the named shader while creating a throwaway material during
			// loading; the material is not kept.
			Material dummy = new Material(Shader.Find("Unlit/Transparent Colored"));
			dummy.color = Color.black;
		}

		void FreezeGraphics()
		{
			PlayerController.PlayerCameraController.SetControl(false);
			DisableWorldCameraRendering();
		}

		void DisableWorldCameraRendering()
		{
			GameObject worldCameraObj = GameObject.Find("WorldCamera");
			if (worldCameraObj != null)
			{
				var worldCamera = worldCameraObj.camera;
				if (worldCamera != null)
				{
					// A culling mask of 0 renders no layers, and Nothing skips clearing, so the
					// world camera stops drawing and leaves the last frame on screen.
					worldCamera.cullingMask = 0;
					worldCamera.clearFlags = CameraClearFlags.Nothing;
				}
			}
		}

		void SubscribeToEvents()
		{
			GameMessenger.Get<MessageGame>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
			GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageClearAfterCutscene>().Subscribe(this);
            GameMessenger.Get<MessageCheckPointTriggered>().Subscribe(this);
		}

		#region LevelLoadedMessage.ISubscriber
		public void OnLevelLoaded()
		{
			_isLevelLoaded = true;
		}
		#endregion
		
		#region MessageGame.ISubscriber
		public void OnGame(MessageGame.Type messageType)
		{
			switch (messageType)
			{
			// Time scale is reset, and unless the tutorial finishes the mission itself, the menu
			// is loaded.
			case MessageGame.Type.LevelFinished:
				Env.playTime.ResetTimeScale();
				if (!TutorialProps.MissionFinishedByTutorial)
				{
                    Env.netflow.EnableExceptionsHandling();
                    LevelLoader.LoadMenu();
				}
				break;
			case MessageGame.Type.GameplayFinished:
				// Time is frozen before the armor damage is copied into the result and FinishLevel
				// submits it.
				Env.playTime.PushTimeScale(0);
				_missionResult.armorSufferedDamage = _playerController.CurrentArmorSufferedDamage;
				FinishLevel();
				break;
			}
		}
		#endregion

		#region MessageFinalSequence.ISubscriber

		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// Any final-sequence type stops gameplay; OnClearAfterCutscene restarts it.
			isGameplayActive = false;
		}
		#endregion

		#region MessageClearAfterCutscene.ISubscriber impl
		public void OnClearAfterCutscene()
		{
			isGameplayActive = true;
		}

        #endregion

        #region MessageCheckPointTriggered

        public void OnCheckPointTriggered()
        {

        }

        /// <summary>
        /// In endless mode, if the protagonist is standing at its target node and the timer is
        /// running, the countdown is reset to the mission time and paused for the move. After one
        /// second, if the current room has no units, a Forward input is sent.
        /// </summary>
        public void OnPlayerStartedMovingToCheckPoint()
        {
			if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsEndless &&
			    _playerController != null && _playerController.Protagonist != null &&
			    _playerController.Protagonist.travelingBehaviour.CurrentNode == _playerController.Protagonist.travelingBehaviour.TargetNode &&
			    _missionTimer != null && !_missionTimer.IsPaused()) {
				int duration = PrototypeGame.Mission.Ref.time;
				_missionTimer.StartCountdown(duration, false);
				_missionTimer.Pause();
			}

			if (_autorunningWait == null)
			{
				_autorunningWait = new WaitForSecondsOperation(1f, gameObject);
				_autorunningWait.finished += () =>
				{
					// Skipped when the controller has been destroyed or the wait ended with an
					// exception.
					if (_instance != null && _autorunningWait.exception == null)
					{
						var unitsCount = _playerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units.Count;
						if (unitsCount == 0)
						{
							GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Forward, true);
						}
						// Cleared so the next checkpoint move can start a new wait.
						_autorunningWait = null;
					}
				};
			}
        }
		
        public void OnPlayerFinishedMovingToCheckPoint()
        {
			// On arrival in endless mode, the countdown restarts at the mission's full time.
			if (PrototypeGame.Mission.IsEndless) {
				int duration = PrototypeGame.Mission.Ref.time;
				_missionTimer.StartCountdown(duration, false);
			}
        }
		#endregion

		#region MessageUnitDied.ISubscriber
		public void OnUnitDied( Unit unit, IWeapon weapon, Hitable hitable )
		{
			// Removes the dead unit's plate from the HUD.
			GameMessenger.Get<MessageUnitPlateRemove>().Send(unit);
		}
		#endregion
		
		#region MessageTargetExplosionOccured.ISubscriber
		public void OnTargetExplosionOccured(ExplosiveActor actor)
		{
			// Removes the exploded actor's plate.
			GameMessenger.Get<MessageUnitPlateRemove>().Send(actor);
		}
		#endregion
		
		#region MessageBombPlanted impl
		public void OnBombPlanted()
		{
			if (_missionTimer != null)
			{
				// Example: with 120 seconds left and secondary_time 45, the countdown becomes 45.
				// With secondary_time 0 and 120 left it becomes 60, and with 30 left it is raised
				// to 60. A nonzero secondary_time never lengthens it.
				int timeLeft = _missionTimer.TimeLeft();
				if (PrototypeGame.Mission.Ref.secondary_time < timeLeft )
				{
					timeLeft = PrototypeGame.Mission.Ref.secondary_time;
					if (timeLeft == 0)
					{
						timeLeft = 60;
					}
					_missionTimer.StartCountdown(timeLeft, PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel);
					_missionTimer.PlayTimerUpdated();
				}
			}
		}
		#endregion

		#region MessageObjectiveResult

		public void OnObjectiveResult (ObjectiveResult result)
		{
			// Each objective result overwrites the win flag, so the last result received decides
			// it.
			_missionResult.win = ObjectiveController.IsVictory (result);
			Env.gameAnalytics.OnObjectiveResult (result);
		}
        #endregion
	}
}
