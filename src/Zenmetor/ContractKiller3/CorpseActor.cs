using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The body a killed enemy leaves: a ragdoll dressed like the unit, thrown by the killing hit. It
	/// lies in the unit's room (where other enemies may see it) for LIFE_TIME and then disappears.
	/// </summary>
	public class CorpseActor : MonoBehaviour
	{
		public const float LIFE_TIME = 10f;

		public event Action Disappearing;

		RoomUnitController _roomUnits;
		float _timeLeft;

		/// <summary>
		/// The body itself; it falls away from the corpse object.
		/// </summary>
		public GameObject Ragdoll { get; private set; }

		/// <summary>
		/// Makes the ragdoll for the actor's body.
		/// </summary>
		public void PrepareRagdoll(Zenmetor.Actor.Actor actor)
		{
			if (Ragdoll == null)
			{
				Ragdoll = new GameObject("Ragdoll");
				Ragdoll.transform.parent = transform;
			}
			name = actor.name + "_corpse";
		}

		/// <summary>
		/// The corpse takes the unit's place and pose and gets the push of the killing hit.
		/// </summary>
		public void Init(DestructibleActor actor, Hitable hitable, DamageDescription damage, IWeapon weapon)
		{
			transform.position = actor.transform.position;
			transform.rotation = actor.transform.rotation;
			if (Ragdoll != null)
				Ragdoll.transform.localPosition = Vector3.zero;

			var projectile = damage as ProjectileDamageDescription;
			Rigidbody body = Ragdoll != null ? Ragdoll.GetComponentInChildren<Rigidbody>() : null;
			if (projectile != null && body != null)
				body.AddForce(projectile.direction.normalized * projectile.impactForceFactor * (weapon != null ? weapon.impactForceFactor : 1f));

			var unit = actor as Unit;
			_roomUnits = unit != null && unit.roomBehaviour != null && unit.roomBehaviour.CurrentRoom != null
				? unit.roomBehaviour.CurrentRoom.UnitController : null;
			if (_roomUnits != null && !_roomUnits.Corpses.Contains(gameObject))
				_roomUnits.Corpses.Add(gameObject);

			_timeLeft = LIFE_TIME;
		}

		void Update()
		{
			if (_timeLeft <= 0f)
				return;

			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
				Disappear();
		}

		void Disappear()
		{
			if (_roomUnits != null)
			{
				_roomUnits.Corpses.Remove(gameObject);
				_roomUnits = null;
			}

			gameObject.SetActive(false);

			var disappearing = Disappearing;
			Disappearing = null;
			if (disappearing != null)
				disappearing();
		}
	}
}
