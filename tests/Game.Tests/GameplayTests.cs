using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.ContractKiller3.Gameplay;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.SupportDrone;
using Zenmetor.Destructible;

namespace Game.Tests
{
	/// <summary>
	/// The gameplay in a mission of one room that the test builds (the rooms are scenes, which don't exist
	/// here): the game boots, the mission starts as the briefing starts it, its level loader loads the
	/// level and the gameplay with its player, and the room's enemies spawn from the pool and run their
	/// own AI.
	/// </summary>
	public class GameplayTests
	{
		#region Mission

		/// <summary>
		/// Records what the gameplay tells everyone.
		/// </summary>
		internal class Recorder : GameplayLoadedMessage.ISubscriber, MessageUnitDied.ISubscriber, MessageObjectiveResult.ISubscriber,
			MessageBombPlanted.ISubscriber, MessageShotOccured.ISubscriber, MessageSupportDroneWeaponShooting.ISubscriber,
			MessageMissionTimeRemaining.ISubscriber
		{
			public bool gameplayLoaded;
			public readonly List<Unit> died = new List<Unit>();
			public readonly List<ObjectiveResult> results = new List<ObjectiveResult>();
			public int bombsPlanted;
			public readonly List<int> timeRemaining = new List<int>();
			/// <summary>When each shot was heard, by weapon.</summary>
			public readonly Dictionary<Weapon, List<float>> shots = new Dictionary<Weapon, List<float>>();
			public readonly List<float> droneBursts = new List<float>();

			public Recorder()
			{
				GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
				GameMessenger.Get<MessageUnitDied>().Subscribe(this);
				GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
				GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
				GameMessenger.Get<MessageShotOccured>().Subscribe(this);
				GameMessenger.Get<MessageSupportDroneWeaponShooting>().Subscribe(this);
				GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
			}

			public List<float> ShotsOf(Weapon weapon)
			{
				List<float> times;
				return shots.TryGetValue(weapon, out times) ? times : new List<float>();
			}

			public void OnGameplayLoaded() { gameplayLoaded = true; }
			public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable) { died.Add(unit); }
			public void OnObjectiveResult(ObjectiveResult result) { results.Add(result); }
			public void OnBombPlanted() { ++bombsPlanted; }
			public void OnSupportDroneWeaponShooting(ISupportDroneWeapon weapon) { droneBursts.Add(Time.time); }
			public void OnMissionTimeRemaining(int time) { timeRemaining.Add(time); }

			public void OnShotOccured(Weapon weapon)
			{
				if (!shots.ContainsKey(weapon))
					shots[weapon] = new List<float>();
				shots[weapon].Add(Time.time);
			}
		}

