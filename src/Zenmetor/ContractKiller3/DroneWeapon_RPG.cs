/*
 * Drone rocket launcher that fires a projectile and resolves its damage when the projectile
 * arrives. MakeShotToTarget picks a speed so the flight lasts _flightTime; MakeShot uses the fixed
 * _projectileVelocity. Each shot records the player's destructible as the target, plays the muzzle
 * effect, creates the projectile from a prefab, throws it from the firing dummy, and announces the
 * launch. On arrival, ProjectileCollided picks full or reduced explosive damage from the
 * projectile's distance to the player, then announces the end of the flight. Only the player is
 * checked for damage.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class DroneWeapon_RPG : IDroneWeapon
	{
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";

		float _fullDamageRadius = 2.0f;
		float _reducedDamageRadius = 4.0f;
		/// <summary>
		/// Passed to Throw as the projectile's lifetime.
		/// </summary>
		float _timeToLive = 10f;
		/// <summary>
		/// With the default of 1 s, a target 15 units away gives a speed of 15.
		/// </summary>
		float _flightTime = 1f;
		float _projectileVelocity = 20f;
		const string _explosionSoundId = "exx_1";
		Destructible.Destructible _targetDestructible;
		DamageDescription _reducedDamage;
		ISoundEffect _explosionEffect;
		ISoundEffectInstance _explosionSoundInstance;

		public DroneWeapon_RPG()
		{
		}

		public override void Init(DroneRef sentryGunRef)
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime = 0.0f; 
			dispersion = 0.0f;
			silenced = false;
			playHitEffectProbability = 1.0f;
			_fullDamageRadius = sentryGunRef.full_dmg_radius;
			_reducedDamageRadius = sentryGunRef.reduced_dmg_radius;
			_damage = new DamageDescription(
				sentryGunRef.damage_value,
				1.0f,
				0.0f,
				1.0f,
				sentryGunRef.damage_through_cover,
				sentryGunRef.is_stun,
				false);

			_reducedDamage = new DamageDescription(
				sentryGunRef.damage_reduced,
				1.0f,
				0.0f,
				1.0f,
				sentryGunRef.damage_reduced,
				false,
				false);

			_ammoProvider = new AmmoDurableProvider(int.MaxValue, true);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			Vector3 dir = target - firingPosition;
			// dir is not normalized here, unlike in the minigun; its length only sets the speed
			// through dir.magnitude.
			MakeShotWithVelocity(dir, dir.magnitude / _flightTime);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			MakeShotWithVelocity(dir, _projectileVelocity);
		}

		private void MakeShotWithVelocity(Vector3 dir, float velocity)
		{
			// Re-read on every shot and shared by all projectiles in flight, so each arrival is
			// checked against the destructible stored by the latest shot.
			_targetDestructible = GameplayController.PlayerController.Protagonist.destructible;

			// Registers the shot with the base weapon before any effects or projectile.
			OccureShot();

			if (CanPlayMuzzleEffect() == true && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, dir.normalized, 1f);

			ThrowableObject throwable = ThrowableObject.Create(_projectilePrefab);

			// A handler is added to each new projectile, so every projectile reports its own
			// arrival.
			throwable.ReachedDestinationEvent += ProjectileCollided;
			throwable.AttachTo(_firingDummy);

			throwable.Detach();
			throwable.Throw(dir, null, velocity, _timeToLive);
			GameMessenger.Get<MessageMissileStartedFlight>().Send(throwable, new Ray(_firingDummy.position, dir));
		}

		private void ProjectileCollided(ThrowableObject throwable)
		{
			// Comparing squared values avoids a square root. With radius 2 (4 squared) and radius
			// 4 (16 squared), a projectile 3 units away gives 9, which is reduced damage.
			float distanceSquared = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;
			if (distanceSquared < _fullDamageRadius * _fullDamageRadius)
			{
				_targetDestructible.ReceiveDamage(
					this,
					new ExplosiveDamageDescription(
						_damage.damage,
						_damage.human_multiplier,
						_damage.turrets_multiplier,
						_damage.explosives_multiplier,
						_damage.cover_damage,
						false,
						throwable.transform.position),
					_targetDestructible);
			}
			else if (distanceSquared < _reducedDamageRadius * _reducedDamageRadius)
			{
				_targetDestructible.ReceiveDamage(
					this,
					new ExplosiveDamageDescription(
						_reducedDamage.damage,
						_reducedDamage.human_multiplier,
						_reducedDamage.turrets_multiplier,
						_reducedDamage.explosives_multiplier,
						_reducedDamage.cover_damage,
						false,
						throwable.transform.position),
					_targetDestructible);
			}

			GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
		}
	}
}
