/*
 * Drives the switch into a gameplay level. The static Load shows the loading screen and, from its
 * callback, clears downloaded packs and loads the loader scene; a LevelLoader component, once
 * started, survives scene changes, announces that loading began and runs LoadingCoroutine. That
 * coroutine picks the mission's rooms, loads every asset pack they need, loads, links and batches
 * the rooms, fills the unit pool and finally spawns music and the gameplay controller. Completion
 * needs both a player-loaded and a gameplay-loaded message, in either order, after which the
 * loader destroys itself and hands a callback to the loading screen. The static _startedFromLoad
 * flag carries state across the scene change.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;

	using Debug = UnityEngine.Debug;

	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Gameplay;
	using Zenmetor.ContractKiller3.Model;

	public class LevelLoader : MonoBehaviour, GameplayLoadedMessage.ISubscriber, PlayerLoadedMessage.ISubscriber
	{
		private const string LOADER_SCENE_NAME = "LevelLoader";

		/// <summary>
		/// Static so the value set in Load's callback is still there when LoadingCoroutine runs
		/// after the scene change; it decides whether the mission's room list is copied.
		/// </summary>
		private static bool _startedFromLoad = false;

		/// <summary>
		/// CheckLoadCompletion tears the loader down only once both flags are true, and the two
		/// messages may arrive in either order.
		/// </summary>
		private bool _playerLoaded = false;
		private bool _gameplayLoaded = false;

		/// <summary>
		/// The flag, the pack cleanup and the scene switch all run inside the callback handed to
		/// the loading screen's Show, not directly in Load.
		/// </summary>
		public static void Load()
		{
			LoadingScreenStrategyGame loadingScreenStrategy = new LoadingScreenStrategyGame();
			loadingScreenStrategy.Show(
				delegate
				{
					_startedFromLoad = true;

					OnLoadLevel();

					// The breadcrumb text is the target scene name with a load_level: prefix.
					Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.LOADER_SceneName));
					Application.LoadLevel(Env.props.SKU.Runtime.LOADER_SceneName);
				});
		}

		/// <summary>
		/// Unlike Load, switches scenes at once with no loading screen and leaves _startedFromLoad
		/// unchanged.
		/// </summary>
		public static void LoadMenu()
		{
			OnLoadLevel();

			Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.MENU_SceneName));
			Application.LoadLevel(Env.props.SKU.Runtime.MENU_SceneName);
		}

		public static void LoadBoot()
		{
			OnLoadLevel();

			// Loads by build index 0, the first scene in the build settings, rather than by name.
			Application.LoadLevel(0);
		}

		public static void PrepareGameplay()
		{
			Utils.LoadAndInstantiate("Gameplay/Prefabs/GameplayController");
		}

		public static void LoadMusic()
		{
			// The prefab path is read from reference data under the key emotion_music_prefab_path.
			string musicPrefabPath = RefUtils.GetString(Env.play.reference, "emotion_music_prefab_path");
			Utils.LoadAndInstantiate(musicPrefabPath);
		}

		protected void Start()
		{
			// Reset here as well as at field initialisation so completion is counted from this
			// start only.
			_playerLoaded = _gameplayLoaded = false;

			// Subscribing happens before GameplayLoadStartedMessage is sent and before the
			// coroutine starts, so loaded messages raised later in that sequence reach this
			// instance.
			GameMessenger.Get<PlayerLoadedMessage>().Subscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);

			// Keeps this object and its running coroutine alive across later scene loads until
			// CheckLoadCompletion destroys it.
			DontDestroyOnLoad(this);

			GameMessenger.Get<GameplayLoadStartedMessage>().Send();

			StartCoroutine(LoadingCoroutine());
		}

		private void OnDestroy()
		{
			// Removes this instance from both messages so it is not called after destruction.
			GameMessenger.Get<PlayerLoadedMessage>().Unsubscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Unsubscribe(this);
		}

		public void OnPlayerLoaded()
		{
			_playerLoaded = true;
			CheckLoadCompletion();
		}

		public void OnGameplayLoaded()
		{
			_gameplayLoaded = true;
			CheckLoadCompletion();
		}

		private void OnLoadingScreenSkipped()
		{
			// Callback given to LoadingScreen.LoadComplete: the screen is hidden and the level
			// announced before asset cleanup.
			LoadingScreen.Hide();
			GameMessenger.Get<LevelLoadedMessage>().Send();

			// Unused asset unloading is pushed three frames later instead of running in the same
			// frame as the LevelLoadedMessage handlers.
			DelayedCall.ExecuteAfterFrames(
				delegate
				{
					Resources.UnloadUnusedAssets();
				},
				3);
		}

		//-----------------------------------------------------------------------------------------
		private static void OnLoadLevel()
		{
			// clean up downloaded packs
			Env.dlc.dlc.UnloadTemporarilyLoadedPacks();
			// These unload passes run before every scene switch made by Load, LoadMenu and
			// LoadBoot.
			Env.dlc.dlc.TryUnloadPacks();
			Env.dlc.dlc.TryUnloadUnusedPacks();

			// The screens manager is told about the level change only when an instance exists.
			if (ScreensManager.Instance != null)
			{
				ScreensManager.Instance.OnLoadLevel();
			}
		}
		//-----------------------------------------------------------------------------------------
		void CheckLoadCompletion()
		{
			// Called from both loaded callbacks; only the second of the two to arrive passes this
			// check.
			if (_playerLoaded && _gameplayLoaded)
			{
				Debug.Log("loading complete");

				// destroy our self
				Destroy(gameObject);

				LoadingScreen.LoadComplete(OnLoadingScreenSkipped);
			}
		}
		//-----------------------------------------------------------------------------------------
		private IEnumerator LoadingCoroutine()
		{
			// The resources manager finishes its gameplay unload before anything for the level is
			// loaded.
			yield return StartCoroutine(Env.resourcesManager.UnloadForGameplay());

			PrototypeGame.RecordLevelLoadStart();

			List<RoomWaveSet> waveSets = null;

			if (_startedFromLoad)
			{
				// A new list, so removing unique rooms below changes only this copy and not the
				// mission reference's room_wave_sets.
				waveSets = new List<RoomWaveSet>(PrototypeGame.Mission.Ref.room_wave_sets);
			}
			else
			{
				// "force singleton creation"
				Singleton sing = Singleton.Instance;
			}

			// A null Env.qualitySettings counts as not low-end.
			bool isLowEnd = Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.simplifiedGameplayEnvironment;
			bool emModeTicketUsed = PrototypeGame.Mission.IsEndless && PrototypeGame.Mission.ticket != null;

			// Unique rooms are the first unique_rooms_count wave sets. Example: 6 wave sets with
			// unique_rooms_count 2 on a low-end device leaves the last 4 and sets uniqueRoomsCount
			// to 0; otherwise uniqueRoomsCount copies the reference value.
			if ((isLowEnd || emModeTicketUsed) && PrototypeGame.Mission.Ref.unique_rooms_count > 0)
			{
				waveSets.RemoveRange(0, PrototypeGame.Mission.Ref.unique_rooms_count);
				PrototypeGame.Mission.uniqueRoomsCount = 0;
			}
			else
			{
				PrototypeGame.Mission.uniqueRoomsCount = PrototypeGame.Mission.Ref.unique_rooms_count;
			}

			// Built before pack loading because the overrides change which enemy appearances, and
			// so which packs, are required.
			var enemyOverrides = GetEnemiesAppearanceOverrides();

			// load packs
			yield return StartCoroutine(LoadNeededPacksCoroutine(waveSets, enemyOverrides));
			
			// The nav mesh is chosen from the rooms left after trimming.
			string navMesh = GetNavMesh(Env.play.reference, waveSets);
			Navigation.Load(navMesh);

			// Rooms load additively, then one frame passes before LinkRooms looks them up by name
			// in Level.Instance.Rooms.
			LoadRooms(waveSets);

			yield return null;

			LinkRooms(waveSets);

			// Checked before the unit pool is filled and before RoomBatcher runs on each room.
			foreach (var room in Level.Instance.Rooms)
			{
				StaticBatchChecker.Check(room.gameObject);
			}

			//Init unit pool
			Level.Instance.UnitsPool.Init(navMesh, PrototypeGame.Mission.Ref.chapter_id,
				Env.qualitySettings.Quality.currentQuality.AIDifferentAppearances, Env.play.reference, enemyOverrides);
			
			foreach (var room in Level.Instance.Rooms)
			{
				RoomBatcher.Batch(room);
			}
			
			yield return new WaitForEndOfFrame();
			
			SpawnRoomDoors();
			
			FillRoomsNavigationPivots();

			//Delaying navmesh release
			if (!PrototypeGame.Mission.IsEndless)
			{
				// Released only after FillRoomsNavigationPivots has read pivots from it; endless
				// missions keep it loaded.
				Navigation.Release();
			}
			
			// Runs after doors and pivots are in place, chaining player nodes in
			// Level.Instance.Rooms order.
			ConnectRoomsPlayerNodes();
			
			yield return new WaitForEndOfFrame();

			foreach (var room in Level.Instance.Rooms)
			{
				// Includes spawn actions on inactive objects; one frame is yielded per room to
				// spread the caching work.
				SS.Action_Spawn[] allSpawnActions = room.GetComponentsInChildren<SS.Action_Spawn>(true);
				
				foreach (SS.Action_Spawn spawnAction in allSpawnActions)
				{
					Level.Instance.UnitsPool.CacheUnits(spawnAction.GetEnemyTypes());
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			foreach (var room in Level.Instance.Rooms)
			{
				// Every room ends deactivated after its units have been cached.
				room.gameObject.SetActive(false);
			}

			// start streaming of additional resources required for gameplay
			LoadMusic();
			// The gameplay controller is created only after rooms, pools and navigation are ready.
			PrepareGameplay();
			Env.playTime.ResetTimeScale();
			Utils.LoadAndInstantiate("Effects/Prefabs/ShadowBlobs");
		}

		private void LoadRooms(List<RoomWaveSet> waveSets)
		{
			foreach (RoomWaveSet waveSet in waveSets)
			{
				// One additive load per wave set, in list order.
				Room.LoadAdditive(waveSet.Room);
			}
		}
		//-----------------------------------------------------------------------------------------
		private Dictionary<string, EnemyAppearanceRef> GetEnemiesAppearanceOverrides()
		{
			// Maps each enemy appearance id whose tag matches the opponent skin's appearance to
			// that skin appearance. Stays empty when the mission has no OpponentSkinId or the skin
			// has no skinAppearance.
			Dictionary<string, EnemyAppearanceRef> structure = new Dictionary<string, EnemyAppearanceRef>();

			// find skin override
			if (!string.IsNullOrEmpty(PrototypeGame.Mission.OpponentSkinId))
			{
				PlayerBodySkinRef bodySkinRef = Env.play.reference.Get<PlayerBodySkinRef>(PrototypeGame.Mission.OpponentSkinId);

				if (!string.IsNullOrEmpty(bodySkinRef.skinAppearance))
				{
					EnemyAppearanceRef skinEnemyAppearance = Env.play.reference.Get<EnemyAppearanceRef>(bodySkinRef.skinAppearance);

					IEnumerable<EnemyAppearanceRef> enumerable = Env.play.reference.GetAll<EnemyAppearanceRef>().Where(
						ea => ea.enemy_appearance_tag == skinEnemyAppearance.enemy_appearance_tag);

					foreach (EnemyAppearanceRef ea in enumerable)
						structure.Add(ea.id, skinEnemyAppearance);
				}
			}

			return structure;
		}
		//-----------------------------------------------------------------------------------------
		private IEnumerator LoadNeededPacksCoroutine(List<RoomWaveSet> waveSets, Dictionary<string, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			Env.dlc.dlc.TryUnloadPacks();

			// Pack ids kept in first-seen order without duplicates, gathered from room scenes, the
			// mission pack_id, a trial weapon, per-room enemy, sentry and drone appearances,
			// equipped weapons the rooms use, equipped support drones, the body skin and PvP boss
			// drone weapons.
			var required_packs = new List<string>();
			
			foreach (var room in waveSets.Select(w => w.Room))
			{
				string packId = Env.dlc.dlc.GetPackIdWithScene(room);

				if (!string.IsNullOrEmpty(packId) && !required_packs.Contains(packId))
					required_packs.Add(packId);
			}
			
			if (PrototypeGame.Mission.Ref != null)
			{
				if (!string.IsNullOrEmpty(PrototypeGame.Mission.Ref.pack_id))
				{
					// Example: a pack_id of "a,,b" splits into "a", "" and "b"; the empty entry is
					// skipped.
					string[] packs = PrototypeGame.Mission.Ref.pack_id.Split(",".ToCharArray());

					foreach (var packId in packs)
					{
						if (!string.IsNullOrEmpty(packId) && !required_packs.Contains(packId))
							required_packs.Add(packId);
					}

				}

				//Trial weapon
				if (PrototypeGame.Mission.Ref.mission_type == MissionType.trial)
				{
					PlayerWeaponRef weaponRef = PrototypeGame.Mission.Ref.weapon_trial_item.item as PlayerWeaponRef;
					string packId = weaponRef.pack_id;

					if (!string.IsNullOrEmpty(packId))
					{
						if (!required_packs.Contains(packId))
							required_packs.Add(packId);
					}
				}

				List<SentryGunAppearanceRef> allSentryGunAppearances = Env.play.reference.GetAll<SentryGunAppearanceRef>();
				List<DroneAppearanceRef> allDroneAppearances = Env.play.reference.GetAll<DroneAppearanceRef>();

				// Walks the reference's full room_wave_sets, not the trimmed waveSets, so rooms
				// removed above still add appearance packs; wave sets with an empty room id are
				// skipped.
				foreach (RoomWaveSet roomSet in PrototypeGame.Mission.Ref.room_wave_sets)
				{
					if (string.IsNullOrEmpty(roomSet.Room))
					{
						continue;
					}

					RoomRef room = Env.play.reference.Get<RoomRef>(roomSet.Room);

					// Receives the skin overrides built earlier, so the appearance list already
					// includes any opponent skin replacements.
					IEnumerable<EnemyAppearanceRef> appearences =
						EnemyAppearanceController.GetAppearanceRefs(
							navmeshId: room.nav_mesh,
							chapter: PrototypeGame.Mission.Ref.chapter_id,
							reference: Env.play.reference,
							enemyAppearanceOverrides: enemyAppearanceOverrides);

					foreach (EnemyAppearanceRef app in appearences)
					{
						var packs = app.pack_id.Split(",".ToCharArray());

						foreach (var pack_id in packs)
						{
							if (!string.IsNullOrEmpty(pack_id) && !required_packs.Contains(pack_id))
								required_packs.Add(pack_id);
						}
					}

					// sentry gun appearances
					foreach (SentryGunAppearanceRef app in allSentryGunAppearances)
					{
						// Sentry and drone appearances belong to a room when their navmesh_id
						// equals the room's nav_mesh, and each may list several comma-separated
						// packs.
						if (app.navmesh_id == room.nav_mesh && !string.IsNullOrEmpty(app.pack_id))
						{
							var packs = app.pack_id.Split(",".ToCharArray());

							foreach (var pack_id in packs)
							{
								if (!string.IsNullOrEmpty(pack_id) && !required_packs.Contains(pack_id))
									required_packs.Add(pack_id);
							}
						}
					}

					// drone appearances
					foreach (DroneAppearanceRef app in allDroneAppearances)
					{
						if (app.navmesh_id == room.nav_mesh && !string.IsNullOrEmpty(app.pack_id))
						{
							var packs = app.pack_id.Split(",".ToCharArray());

							foreach (var pack_id in packs)
							{
								if (!string.IsNullOrEmpty(pack_id) && !required_packs.Contains(pack_id))
									required_packs.Add(pack_id);
							}
						}
					}
				}
			}

			// find weapon packs used in the rooms
			foreach (var weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				PlayerWeaponRef weaponRef = Env.play.reference.Get<PlayerWeaponRef>(weaponId);
				
				// A weapon's pack is required only when some remaining wave set names its type in
				// Weapon1 or Weapon2.
				bool q(RoomWaveSet ws) { return ws.Weapon1 == weaponRef.Get_type() || ws.Weapon2 == weaponRef.Get_type(); }

				if (waveSets.Any(q))
				{
					string packId = weaponRef.pack_id;

					if (!string.IsNullOrEmpty(packId) && !required_packs.Contains(packId))
						required_packs.Add(packId);
				}
			}

			// Find drone packs
			foreach (var weaponData in Env.play.rules.GetEquippedSupportDroneWeaponsData())
			{
				SupportDroneWeaponRef weaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(weaponData.Id);
				string packId = weaponRef.pack_id;

				if (!string.IsNullOrEmpty(packId) && !required_packs.Contains(packId))
					required_packs.Add(packId);
			}

			//Find player appearance packs
			yield return null;

			string bodySkin = Env.play.rules.gameState.Inventory.GetEquippedBodySkin();
			PlayerBodySkinRef bodySkinRef = Env.play.reference.Get<PlayerBodySkinRef>(bodySkin);

			if (!string.IsNullOrEmpty(bodySkinRef.pack_id) && !required_packs.Contains(bodySkinRef.pack_id))
				required_packs.Add(bodySkinRef.pack_id);

			//Find PVP appearances packs
			yield return null;

			// Needs boss data, a drone with a non-empty id and a weapon list; null weapon entries
			// are skipped.
			if (PrototypeGame.Mission.pvpBossData != null
			    && PrototypeGame.Mission.pvpBossData.drone_data != null
			    && !string.IsNullOrEmpty(PrototypeGame.Mission.pvpBossData.drone_data.Id)
			    && PrototypeGame.Mission.pvpBossData.drone_weapons_data != null)
			{
				foreach (var weaponData in PrototypeGame.Mission.pvpBossData.drone_weapons_data)
				{
					if (weaponData == null)
						continue;

					SupportDroneWeaponRef weaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(weaponData.Id);
					string packId = weaponRef.pack_id;

					if (!string.IsNullOrEmpty(packId) && !required_packs.Contains(packId))
						required_packs.Add(packId);
				}
			}

			//Load packs asynchronously
			yield return null;

			foreach (var p in required_packs)
			{
				// A pack that is already loading is polled each frame until its status changes
				// before anything else is decided for it.
				while (Env.dlc.dlc.GetPackStatus(p) == DLC.AssetBundlePack.Status.Loading)
					yield return null;

				// Loads only when asset bundles are in use and the pack is not UpToDate; the
				// callback sets the captured flag, which is polled each end of frame, so packs
				// load one after another.
				if (Env.props.UseAssetBundles && (Env.dlc.dlc.GetPackStatus(p) != DLC.AssetBundlePack.Status.UpToDate))
				{
					bool loaded = false;
					Env.dlc.dlc.Load(p, () => loaded = true, false, false, false);
					
					while (!loaded)
						yield return new WaitForEndOfFrame();
				}
			}

			yield return null;
		}
		//-----------------------------------------------------------------------------------------
		void LinkRooms(List<RoomWaveSet> waveSets)
		{
			// Each wave set claims the first unclaimed room whose name equals its room id, so
			// repeated ids bind to different Room objects. Example: ids A, B, A with rooms A1, B1,
			// A2 gives A1, B1, A2.
			List<Room> remainingRooms = new List<Room>(Level.Instance.Rooms);
			Room prevRoom = null;
			for (int i = 0; i < waveSets.Count; i++)
			{
				RoomWaveSet roomID = waveSets[i];
				Room room = remainingRooms.Find(
					delegate(Room r)
					{
						return r.name.Equals(roomID.Room);
					}
				);
				room.Setup(roomID);

				// Non-endless missions activate every room; endless ones activate only the first
				// uniqueRoomsCount, which is 0 after trimming, leaving all inactive.
				bool active = true;
				if (PrototypeGame.Mission.IsEndless)
				{
					active = i < PrototypeGame.Mission.uniqueRoomsCount;
				}
				room.Init(active);

				// Each room is connected to the room before it in wave order; the first room has
				// no predecessor.
				if (prevRoom != null)
				{
					room.ConnectTo(prevRoom);
				}

				remainingRooms.Remove(room);
				prevRoom = room;
			}
		}
		//-----------------------------------------------------------------------------------------
		void ConnectRoomsPlayerNodes()
		{
			Room prevRoom = null;
			foreach (Room room in Level.Instance.Rooms)
			{
				// Unity's object-to-bool conversion, so a null or destroyed prevRoom counts as
				// false.
				if (prevRoom)
				{
					// If the previous finish node already links onward, the join to this room's
					// start node begins from its first linked node instead.
					UnitNode node = prevRoom.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
					if (node.Links.Count > 0)
						node = node.Links[0].LinkedNode;

					UnitNode.Connect(node, room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)));
					node.Links[0].UseNavMesh = false;
				}

				prevRoom = room;
			}
		}
		//-----------------------------------------------------------------------------------------
		static UnitNode FindLastTransitionalNode(UnitNode node)
		{
			// Follows first links while the next node is transitional and returns the last such
			// node, or the input node when it has no links or its first successor is not
			// transitional.
			while (node.Links.Count > 0)
			{
				UnitNode next = node.Links[0].LinkedNode;
				if (next.IsTransitional)
				{
					node = next;
				}
				else
				{
					break;
				}
			}

			return node;
		}
		//-----------------------------------------------------------------------------------------
		private void SpawnRoomDoors()
		{
			foreach (Room room in Level.Instance.Rooms)
			{
				room.SpawnDoors();
			}
		}
		//-----------------------------------------------------------------------------------------
		private void FillRoomsNavigationPivots()
		{
			foreach (Room room in Level.Instance.Rooms)
			{
				// The pivot is looked up by the room's object name, the same name LinkRooms
				// matched against wave set room ids.
				NavigationPivot pivot = Navigation.GetPivotForRoom(room.name);		
				room.SetNavigationPivot(pivot);
			}
		}
		//-----------------------------------------------------------------------------------------
		private static string GetNavMesh(IReference reference, List<RoomWaveSet> waveSets)
		{
			// Distinct nav mesh ids are collected in room order, but only the first is returned,
			// which is the first nav mesh of the first room that has any.
			List<string> nav_meshes = new List<string>();

			foreach (RoomWaveSet waveSet in waveSets)
			{
				RoomRef room = reference.Get<RoomRef>(waveSet.Room);
				IEnumerable<string> roomNavMeshes = room.GetNavMeshes();
				foreach (string navmesh in roomNavMeshes)
				{
					if (!nav_meshes.Contains(navmesh))
					{
						nav_meshes.Add(navmesh);
					}
				}
			}

			return nav_meshes[0];
		}
	}

	public class LoadingLogger : LoggerSingleton<LoadingLogger>
	{
		/// <summary>
		/// Nested logger that sets the logger name App.Loading in its constructor.
		/// </summary>
		private class Logger : LoggerSingleton<LoadingLogger>
		{
			public Logger()
			{
				SetLoggerName("App.Loading");
			}
		}

		public static void Info(string text)
		{
			// Time.realtimeSinceStartup is unscaled real time in seconds since the application
			// started.
			float sinceStartup = Time.realtimeSinceStartup;
			string text2 = "(***) Time since startup: " + sinceStartup.ToString() + " ";
		}

		public static void Warn(string text)
		{
			float sinceStartup = Time.realtimeSinceStartup;
			string text2 = "(***) Time since startup: " + sinceStartup.ToString() + " ";
		}
	}

}
