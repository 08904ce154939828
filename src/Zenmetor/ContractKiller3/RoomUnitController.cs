using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Gameplay;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The enemies of a room: it spawns them from the room's spawn actions when the room becomes
	/// active, keeps the list of those in play and of the corpses lying around, and takes a unit out
	/// of the list (telling everyone it died) when it is destructed.
	/// </summary>
	public class RoomUnitController : MonoBehaviour
	{
		public List<Unit> Units { get; private set; }

		public List<GameObject> Corpses { get; private set; }

		Room _room;
		readonly List<Unit> _spawnedUnits = new List<Unit>();

		void Awake()
		{
			Units = new List<Unit>();
			Corpses = new List<GameObject>();
			_room = GetComponent<Room>();
		}

		void OnDestroy()
		{
			foreach (Unit unit in _spawnedUnits)
			{
				if (unit != null)
					unit.destructedEvent -= OnUnitDestructed;
			}
			_spawnedUnits.Clear();
		}

		/// <summary>
		/// Starts every spawn action of the room; each spawns its units after its own delay.
		/// </summary>
		public void SpawnAllUnits()
		{
			foreach (SS.Action_Spawn spawnAction in GetComponentsInChildren<SS.Action_Spawn>(true))
				StartCoroutine(SpawnCoroutine(spawnAction));
		}

		IEnumerator SpawnCoroutine(SS.Action_Spawn spawnAction)
		{
			if (spawnAction.delayAfterStart > 0f)
				yield return new WaitForSeconds(spawnAction.delayAfterStart);

			List<string> types = spawnAction.GetEnemyTypes();
			for (int i = 0; i < types.Count; ++i)
			{
				UnitNode node = spawnAction.GetSpawnNode(i);
				Unit unit = Level.Instance.UnitsPool.GetUnit(types[i]);
				if (unit != null)
					Spawn(unit, node, spawnAction.spawnInWarState);
			}
		}

		/// <summary>
		/// Puts the unit into play in this room on the node (its own current node when null).
		/// </summary>
		void Spawn(Unit unit, UnitNode node, bool inWarState)
		{
			unit.roomBehaviour.SetRoom(_room);
			IActorPlaceable placeable = unit as IActorPlaceable;
			if (placeable != null && node != null)
				placeable.placingBehaviour.PlaceOnNode(node);
			else if (node != null)
				unit.transform.position = node.transform.position;

			unit.gameObject.SetActive(true);
			if (!_spawnedUnits.Contains(unit))
			{
				_spawnedUnits.Add(unit);
				unit.destructedEvent += OnUnitDestructed;
			}
			Units.Add(unit);
			unit.Activate();

			GameMessenger.Get<MessageUnitBorn>().Send(unit, inWarState);
		}

		/// <summary>
		/// The exit door is open: spawns still waiting are dropped, and the units left behind go back
		/// to the pool.
		/// </summary>
		public void ReturnNotUsedUnits()
		{
			StopAllCoroutines();
			var units = new List<Unit>(Units);
			Units.Clear();
			foreach (Unit unit in units)
			{
				unit.Deactivate();
				// A boss's drone belongs to the boss, not to the pool.
				if (!(unit is SupportDrone.SupportDrone))
					Level.Instance.UnitsPool.ReturnUnit(unit);
			}
		}

		/// <summary>
		/// A new list of the units in play that are not destroyed.
		/// </summary>
		public List<Unit> GetAllActiveUnits()
		{
			return Units.FindAll(u => u != null && u.isActive && !u.destructible.isDestructed);
		}

		/// <summary>
		/// The active units whose aim point lies within radius of center.
		/// </summary>
		public List<Unit> GetActorsInRadius(Vector3 center, float radius)
		{
			float radiusSqr = radius * radius;
			return GetAllActiveUnits().FindAll(u => (u.aimPoint - center).sqrMagnitude <= radiusSqr);
		}

		void OnUnitDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Unit unit = actor as Unit;
			if (unit == null || !Units.Remove(unit))
				return;

			GameMessenger.Get<MessageUnitDied>().Send(unit, weapon, hitable);
		}
	}
}