		/// <summary>
		/// Boots the game and starts the mission in a room of the given nodes (PlayMission).
		/// </summary>
		static Recorder StartMission(string missionId, Action<GameObject> addNodes, string objectiveParameter = null)
		{
			TestGame.Boot();
			MissionDescriptor mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(missionId));
			if (objectiveParameter != null)
				mission.Ref.objective_parameter = objectiveParameter;
			var recorder = new Recorder();
			PlayMission(mission, addNodes);
			return recorder;
		}

		/// <summary>
		/// Starts the mission as the briefing's Fight does (PrototypeGame.Start) and plays the engine's
		/// part of its load, whose scenes don't exist here: the Loader scene brings the LevelLoader, and
		/// each room scene that the loader adds (the mission's rooms, in their order) is made with a
		/// player start and the given nodes, which are given the room's node set. Returns when the
		/// gameplay is active.
		/// </summary>
		internal static void PlayMission(MissionDescriptor mission, Action<GameObject> addNodes)
		{
			PlayMission(() =>
			{
				PrototypeGame.Mission = mission;
				PrototypeGame.Start();
			}, addNodes);
		}

		/// <summary>
		/// The same, for a mission that the given screen's action starts (it sets PrototypeGame.Mission
		/// and calls PrototypeGame.Start, at once or once the server has answered).
		/// </summary>
		internal static void PlayMission(Action start, Action<GameObject> addNodes)
		{
			start();
			TestGame.RunUntil(() => Application.loadedLevelName == Env.props.SKU.Runtime.LOADER_SceneName, 30);
			new GameObject("LevelLoader").AddComponent<LevelLoader>();

			List<RoomWaveSet> waveSets = PrototypeGame.Mission.Ref.room_wave_sets;
			TestGame.RunUntil(() => Application.loadedLevelName == waveSets[waveSets.Count - 1].Room, 300);
			foreach (RoomWaveSet waveSet in waveSets)
			{
				var roomObject = new GameObject(waveSet.Room);
				var nodes = new GameObject(waveSet.NodeSet);
				nodes.transform.parent = roomObject.transform;
				nodes.AddComponent<UnitNodesSet>();
				Node<PlayerNode>(nodes, "Start", Vector3.zero).Type = PlayerNode.NodeType.Start;
				addNodes(nodes);
				roomObject.AddComponent<Room>();
			}

			TestGame.RunUntil(() => GameplayController.Present && GameplayController.isGameplayActive, 600);
		}

		/// <summary>
		/// The player's finger: keeps the view (the protagonist's look, which the shots follow from the
		/// camera) on the point and holds the trigger until done, once a tap has zoomed the view in.
		/// </summary>
		internal static void FireAt(Func<Vector3> point, Func<bool> done, int maxFrames)
		{
			ZoomIn();
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
			for (int frame = 0; !done(); frame++)
			{
				if (frame == maxFrames)
					throw new TimeoutException("not reached in " + maxFrames + " frames");
				Vector3 eye = Camera.main.transform.position;
				GameplayController.PlayerController.Protagonist.aimingBehaviour.lookOrientation = Quaternion.LookRotation(point() - eye);
				EngineHost.RunFrame();
			}
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
		}

		/// <summary>
		/// The fire button's tap that zooms the view in, when it isn't.
		/// </summary>
		internal static void ZoomIn()
		{
			if (GameplayController.PlayerController.PlayerCameraController.isZoomed)
				return;
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
			EngineHost.RunFrame();
		}

		/// <summary>
		/// Shoots the unit (at the point of it given) until it is destroyed.
		/// </summary>
		internal static void Kill(Unit unit, Func<Vector3> point)
		{
			FireAt(point, () => unit.destructible.isDestructed, 900);
		}

		internal static Vector3 HeadOf(Unit unit)
		{
			return unit.transform.Find("Head").position;
		}

		static void EndMission(Recorder recorder)
		{
			if (recorder != null)
				GameMessenger.UnsubscribeFromAll(recorder);
			PrototypeGame.Mission = null;
			TestGame.Quit();
		}

		internal static T Node<T>(GameObject nodes, string name, Vector3 position) where T : UnitNode
		{
			var node = new GameObject(name);
			node.transform.parent = nodes.transform;
			node.transform.position = position;
			return node.AddComponent<T>();
		}

		/// <summary>
		/// A spawn of the room: the guards of the given types on the given nodes.
		/// </summary>
		internal static SS.Action_Spawn Spawn(GameObject nodes, string unitType, params UnitNode[] at)
		{
			var spawn = new GameObject("Spawn").AddComponent<SS.Action_Spawn>();
			spawn.transform.parent = nodes.transform;
			foreach (UnitNode node in at)
			{
				spawn.enemyTypes.Add(unitType);
				spawn.spawnNodes.Add(node);
			}
			return spawn;
		}

		/// <summary>
		/// The level HUD's button of a usable weapon (the HUD is a scene): the weapon (the sticky grenade, the knife, the
		/// LAW rocket) taken in hand and, once it is ready, thrown at the unit.
		/// </summary>
		internal static void ThrowAt(CountableItemType weapon, Unit target)
		{
			var usable = GameplayController.PlayerController.GetComponent<PlayerUsableWeaponController>();
			bool ready = false;
			usable.StartUsing(weapon, () => ready = true);
			TestGame.RunUntil(() => ready, 30);
			// A grenade in hand draws its arc; the other weapons draw none.
			Assert.Equal(weapon == CountableItemType.sticky_grenade, UnityEngine.Object.FindObjectOfType<Zenmetor.ContractKiller3.HUD.BallisticTrajectory>() != null);
			usable.Throw(Camera.main.transform.forward, target, null);
		}

		internal static List<Unit> Enemies
		{
			get { return GameplayController.CurrentRoom.UnitController.Units; }
		}

		static PlayerWeapon PlayerGun
		{
			get { return (PlayerWeapon)((PlayerWeaponBehaviour)GameplayController.PlayerController.Protagonist.weaponBehaviour).weapon; }
		}

		static string StateOf(BaseAIUnit unit)
		{
			return ((IDebugInfo)unit.messaging).DebugInfo;
		}

		internal static void RunFor(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end)
				EngineHost.RunFrame();
		}

		static void NoNodes(GameObject nodes)
		{
		}

		#endregion

		#region Damage

		[Fact]
		public void ADestructibleDiesOnceAndItsActorIsToldOnce()
		{
			TestGame.Reset();
			try
			{
				var actor = new GameObject("Crate").AddComponent<DestructibleActor>();
				var body = new GameObject("Body");
				body.transform.parent = actor.transform;
				var destructible = body.AddComponent<Zenmetor.Destructible.Destructible>();
				int destructed = 0;
				actor.destructedEvent += (a, w, d, h) => ++destructed;

				Assert.Equal(DamageResult.Damaged, destructible.ReceiveDamage(null, new DamageDescription(60f)));
				Assert.Equal(40f, destructible.hp);
				Assert.Equal(DamageResult.Destructed, destructible.ReceiveDamage(null, new DamageDescription(60f)));
				Assert.Equal(0f, destructible.hp);
				destructible.Die(null, null, null);
				Assert.Equal(1, destructed);

				// Healing a destroyed object does nothing; Reset brings it back with full health.
				destructible.Heal(50f);
				Assert.Equal(0f, destructible.hp);
				destructible.Reset();
				Assert.False(destructible.isDestructed);
				Assert.Equal(100f, destructible.hp);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheShieldAbsorbsFirstAndBlockedHealthCannotBeHealed()
		{
			TestGame.Reset();
			try
			{
				var destructible = new GameObject("Body").AddComponent<Zenmetor.Destructible.Destructible>();
				destructible.Shield = 30f;
				destructible.ReceiveDamage(null, new DamageDescription(20f));
				Assert.Equal(10f, destructible.Shield);
				Assert.Equal(100f, destructible.hp);
				destructible.ReceiveDamage(null, new DamageDescription(20f));
				Assert.Equal(0f, destructible.Shield);
				Assert.Equal(90f, destructible.hp);

				destructible.blockedHP = 25f;
				Assert.Equal(75f, destructible.hp);
				destructible.Heal(50f);
				Assert.Equal(75f, destructible.hp);

				// Unavoidable damage passes everything but never kills; ignored damage changes nothing.
				destructible.ReceiveUnavoidableDamage(500f);
				Assert.Equal(1f, destructible.hp);
				destructible.ignoreDamage = true;
				Assert.Equal(DamageResult.Ignored, destructible.ReceiveDamage(null, new DamageDescription(500f)));
				Assert.False(destructible.isDestructed);

				// A stun hit on an enemy deals no damage.
				var enemyBody = new GameObject("Enemy").AddComponent<AIDestructible>();
				enemyBody.ReceiveDamage(null, new DamageDescription(50f, stun: true), null);
				Assert.Equal(100f, enemyBody.hp);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ArmourCutsEachHitUntilItsDurabilityIsWornOut()
		{
			TestGame.Boot();
			try
			{
				var armorData = new ArmorData { Id = "armor_01" };
				var destructible = new GameObject("Player").AddComponent<ArmoredDestructible>();
				destructible.totalHP = 1000f;
				destructible.Reset();
				destructible.ApplyArmor(new Armor(armorData));

				// An ignored hit does not wear the armour.
				destructible.ignoreDamage = true;
				destructible.ReceiveDamage(null, new DamageDescription(50f), null);
				destructible.ignoreDamage = false;

				// armor_01 takes 20% off each of ten hits, then lets hits through whole.
				for (int i = 0; i < 10; i++)
					destructible.ReceiveDamage(null, new DamageDescription(50f), null);
				Assert.Equal(600f, destructible.hp);
				Assert.Equal(10f, armorData.SufferedDamage);
				destructible.ReceiveDamage(null, new DamageDescription(50f), null);
				Assert.Equal(550f, destructible.hp);

				// The wear belongs to the armour's data: new armour on it is worn out too.
				destructible.ApplyArmor(new Armor(armorData));
				destructible.ReceiveDamage(null, new DamageDescription(50f), null);
				Assert.Equal(500f, destructible.hp);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Weapons

		[Fact]
		public void AnEnemyGunsClipEmptiesAndRefillsAfterItsReloadTime()
		{
			TestGame.Reset();
			try
			{
				var target = new GameObject("Player").AddComponent<Zenmetor.Destructible.Destructible>();
				var gun = new GameObject("Gun").AddComponent<AIWeapon>();
				gun.Init(new AIWeaponProperties { ammoCapacity = 3, damage = 10f, damageInCover = 2f, reloadTime = 1f, shotInterval = 0.2f });
				gun.TargetDestructible = target;

				for (int i = 0; i < 4; i++)
					gun.MakeShotToTarget(Vector3.forward, 1f);
				Assert.Equal(70f, target.hp);
				Assert.Equal(0, gun.ammo);
				Assert.True(gun.isReloading);

				RunFor(0.9f);
				Assert.True(gun.isReloading);
				gun.MakeShotToTarget(Vector3.forward, 1f);
				Assert.Equal(70f, target.hp);

				RunFor(0.2f);
				Assert.False(gun.isReloading);
				Assert.Equal(3, gun.ammo);
				// A harmless shot (multiplier 0) uses a round and deals nothing.
				gun.MakeShotToTarget(Vector3.forward, 0f);
				Assert.Equal(70f, target.hp);
				Assert.Equal(2, gun.ammo);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ThePlayerFiresAtTheShotIntervalAndReloadsAnEmptyClip()
		{
			Recorder recorder = null;
			try
			{
				recorder = StartMission("Mission_6", NoNodes);
				PlayerWeapon gun = PlayerGun;
				// w_sniper_01: 48 rounds a minute, a clip of 5, 2.5 s to reload.
				Assert.Equal(1.25f, gun.shotInterval, 3);
				Assert.Equal(5, gun.ammo);

				ZoomIn();
				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
				RunFor(7f);
				List<float> shots = recorder.ShotsOf(gun);
				Assert.Equal(5, shots.Count);
				for (int i = 1; i < shots.Count; i++)
					Assert.InRange(shots[i] - shots[i - 1], 1.24f, 1.3f);
				Assert.True(gun.isReloading);

				// The clip is full again reloadTime after the last round, and the shooting goes on.
				TestGame.RunUntil(() => shots.Count == 6, 60);
				Assert.InRange(shots[5] - shots[4], 2.5f, 2.6f);
				Assert.Equal(4, gun.ammo);

				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
				RunFor(3f);
				Assert.Equal(6, shots.Count);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void TheFireButtonsFirstTapZoomsTheViewInWithTheWeaponsZoomAccuracyAndTheCoverButtonZoomsItOut()
		{
			Recorder recorder = null;
			try
			{
				recorder = StartMission("Mission_6", NoNodes);
				PlayerWeapon gun = PlayerGun;
				Camera camera = GameplayController.PlayerController.PlayerCameraController.Camera;
				float fieldOfView = camera.fieldOfView;
				Assert.Equal(0.5f, gun.Accuracy.dispersion);

				// w_sniper_01 zooms to 20 degrees, where its shots have no dispersion; the tap fires none.
				ZoomIn();
				EngineHost.RunFrame();
				Assert.True(gun.zoomMode);
				Assert.Equal(20f, camera.fieldOfView);
				Assert.Equal(0f, gun.Accuracy.dispersion);
				Assert.Empty(recorder.shots);

				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Crouch, true);
				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Crouch, false);
				Assert.False(gun.zoomMode);
				Assert.Equal(fieldOfView, camera.fieldOfView);
				Assert.Equal(0.5f, gun.Accuracy.dispersion);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void AnEquippedWeaponOfATypeTheRoomDoesNotAllowStaysOutOfItSoThePlayerHasNoneToFire()
		{
			Recorder recorder = null;
			try
			{
				// The endless room allows assault and heavy weapons; the player has only the first sniper.
				recorder = StartMission("m_endless_1", NoNodes);
				Assert.Null(PlayerGun);

				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
				RunFor(2f);
				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
				Assert.Empty(recorder.shots);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void AnOverheatedWeaponCannotShootUntilItHasCooledDown()
		{
			Recorder recorder = null;
			try
			{
				recorder = StartMission("Mission_6", NoNodes);
				// w_heavy_01 overheats after 6 s of shooting and cools down in 3 s.
				PlayerWeapon gun = WeaponConfigurator.CreatePlayerWeaponInstance(new PlayerWeaponDescriptor("w_heavy_01", null),
					GameplayController.PlayerController.Protagonist);

				gun.SetShootingState(true);
				RunFor(5.5f);
				Assert.False(gun.IsOverheated());
				RunFor(1f);
				Assert.True(gun.IsOverheated());
				int ammo = gun.ammo;
				gun.MakeShot(Vector3.forward, 1f);
				Assert.Equal(ammo, gun.ammo);

				// Releasing the trigger does not clear the lock: the weapon must cool down fully.
				gun.SetShootingState(false);
				RunFor(2.5f);
				Assert.True(gun.IsOverheated());
				RunFor(1f);
				Assert.False(gun.IsOverheated());
				gun.MakeShot(Vector3.forward, 1f);
				Assert.Equal(ammo - 1, gun.ammo);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void APlayersShotInAMissionDealsTheDamageOfTheOwnedUpgrade()
		{
			try
			{
				// The first damage upgrade of the sniper, bought before the mission: 100 becomes 120.
				TestGame.Boot();
				PlayerWeaponDescriptor sniper = Env.player.GetWeapon("w_sniper_01");
				sniper.Buy(Env.play.reference.Get<WeaponUpgradeRef>("wu_sniper_01_damage_1"), Env.play.reference.Get<StoreItemRef>("si_wu_sniper_01_damage_1"),
					CountableItemType.sc, 200, false, null);
				EngineHost.RunFrame();
				PlayMission(MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_6")), nodes =>
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8))));
				Unit guard = Enemies[0];
				float damage = 0f;
				bool critical = false;
				guard.destructible.receiveDamageEvent += (target, weapon, hit, hitable) =>
				{
					damage = hit.damage;
					critical = hit.critical;
				};

				FireAt(() => guard.aimPoint, () => damage > 0f, 90);

				// A 5% spread around 120; a rare critical hit doubles it.
				Assert.InRange(damage / (critical ? 2f : 1f), 114f, 126f);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(null);
			}
		}

		[Fact]
		public void EachParameterTakesItsDeepestOwnedUpgradeWhateverTheOrder()
		{
			TestGame.Boot();
			try
			{
				Func<string, WeaponUpgradeRef> upgrade = id => Env.play.reference.Get<WeaponUpgradeRef>(id);
				var descriptor = new PlayerWeaponDescriptor("w_sniper_01", new List<WeaponUpgradeRef>
					{ upgrade("wu_sniper_01_damage_2"), upgrade("wu_sniper_01_clip_1"), upgrade("wu_sniper_01_damage_1") });

				Assert.Equal(150f, descriptor.damage_value);
				Assert.Equal(7, descriptor.clip_size);
				// Parameters without an owned upgrade keep the template's values.
				Assert.Equal(2.5f, descriptor.reload_time);
				Assert.Equal(48f, descriptor.fire_rate);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Consumables

		[Fact]
		public void AStickyGrenadeBoughtInTheStoreAndThrownInARoomThatOffersItKillsTheGuardItSticksToAndOneInItsRadius()
		{
			Recorder recorder = null;
			try
			{
				// Two for 200 sc, on the equipment store's grenades tab.
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				EquipmentStoreScreen store = TestPrefabs.OpenEquipmentStore(TestPrefabs.OpenMenu<LandingScreen>());
				TestPrefabs.Tap(store.CategoriesControl.Items.Single(t => t.name == "grenades").gameObject);
				EngineHost.RunFrame();
				var inventory = Env.play.rules.gameState.Inventory;
				long grenades = inventory.GetCountableItemCount("sticky_grenade");
				EconomyTests.BuyOnBigPlate(store, "si_sticky_grenade");
				Assert.Equal(800, inventory.SoftCurrency);
				Assert.Equal(grenades + 2, inventory.GetCountableItemCount("sticky_grenade"));

				// Mission_7's hall offers it; the guard 3 m beside the one it sticks to is within its 5 m blast.
				recorder = new Recorder();
				PlayMission(MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_7")), nodes =>
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post1", new Vector3(0, 0, 10)),
						Node<EnemyFiringNode>(nodes, "Post2", new Vector3(3, 0, 10))));
				Unit target = Enemies[0], beside = Enemies[1];
				ThrowAt(CountableItemType.sticky_grenade, target);
				Assert.Equal(grenades + 1, inventory.GetCountableItemCount("sticky_grenade"));
				TestGame.RunUntil(() => recorder.died.Count == 2, 300);
				Assert.Equal(new[] { target, beside }, recorder.died);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void TheMedkitButtonHealsByTheMedkitsHealthAndTheMissionsBonusThenWaitsItsCooldownAndWithNoneLeftDoesNothing()
		{
			try
			{
				// A medkit bonus of a half on the player's side of the mission, as a perk gives it.
				TestGame.Boot();
				MissionDescriptor mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_6"));
				mission.playerEffects.Add(new GameplayEffect(new GameplayEffectRef { type = GameplayEffectType.BetterMedkit, valuesByLevel = new List<float> { 0.5f } }, 1));
				PlayMission(mission, NoNodes);
				PlayerController controller = GameplayController.PlayerController;
				var health = controller.Protagonist.destructible;
				var inventory = Env.play.rules.gameState.Inventory;
				long medkits = inventory.GetCountableItemCount("medkit");

				// medkit: 50 health, and half as much again; the next one 5 s later.
				health.ReceiveUnavoidableDamage(health.hp - 10f);
				controller.UseMedkit();
				Assert.Equal(85f, health.hp);
				health.ReceiveUnavoidableDamage(80f);
				controller.UseMedkit();
				Assert.Equal(5f, health.hp);
				Assert.Equal(medkits - 1, inventory.GetCountableItemCount("medkit"));
				RunFor(5f);
				controller.UseMedkit();
				Assert.Equal(80f, health.hp);

				// With none left, it does nothing.
				inventory.ConsumeItem("medkit", medkits - 2);
				RunFor(5f);
				controller.UseMedkit();
				Assert.Equal(80f, health.hp);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(null);
			}
		}

		#endregion

		#region Enemy AI

		[Fact]
		public void DamageInPeaceLeadsThroughAlertToWarWhichTakesAFreeFiringNodeOfTheUnitsZoneAndFrontline()
		{
			Recorder recorder = null;
			try
			{
				EnemyFiringNode post = null, free = null, otherZone = null, otherFrontline = null, taken = null;
				recorder = StartMission("Mission_6", nodes =>
				{
					post = Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 20));
					free = Node<EnemyFiringNode>(nodes, "Free", new Vector3(5, 0, 20));
					otherZone = Node<EnemyFiringNode>(nodes, "OtherZone", new Vector3(-5, 0, 20));
					otherZone.Zone = 1;
					otherFrontline = Node<EnemyFiringNode>(nodes, "OtherFrontline", new Vector3(0, 0, 25));
					otherFrontline.Frontline = 1;
					taken = Node<EnemyFiringNode>(nodes, "Taken", new Vector3(10, 0, 20));
					taken.IsOccupied = true;
					Spawn(nodes, "guard_assault_l1", post);
				});
				var guard = (BaseAIUnit)Enemies[0];
				EngineHost.RunFrame();
				Assert.StartsWith("PeaceState", StateOf(guard));
				Assert.True(post.IsOccupied);

				guard.destructible.ReceiveDamage(PlayerGun, new DamageDescription(10f), null);
				Assert.StartsWith("HighAlertState", StateOf(guard));

				TestGame.RunUntil(() => StateOf(guard).StartsWith("WarState"), 600);
				TestGame.RunUntil(() => guard.CurrentNode == free, 300);
				Assert.True(free.IsOccupied);
				Assert.False(post.IsOccupied);
				Assert.Equal(90f, guard.destructible.hp);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void AnAlertedGuardOfTheGuardBehaviourShootsThePlayerOutOfCover()
		{
			Recorder recorder = null;
			try
			{
				// guard_assault_l1 takes "normal" or "guard" at random: this one only the guard's.
				recorder = StartMission("Mission_6", nodes =>
				{
					Env.play.reference.Get<GuardRef>("guard_assault_l1").behaviour = "guard";
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 20)));
					Node<EnemyFiringNode>(nodes, "Free", new Vector3(5, 0, 20));
				});
				var guard = (BaseAIUnit)Enemies[0];
				Assert.Equal(AIBehaviourType.guard, guard.settings.behaviour_type);
				Destructible player = GameplayController.PlayerController.Protagonist.destructible;

				// Alerted, in its war state, it fires its shooting sessions at the player.
				guard.destructible.ReceiveDamage(PlayerGun, new DamageDescription(1f), null);
				TestGame.RunUntil(() => StateOf(guard).StartsWith("WarState"), 600);
				float health = player.hp;
				TestGame.RunUntil(() => player.hp < health, 3600);
				Assert.False(GameplayController.PlayerController.Protagonist.IsCovering);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		#endregion

		#region Support drone and traps

		[Fact]
		public void ThePlayersEquippedDroneComesIntoTheMissionAndFiresItsMinigunInBurstsBetweenCooldowns()
		{
			Recorder recorder = null;
			try
			{
				// The drone and a minigun, bought and equipped before the mission.
				TestGame.Boot();
				Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_dw_minigun_01"), false, false, EventSource.Store);
				Env.play.rules.EquipItem("dw_minigun_01", Env.play.rules.gameState.Inventory.GetSupportDroneWeapons()[0].Inventory_index);
				recorder = new Recorder();
				PlayMission(MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_6")), nodes =>
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 20))));
				float activated = Time.time;
				SupportDrone drone = Assert.Single(UnityEngine.Object.FindObjectsOfType<SupportDrone>());
				Assert.Same(GameplayController.PlayerController.Protagonist, drone.owner);
				Weapon minigun = Assert.IsAssignableFrom<Weapon>(Assert.Single(drone.weapons));

				// The guard's alert wakes the drone.
				Enemies[0].destructible.ReceiveDamage(PlayerGun, new DamageDescription(1f), null);
				TestGame.RunUntil(() => recorder.droneBursts.Count == 2, 600);

				// dw_minigun_01: a first burst after its initial cooldown (2 s), bursts of 10 rounds at 600
				// a minute, and 5 s (level 1) from the last round of a burst to the next burst.
				List<float> shots = recorder.ShotsOf(minigun);
				Assert.True(recorder.droneBursts[0] - activated > 2f);
				Assert.Equal(11, shots.Count);
				for (int i = 1; i < 10; i++)
					Assert.InRange(shots[i] - shots[i - 1], 0.09f, 0.14f);
				Assert.InRange(shots[10] - shots[9], 5f, 5.5f);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		class EffectRecorder : GameplayEffectAppliedMessage.ISubscriber
		{
			public readonly List<GameplayEffect> applied = new List<GameplayEffect>();
			public void OnGameplayEffectApplied(GameplayEffect effect) { applied.Add(effect); }
		}

		[Fact]
		public void AnActivatedTrapTakesItsShareOfThePlayersHealthWhenThePlayerSpawns()
		{
			TestGame.Boot();
			var recorder = new EffectRecorder();
			GameMessenger.Get<GameplayEffectAppliedMessage>().Subscribe(recorder);
			try
			{
				// A clan war duel against a base whose level 2 mine is on.
				PrototypeGame.Mission = MissionDescriptor.CreateClanWarsDuel(Env.play.GetEquippedBaseDescriptor(), "skin_default", 0, 0,
					null, null, new Dictionary<string, int> { { "trap_mine", 2 } }, new HashSet<string> { "trap_mine" },
					new HashSet<string>(), 0, 0);
				var effects = new GameplayEffectsController();
				effects.Start();

				var body = new GameObject("Protagonist");
				body.AddComponent<PlayerDestructible>();
				var player = body.AddComponent<PlayerUnit>();
				player.destructible.totalHP = 200f;
				player.destructible.Reset();
				GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.Player, player);

				// effect_mine_damage at level 2 takes 30% of the player's health.
				GameplayEffect mine = Assert.Single(recorder.applied);
				Assert.Equal(GameplayEffectType.OneTimeHealthChange, mine.conf.type);
				Assert.Equal(140f, player.destructible.hp);
				effects.Stop();
			}
			finally
			{
				GameMessenger.UnsubscribeFromAll(recorder);
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		#endregion

		#region Sentry gun

		[Fact]
		public void TheRoomsSentryGunAndDroneWakeAtItsAlertFireAtThePlayerAndStopWhenShotDown()
		{
			Recorder recorder = null;
			try
			{
				EnemyDroneNode flyTo = null;
				recorder = StartMission("Mission_6", nodes =>
				{
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 20)));
					Spawn(nodes, "sentry_gun_l1", Node<EnemyFiringNode>(nodes, "Turret", new Vector3(-3, 0, 12)));
					Spawn(nodes, "drone_minigun_l1", Node<EnemyDroneNode>(nodes, "Hover", new Vector3(3, 3, 12)));
					flyTo = Node<EnemyDroneNode>(nodes, "Hover2", new Vector3(6, 3, 12));
				});
				var guard = (BaseAIUnit)Enemies.Find(u => u is BaseAIUnit);
				var sentry = (SentryGunUnit)Enemies.Find(u => u is SentryGunUnit);
				var drone = (EnemyDrone)Enemies.Find(u => u is EnemyDrone);
				PlayerUnit player = GameplayController.PlayerController.Protagonist;

				// Asleep while the room is quiet.
				RunFor(2f);
				Assert.Empty(recorder.ShotsOf(sentry.Weapon));
				Assert.Empty(recorder.ShotsOf(drone.Weapon));

				// The guard's alert wakes them. The turret turns to the player (1 s) and spins up (spinup_time
				// 0.5 s) before it fires at 600 rounds a minute; the drone flies to the room's free drone node.
				float health = player.destructible.hp;
				guard.destructible.ReceiveDamage(PlayerGun, new DamageDescription(1f), null);
				float alerted = Time.time;
				TestGame.RunUntil(() => recorder.ShotsOf(sentry.Weapon).Count >= 5 && recorder.ShotsOf(drone.Weapon).Count > 0, 300);
				List<float> turretShots = recorder.ShotsOf(sentry.Weapon);
				Assert.True(turretShots[0] - alerted >= 1.5f);
				Assert.InRange((turretShots[4] - turretShots[0]) / 4, 0.08f, 0.12f);
				Vector3 toPlayer = player.aimPoint - sentry.Model.Head.position;
				Assert.True(Vector3.Angle(sentry.Model.Head.forward, toPlayer) < 5f);
				Assert.Same(flyTo, drone.CurrentNode);
				Assert.True(health - player.destructible.hp >= turretShots.Count + recorder.ShotsOf(drone.Weapon).Count);

				// Shot down, they fire no more and leave the room's enemies.
				Kill(drone, () => drone.aimPoint);
				Kill(sentry, () => sentry.aimPoint);
				int turretFired = recorder.ShotsOf(sentry.Weapon).Count, droneFired = recorder.ShotsOf(drone.Weapon).Count;
				RunFor(2f);
				Assert.Equal(turretFired, recorder.ShotsOf(sentry.Weapon).Count);
				Assert.Equal(droneFired, recorder.ShotsOf(drone.Weapon).Count);
				Assert.Equal(new Unit[] { drone, sentry }, recorder.died);
				Assert.Equal(new Unit[] { guard }, Enemies);
				Assert.False(player.destructible.isDestructed);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		#endregion

		#region Objectives

		[Fact]
		public void KillingTheLastEnemyOfTheMissionWinsItAndEachUnitDiesOnce()
		{
			Recorder recorder = null;
			try
			{
				recorder = StartMission("Mission_6", nodes =>
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post1", new Vector3(-3, 0, 20)),
						Node<EnemyFiringNode>(nodes, "Post2", new Vector3(3, 0, 20))));
				Assert.IsType<ObjectiveKillAll>(GameplayController.ObjectiveController.Objective);
				var first = Enemies[0];
				var last = Enemies[1];

				// The first kill leaves an enemy in the room: no result yet.
				Assert.Equal(DamageResult.Destructed, first.destructible.ReceiveDamage(PlayerGun, new DamageDescription(500f), null));
				Assert.Equal(DamageResult.Ignored, first.destructible.ReceiveDamage(PlayerGun, new DamageDescription(500f), null));
				TestGame.RunUntil(() => recorder.died.Count == 1, 30);
				Assert.Empty(recorder.results);
				Assert.Equal(new[] { last }, Enemies);

				// The last one ends the mission; it dies in the sniper's bullet camera.
				last.destructible.ReceiveDamage(PlayerGun, new DamageDescription(500f), null);
				TestGame.RunUntil(() => recorder.died.Count == 2, 300);
				Assert.Equal(new[] { ObjectiveResult.AllEnemiesKilled }, recorder.results);
				Assert.Equal(new[] { first, last }, recorder.died);
				Assert.Empty(Enemies);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void KillingTheLastEnemyOfAnEndlessRunWithASniperWinsItWithNoBulletCamera()
		{
			Recorder recorder = null;
			try
			{
				recorder = StartMission("m_endless_1", nodes =>
					Spawn(nodes, "guard_assault_l1", Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 20))));
				PlayerWeapon sniper = WeaponConfigurator.CreatePlayerWeaponInstance(new PlayerWeaponDescriptor("w_sniper_01", null),
					GameplayController.PlayerController.Protagonist);
				Unit last = Enemies[0];

				last.destructible.ReceiveDamage(sniper, new DamageDescription(500f), null);
				TestGame.RunUntil(() => recorder.died.Count == 1, 300);
				Assert.Equal(new[] { ObjectiveResult.AllEnemiesKilled }, recorder.results);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		internal static PlayerNode BombNode(GameObject nodes, string name, Vector3 position)
		{
			PlayerNode node = Node<PlayerNode>(nodes, name, position);
			node.Type = PlayerNode.NodeType.Objective;
			node.NodeObjectiveType = PlayerNode.ObjectiveType.Bomb;
			var mark = new GameObject("BombMark");
			mark.transform.parent = node.transform;
			mark.transform.localPosition = Vector3.zero;
			mark.layer = LayerMask.NameToLayer("Bomb");
			mark.AddComponent<BoxCollider>();
			mark.AddComponent<Bomb>();
			return node;
		}

		[Fact]
		public void PlantingTheBombAtTheBombNodeWinsTheMission()
		{
			Recorder recorder = null;
			try
			{
				PlayerNode bombNode = null;
				recorder = StartMission("Mission_4", nodes => bombNode = BombNode(nodes, "BombNode", new Vector3(0, 0, 8)));
				Assert.IsType<ObjectivePlantBomb>(GameplayController.ObjectiveController.Objective);
				Bomb bomb = bombNode.GetComponentInChildren<Bomb>(true);

				// Away from the bomb node the planting does not start.
				GameMessenger.Get<MessageBombPlantingStarted>().Send();
				Assert.Equal(0, recorder.bombsPlanted);

				// The player arrives (the travel itself waits on the animator, so its message stands in)
				// and taps the screen: beside the mark nothing happens, on it the planting starts.
				GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(bombNode);
				Assert.True(bomb.CanBeActivated && bomb.gameObject.activeSelf);
				GameMessenger.Get<MessageTouch>().Send(MessageTouch.Type.Clicked, Vector2.zero);
				Assert.False(bomb.Activated);
				Vector3 onMark = Camera.main.WorldToScreenPoint(bomb.transform.position);
				GameMessenger.Get<MessageTouch>().Send(MessageTouch.Type.Clicked, new Vector2(onMark.x, onMark.y));

				Assert.True(bomb.Activated);
				Assert.Equal(1, recorder.bombsPlanted);
				Assert.Equal(new[] { ObjectiveResult.AllBombsPlanted }, recorder.results);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		[Fact]
		public void APlantedBombShortensTheMissionTimeAndBlowsUpWhenItRunsOut()
		{
			Recorder recorder = null;
			try
			{
				PlayerNode first = null;
				recorder = StartMission("Mission_4", nodes =>
				{
					first = BombNode(nodes, "Bomb1", new Vector3(-4, 0, 8));
					BombNode(nodes, "Bomb2", new Vector3(4, 0, 8));
				}, "2");

				GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(first);
				GameMessenger.Get<MessageBombPlantingStarted>().Send();
				// Planting twice at one node plants one bomb.
				GameMessenger.Get<MessageBombPlantingStarted>().Send();
				Assert.Equal(1, recorder.bombsPlanted);
				Assert.Empty(recorder.results);

				// The mission had 240 s; the planted bomb leaves a minute (its secondary time is 0).
				Assert.Equal(240, recorder.timeRemaining[0]);
				Assert.Equal(60, recorder.timeRemaining[recorder.timeRemaining.Count - 1]);

				// The timer counts wall-clock seconds; its message that the time is up stands in for them.
				GameMessenger.Get<MessageMissionTimeRemaining>().Send(-1);
				Assert.Equal(new[] { ObjectiveResult.BombExploded }, recorder.results);
			}
			finally
			{
				EndMission(recorder);
			}
		}

		#endregion
	}
}
