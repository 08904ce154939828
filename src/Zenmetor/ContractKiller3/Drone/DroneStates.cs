using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// The drone waits asleep until it is alerted.
	/// </summary>
	class SleepState : StateMachine.IStateImplementation
	{
		readonly IDroneAIControllable _me;

		public SleepState(IDroneAIControllable me)
		{
			_me = me;
		}

		public void Activate()
		{
			_me.model.StartSleep();
		}

		/// <summary>
		/// The drone's sounds start when it wakes (or dies).
		/// </summary>
		public void Deactivate()
		{
			_me.soundModel.Activate();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}

	/// <summary>
	/// Terminal state: the drone stops everything and falls.
	/// </summary>
	class DeathState : StateMachine.IStateImplementation
	{
		readonly IDroneAIControllable _me;

		public DeathState(IDroneAIControllable me)
		{
			_me = me;
		}

		public void Activate()
		{
			_me.model.StopFiring();
			_me.model.StartDeath();
			_me.soundModel.StopIdle();
			_me.soundModel.StopMove();
			_me.soundModel.Die();
			_me.placingBehaviour.PlaceOnNode(null);
		}

		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}

	/// <summary>
	/// For the final sequence: the drone hangs idle and quiet and shoots no more.
	/// </summary>
	class ShutupState : StateMachine.IStateImplementation
	{
		readonly IDroneAIControllable _me;

		public ShutupState(IDroneAIControllable me)
		{
			_me = me;
		}

		public void Activate()
		{
			_me.model.StopFiring();
			_me.model.StartIdle();
			_me.soundModel.StopMove();
		}

		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}

	/// <summary>
	/// Common part of the fighting drones: flying between the room's free drone nodes, every
	/// relocation_interval (random between its min and max), while the weapon part runs alongside.
	/// </summary>
	abstract class ActiveDroneState : StateMachine.IStateImplementation
	{
		public const float FLY_SPEED = 5f;

		protected readonly IDroneAIControllable _me;

		protected ActiveDroneState(IDroneAIControllable me)
		{
			_me = me;
		}

		public virtual void Activate()
		{
			_me.model.StartIdle();
			_me.soundModel.StartIdle();
			_me.runner.StartCoroutine(RelocationCoroutine());
			_me.runner.StartCoroutine(WeaponCoroutine());
		}

		public virtual void Deactivate()
		{
			_me.runner.StopAllCoroutines();
			_me.model.StopFiring();
			_me.soundModel.StopMove();
		}

		public void OnEvent(object triggeredEvent)
		{
		}

		protected abstract IEnumerator WeaponCoroutine();

		/// <summary>
		/// Where the drone shoots: the player's aim point.
		/// </summary>
		protected static Vector3 TargetPoint()
		{
			return GameplayController.PlayerController.AimpointTargeter();
		}

		IEnumerator RelocationCoroutine()
		{
			while (true)
			{
				UnitNode node = FindFreeNode();
				if (node != null)
				{
					bool arrived = false;
					_me.placingBehaviour.PlaceOnNode(node);
					_me.soundModel.StartMove();
					_me.model.StartMoveToPosition(node.transform.position, node.transform.rotation, FLY_SPEED, () => arrived = true);
					while (!arrived)
						yield return null;
					_me.soundModel.StopMove();
				}

				yield return new WaitForSeconds(Random.Range(_me.droneRef.relocation_interval_min, _me.droneRef.relocation_interval_max));
			}
		}

		/// <summary>
		/// A free drone node other than the current one, at random; null when there is none.
		/// </summary>
		UnitNode FindFreeNode()
		{
			UnitNode current = _me.placingBehaviour.CurrentNode;
			List<UnitNode> nodes = _me.nodes.GetAllNodes().FindAll(n => n is EnemyDroneNode && n != current
				&& !((EnemyDroneNode)n).IsOccupied);
			return nodes.Count > 0 ? nodes[Random.Range(0, nodes.Count)] : null;
		}
	}

	/// <summary>
	/// A minigun drone: bursts of shooting_duration (random between its min and max), one shot per
	/// shot interval, and rests of shooting_interval between them.
	/// </summary>
	class ActiveMinigunState : ActiveDroneState
	{
		public ActiveMinigunState(IDroneAIControllable me) : base(me)
		{
		}

		protected override IEnumerator WeaponCoroutine()
		{
			while (true)
			{
				yield return new WaitForSeconds(Random.Range(_me.droneRef.shooting_interval_min, _me.droneRef.shooting_interval_max));

				yield return new WaitForSeconds(_me.droneRef.spin_up_time);
				float burstEnd = Time.time + Random.Range(_me.droneRef.shooting_duration_min, _me.droneRef.shooting_duration_max);
				_me.model.StartFiring(null, false);
				while (Time.time < burstEnd)
				{
					_me.weapon.MakeShotToTarget(TargetPoint(), 1f);
					_me.soundModel.Shoot();
					yield return new WaitForSeconds(Mathf.Max(_me.weapon.shotInterval, 0.01f));
				}
				_me.model.StopFiring();
			}
		}
	}

	/// <summary>
	/// A rocket drone: one rocket after each rest of shooting_interval.
	/// </summary>
	class ActiveRocketState : ActiveDroneState
	{
		public ActiveRocketState(IDroneAIControllable me) : base(me)
		{
		}

		protected override IEnumerator WeaponCoroutine()
		{
			while (true)
			{
				yield return new WaitForSeconds(Random.Range(_me.droneRef.shooting_interval_min, _me.droneRef.shooting_interval_max));

				_me.model.StartFiring(null, true);
				_me.weapon.MakeShotToTarget(TargetPoint(), 1f);
				_me.soundModel.Shoot();
				yield return new WaitForSeconds(0.5f);
				_me.model.StopFiring();
			}
		}
	}

	/// <summary>
	/// A kamikaze drone: it flies at the player and blows up when it gets there.
	/// </summary>
	class ActiveKamikazeState : StateMachine.IStateImplementation
	{
		public const float ATTACK_SPEED = 8f;

		readonly IDroneAIControllable _me;

		public ActiveKamikazeState(IDroneAIControllable me)
		{
			_me = me;
		}

		public void Activate()
		{
			PlayerUnit player = GameplayController.PlayerController.Protagonist;
			_me.placingBehaviour.PlaceOnNode(null);
			_me.soundModel.StartMove();
			_me.model.StartMoveToTransform(player.transform, Quaternion.identity, ATTACK_SPEED, () =>
			{
				var kamikaze = _me.weapon as DroneWeapon_Kamikaze;
				if (kamikaze != null)
					kamikaze.Explode(player, 1f);
			});
		}

		public void Deactivate()
		{
			_me.soundModel.StopMove();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
