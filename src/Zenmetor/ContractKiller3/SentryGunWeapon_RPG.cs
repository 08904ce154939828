/*
 * Rocket launcher weapon for turrets: each shot spawns a thrown projectile from the firing dummy.
 * When that projectile reports reaching its destination, the weapon plays an explosion and damages
 * the player according to the distance from the impact. Full damage applies inside
 * full_dmg_radius, reduced damage inside reduced_dmg_radius, and nothing beyond that. The start
 * and end of each flight are announced through GameMessenger. Aimed shots pick a speed that covers
 * the distance in _flightTime, while plain and forward shots fly at the fixed _projectileVelocity.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class SentryGunWeapon_RPG : SentryGunWeapon_Base
	{
		/// <summary>
		/// Init overwrites these two radius defaults with values from the turret data.
		/// </summary>
		private float _fullDamageRadius = 2f;
		private float _reducedDamageRadius = 4f;
		private float _timeToLive = 10f;
		private float _flightTime = 1f;
		private float _projectileVelocity = 20f;
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		private const string _explosionSoundId = "exx_1";
		Destructible.Destructible _targetDestructible;
		DamageDescription _reducedDamage;
		ISoundEffect _explosionEffect;
		ISoundEffectInstance _explosionSoundInstance;

		public override void Init(SentryGunRef sentryGunRef)
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime = 0;
			dispersion = 0;
			silenced = false;
			playHitEffectProbability = 1f;

			_fullDamageRadius = sentryGunRef.full_dmg_radius;
			_reducedDamageRadius = sentryGunRef.reduced_dmg_radius;

			_damage = new DamageDescription(sentryGunRef.damage_value, 1f, 0f, 1f, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);
			_reducedDamage = new DamageDescription(sentryGunRef.damage_reduced, 1f, 0f, 1f, sentryGunRef.damage_reduced);

			_ammoProvider = new AmmoDurableProvider(int.MaxValue, true);

			_explosionEffect = SoundManager.SoundManager.Instance.GetEffect(_explosionSoundId);

			InitSound(sentryGunRef.shoot_sound_id);
			InitReloadSound(sentryGunRef.reload_sound_id);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			var dir = target - firingPosition;
			// Speed is distance over flight time: a target 30 units away gives 30 units per
			// second, so the rocket arrives in about one second.
			MakeShotWithVelocity(dir, dir.magnitude / _flightTime);
		}

		public override void MakeForwardShot(float damageMultiplier)
		{
			MakeShot(transform.forward, damageMultiplier);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			MakeShotWithVelocity(dir, _projectileVelocity);
		}

		void MakeShotWithVelocity(Vector3 dir, float velocity)
		{
			// get destructible
			_targetDestructible = GameplayController.PlayerController.Protagonist.destructible;

			OccureShot();

			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, dir.normalized);

			var grenade = ThrowableObject.Create(_projectilePrefab);
			grenade.ReachedDestinationEvent += ProjectileCollided;
			grenade.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
			grenade.Detach();
			grenade.Throw(dir, null, velocity, _timeToLive);

			GameMessenger.Get<MessageMissileStartedFlight>().Send(grenade, new Ray(_firingDummy.position, dir));
		}

		private void ProjectileCollided(ThrowableObject throwable)
		{
			_explosionEffect.Play(throwable.transform.position);
			
			// Squared distances avoid a square root. With radii 2 and 4, an impact 3 units away
			// gives 9, which is not under 4 but is under 16, so reduced damage applies; both
			// bounds are exclusive.
			var distanceSqr = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;
			if (distanceSqr < _fullDamageRadius * _fullDamageRadius)
			{
				_targetDestructible.ReceiveDamage(this, new ExplosiveDamageDescription(_damage.damage, _damage.human_multiplier,
					_damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage, false, throwable.transform.position),
					_targetDestructible);
			}
			else if (distanceSqr < _reducedDamageRadius*_reducedDamageRadius)
			{
				_targetDestructible.ReceiveDamage(this, new ExplosiveDamageDescription(_reducedDamage.damage, _reducedDamage.human_multiplier,
					_reducedDamage.turrets_multiplier, _reducedDamage.explosives_multiplier, _reducedDamage.cover_damage, false, throwable.transform.position),
					_targetDestructible);
			}
			// This is sent whether or not any damage was dealt.
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
		}
	}
}
