/*
 * Drone minigun: each shot is jittered a little, reported as an enemy shot at the player, and then
 * damage is applied directly to the player's destructible. Init fills the inherited firing fields
 * from the drone reference and gives it unlimited ammo. MakeShotToTarget turns a point into a unit
 * direction and goes through MakeShot. The owner unit and the player's destructible are looked up
 * on the first shot and cached.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Drone
{
	public class DroneWeapon_Minigun : IDroneWeapon
	{
		Destructible.Destructible _playerDestructible;
		Unit _owner;

		public DroneWeapon_Minigun()
		{
		}

		public override void Init(DroneRef droneRef)
		{
			shotInterval = Utils.GetShotInterval(droneRef.fire_rate);
			reloadTime = 0.0f;
			dispersion = 0.0f;
			silenced = false;
			
			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			_damage = new DamageDescription(
				droneRef.damage_value,
				1.0f,
				0f,
				1.0f,
				droneRef.damage_through_cover,
				droneRef.is_stun,
				false);

			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			// insideUnitSphere has length at most 1, so the offset is at most 0.03; for a unit
			// dir, as passed from MakeShotToTarget, that tilts the shot by under about 1.7
			// degrees.
			Vector3 dispersionDir = dir + 0.03f * UnityEngine.Random.insideUnitSphere;

			base.MakeShot(dispersionDir, damageMultiplier);

			if (_owner == null)
				_owner = owner as Unit;

			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);

			// A multiplier of zero skips the direct damage. The multiplier only gates it here;
			// DealDamage uses the configured amount.
			if (damageMultiplier > float.Epsilon)
			{
				DealDamage(false);
			}
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			Vector3 dir = target - firingPosition;
			MakeShot(dir.normalized, damageMultiplier);
		}

		void DealDamage(bool stationaryDamage)
		{
			if (_playerDestructible == null)
				_playerDestructible = GameplayController.PlayerController.Protagonist.destructible;

			// The fixed 50 applies only when stationaryDamage is true; MakeShot always passes
			// false.
			float damage = stationaryDamage ? 50f : _damage.damage;

			ProjectileDamageDescription projectileDamageDescription = new ProjectileDamageDescription(
				damage,
				_damage.human_multiplier,
				_damage.turrets_multiplier,
				_damage.explosives_multiplier,
				_damage.cover_damage,
				_damage.stun,
				_damage.critical,
				transform.forward,
				_playerDestructible.transform.position);

			_playerDestructible.ReceiveDamage(this, projectileDamageDescription);
		}
	}
}
