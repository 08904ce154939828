/*
 * Unit for a player's or an enemy's support drone that follows an owner unit and drives its
 * behaviour through a state machine. Create loads the reference by id, instantiates the prefab for
 * that side, mounts the weapons in model slots, and builds the sound model. Awake hides the drone
 * and listens for war and alert messages, so an alert that comes before activation is remembered.
 * Activate shows the drone, starts the side's state machine, places it at the owner's mount point,
 * and subscribes to the remaining messages; Deactivate undoes that. Game messages and the owner's
 * node changes become state-machine events.
 */
using Zenmetor.ContractKiller3.SupportDrone;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Drone;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor;
using System;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDrone : Unit,
		ISupportDroneControllable,
		MessageFinalSequence.ISubscriber,
		MessageUnitAlertStateActivated.ISubscriber,
		MessageUnitBorn.ISubscriber,
		MessageUnitDied.ISubscriber,
		MessageUnitReadyToDie.ISubscriber,
		MessageUnitWarStateActivated.ISubscriber
	{
		/// <summary>
		/// Picks the prefab paths and the state machine. INVALID gives null prefab paths and no
		/// state machine.
		/// </summary>
		public enum Type
		{
			INVALID = 0,
			PLAYER_DRONE = 1,
			ENEMY_DRONE = 2
		}

		private List<ISupportDroneWeapon> _droneWeapons = new List<ISupportDroneWeapon>();
		private IStateMachine _stateMachine;
		private ISupportDroneSoundModel _soundModel;
		public SupportDroneModel Model;
		private Type _droneType;
		private int _level;
		private string _name;
		/// <summary>
		/// Set when an alert arrives while the drone is inactive; Activate replays it.
		/// </summary>
		private bool _aggro;

		public override bool IsHuman { get { return false; } }
		public string NameLid { get { return _name; } }
		public override int Level { get { return _level; } }
		/// <summary>
		/// Uses the drone's own room, which Activate sets to the owner's current room.
		/// </summary>
		public RoomNodes nodes { get { return roomBehaviour.CurrentRoom.Nodes; } }
		public RoomFrontlineController frontlineController { get { return roomBehaviour.CurrentRoom.FrontlineController; } }
		public ICoroutineRunner runner { get { return this; } }
		public IStateMachineEventTriggerer messaging { get { return _stateMachine; } }
		public List<ISupportDroneWeapon> weapons { get { return _droneWeapons; } }
		public SupportDroneModel model { get { return Model; } }
		public ISupportDroneSoundModel soundModel { get { return _soundModel; } }
		public Vector3 position { get { return gameObject.transform.position; } }
		public Quaternion rotation { get { return gameObject.transform.rotation; } }
		public Unit owner { get; private set; }
		/// <summary>
		/// Reads the owner's room, not the drone's, so it needs a non-null owner.
		/// </summary>
		public RoomUnitController unitsController { get { return owner.roomBehaviour.CurrentRoom.UnitController; } }

		/// <summary>
		/// Requires droneData.Id to exist in the reference and the prefab to carry a SupportDrone
		/// component.
		/// </summary>
		public static SupportDrone Create(Type droneType, Unit droneOwner, SupportDroneData64 droneData, List<SupportDroneWeaponData64> weaponsData)
        {
            var droneRef = Env.play.reference.Get<SupportDroneRef>(droneData.Id);
            var dronePrefabPath = GetDronePrefabPath(droneRef, droneType);
            SupportDrone supportDrone = Utils.LoadAndInstantiate(dronePrefabPath).GetComponent<SupportDrone>();
            supportDrone.Init(droneType, droneOwner, droneRef, droneData, weaponsData);
            return supportDrone;
        }

		/// <summary>
		/// Weapon creation reads Model's slot lists, so Model must already be assigned on the
		/// prefab.
		/// </summary>
		void Init(Type droneType, Unit droneOwner, SupportDroneRef droneRef, SupportDroneData64 droneData, List<SupportDroneWeaponData64> weaponsData)
		{
			_droneType = droneType;
			owner = droneOwner;
			SetDroneProps(droneRef, droneData);
			CreateDroneWeapons(weaponsData);
			_soundModel = new SupportDroneSoundModel(droneRef);
        }

		void CreateDroneWeapons(List<SupportDroneWeaponData64> weaponsData)
		{
			IClientRuntimeReference reference = Env.play.reference;
			foreach (SupportDroneWeaponData64 droneWeaponData in weaponsData)
			{
				// Null entries are skipped, so fewer weapons than list entries may be mounted.
				if (droneWeaponData == null)
				{
					continue;
				}
				SupportDroneWeaponRef weaponRef = reference.Get<SupportDroneWeaponRef>(droneWeaponData.Id);
				// The weapon's level comes from its XP, just as the drone's level does in
				// SetDroneProps.
				SupportDroneWeaponLevelRef weaponLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weaponRef, droneWeaponData.Xp);
				string dronePrefabPath = GetDroneWeaponPrefabPath(weaponRef, _droneType);
				GameObject droneWeapon = Utils.LoadAndInstantiate(dronePrefabPath);
				droneWeapon.transform.localPosition = Vector3.zero;
				droneWeapon.transform.localRotation = Quaternion.identity;
				// If no slot type matches the weapon type, FindIndex returns -1 and indexing
				// WeaponSlots throws.
				var index = Model.WeaponTypes.FindIndex(wepType => wepType == weaponRef.weapon_type);
				Utils.PlaceUnderAndApplyLayer(droneWeapon, Model.WeaponSlots[index]);
				ISupportDroneWeapon supportDroneWeapon = droneWeapon.GetComponent<ISupportDroneWeapon>();
				supportDroneWeapon.Init(weaponRef, weaponLevelRef);
				// The weapon's owner is the drone's GameObject, not the drone's owner unit.
				supportDroneWeapon.owner = gameObject;
				_droneWeapons.Add(supportDroneWeapon);
			}
		}

		void SetDroneProps(SupportDroneRef droneRef, SupportDroneData64 droneData)
		{
			SupportDroneLevelRef droneLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp);
			_level = droneLevelRef.level;
			_name = Strings.GetString(droneRef.lid);
			destructible.totalHP = droneLevelRef.health;
			destructible.Reset();
		}

		protected override void Awake()
		{
			base.Awake();
			// Hidden until Activate. The war and alert subscriptions made here stay in place while
			// the drone is hidden, and Aggro uses activeSelf to tell that case apart.
			gameObject.SetActive(false);
			GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
			GameMessenger.Get<MessageUnitAlertStateActivated>().Subscribe(this);
		}

		protected override void OnDestroy()
		{
			// A non-null state machine means Activate ran and Deactivate has not, so cleanup
			// happens only once.
			if (_stateMachine != null)
			{
				Deactivate();
			}
			GameMessenger.UnsubscribeFromAll(this);
			base.OnDestroy();
		}

		public override void Activate()
		{
			// Shown before base.Activate and before the state machine starts.
			gameObject.SetActive(true);
			base.Activate();
			InitStateMachine();
			gameObject.transform.position = owner.SupportDroneMountPoint.position;
			owner.NodeChangeStartedEvent += OnNodeChangeStarted;
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
			roomBehaviour.SetRoom(owner.roomBehaviour.CurrentRoom);
			destructedEvent += OnDestructed;
			// Weapon cooldowns are reset on every activation.
			weapons.ForEach(we => we.SetInitialColdown());
			// Replays an alert received while the drone was hidden.
			if (_aggro)
			{
				OnUnitWarStateActivated();
			}
		}

		public override void Deactivate()
		{
			GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
			GameMessenger.Get<MessageUnitReadyToDie>().Unsubscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Unsubscribe(this);
			// Mirrors each subscription made in Activate. The war and alert subscriptions stay
			// until OnDestroy.
			destructedEvent -= OnDestructed;

			if (_stateMachine != null)
			{
				_stateMachine.Stop();
				_stateMachine = null;
			}

			base.Deactivate();
			// The sound model is disposed on each deactivation; Activate does not rebuild it.
			_soundModel.Dispose();
			if (owner != null)
			{
				owner.NodeChangeStartedEvent -= OnNodeChangeStarted;
			}
			gameObject.SetActive(false);
		}

		public override void Destruct(Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.DamageDescription damage, Zenmetor.Destructible.Hitable hitable)
		{
			// The death sound plays before base destruction runs.
			_soundModel.Die();
			base.Destruct(weapon, damage, hitable);
        }

		protected override void Update()
		{
			// Sounds follow the visual model rather than the unit's own transform.
			_soundModel.Position = model.transform.position;
			_soundModel.Update();
			base.Update();
		}

		public void OnUnitBorn(Unit unit, bool inWarState)
		{
			if (inWarState)
			{
				Aggro();
			}
		}

		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// Acts only once the objective has a result. The event is sent before Deactivate,
			// which stops the state machine and sets it to null.
			if (GameplayController.ObjectiveController.Objective.Result != GameplayResult.None && Model != null)
			{
				_stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.FinalSequenceState>.Instance);
				Deactivate();
			}
		}

		public void OnNodeChangeStarted()
		{
			_stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.UnitMoved>.Instance);
		}

		public void OnUnitAlertStateActivated(Unit unit)
		{
			Aggro();
		}

		public void OnUnitWarStateActivated()
		{
			Aggro();
		}

		public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (unit == this)
			{
				_stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.Killed>.Instance);
			}
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Fires after any unit's death whenever the owner's room has no units left.
            if (unitsController.Units.Count == 0)
            {
                _stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.AllEnemiesKilled>.Instance);
            }
        }

        private void OnDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessageUnitDied>().Send(this, weapon, hitable);
			// Only enemy drones remove themselves from the room's unit list; player drones leave
			// it untouched.
			if (_stateMachine is SupportDroneStateMachine_Enemy)
			{
				roomBehaviour.CurrentRoom.UnitController.Units.Remove(this);
			}
		}

		/// <summary>
		/// If the drone is inactive, the alert is only remembered. If it is active, the state
		/// machine is told directly.
		/// </summary>
		void Aggro()
		{
			if (!gameObject.activeSelf)
			{
				_aggro = true;
				return;
			}
			_stateMachine.TriggerEvent(BaseEvent<SupportDroneEvents.EnemyAlerted>.Instance);
		}

		/// <summary>
		/// Unrecognized types return null.
		/// </summary>
		private static string GetDronePrefabPath(SupportDroneRef droneRef, Type droneType)
		{
			string result = null;
			switch (droneType)
			{
				case Type.PLAYER_DRONE:
					{
						result = droneRef.prefab_player;
						break;
					}
				case Type.ENEMY_DRONE:
					{
						result = droneRef.prefab_enemy;
						break;
					}
			}
			return result;
		}

		private static string GetDroneWeaponPrefabPath(SupportDroneWeaponRef droneWeaponRef, Type droneType)
		{
			string result = null;
			switch (droneType)
			{
				case Type.PLAYER_DRONE:
					{
						result = droneWeaponRef.prefab_player;
						break;
					}
				case Type.ENEMY_DRONE:
					{
						result = droneWeaponRef.prefab_enemy;
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// With INVALID, no machine is created and Start is called on null.
		/// </summary>
		void InitStateMachine()
		{
			_stateMachine = null;
			switch (_droneType)
			{
				case Type.PLAYER_DRONE:
					{
						_stateMachine = new SupportDroneStateMachine_Player(this);
						break;
					}
				case Type.ENEMY_DRONE:
					{
						_stateMachine = new SupportDroneStateMachine_Enemy(this);
						break;
					}
			}
			_stateMachine.Start();
		}
	}
}




/// <summary>
/// Marker event types; each is sent as its shared BaseEvent Instance to the support drone state
/// machines.
/// </summary>
public class SupportDroneEvents
{
	public class EnemyAlerted : BaseEvent<SupportDroneEvents.EnemyAlerted>
	{
	}

	public class AllEnemiesKilled : BaseEvent<SupportDroneEvents.AllEnemiesKilled>
	{
	}

	public class FinalSequenceState : BaseEvent<SupportDroneEvents.FinalSequenceState>
	{
	}

	public class UnitMoved : BaseEvent<SupportDroneEvents.UnitMoved>
	{
	}

	public class Killed : BaseEvent<SupportDroneEvents.Killed>
	{
	}
}
