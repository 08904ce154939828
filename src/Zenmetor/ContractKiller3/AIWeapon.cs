using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The numbers of an enemy's weapon, taken from its guard reference (WeaponConfigurator).
	/// </summary>
	public class AIWeaponProperties
	{
		public int ammoCapacity;
		public int burstSize;
		public float damage;
		public float damageInCover;
		public float dispersion;
		public int pelletsPerShot = 1;
		public float reloadTime;
		public float shotInterval;
		public string shotSound;
		public float projectileVelocity;
		public float playHitEffectProbability;
		public float fullDamageRadius;
		public float reducedDamageRadius;
		public float reducedDamage;
		public float rocketFlightTime;
	}

	/// <summary>
	/// An enemy's gun. Its shots at the target (the player) are not traced: every shot with a damage
	/// multiplier above zero hits TargetDestructible, with the cover damage while the target is in
	/// cover. Shots straight ahead (in cutscenes) only show.
	/// </summary>
	public class AIWeapon : AmmoWeapon
	{
		protected AIWeaponProperties _properties;

		public Zenmetor.Destructible.Destructible TargetDestructible { get; set; }

		public float CurrentDamage
		{
			get { return _damage.damage; }
		}

		public virtual void Init(AIWeaponProperties properties)
		{
			_properties = properties;

			shotInterval = properties.shotInterval;
			reloadTime = properties.reloadTime;
			dispersion = properties.dispersion;
			bulletsPerShot = Mathf.Max(1, properties.pelletsPerShot);
			bulletsInBurst = Mathf.Max(1, properties.burstSize);
			projectileSpeed = properties.projectileVelocity;
			playHitEffectProbability = properties.playHitEffectProbability;

			_damage = new DamageDescription(properties.damage, 1f, 1f, 1f, properties.damageInCover);
			_ammoProvider = new AmmoDurableProvider(properties.ammoCapacity, properties.ammoCapacity <= 0);
			_globalDamageMultiplier = 1f;

			InitSound(properties.shotSound);
			_firingDummy = FindDummyInTransform(transform, "fire");
		}

		/// <summary>
		/// Puts the weapon into the unit's hand.
		/// </summary>
		public void MountTo(Transform mount)
		{
			transform.parent = mount;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// The dead unit lets go of the weapon: it stays where it is in the world.
		/// </summary>
		public void Drop()
		{
			transform.parent = null;
		}

		/// <summary>
		/// Sets the damage of a shot (the cover damage keeps its share of it).
		/// </summary>
		public void ModifyWeaponDamage(float damage)
		{
			float coverShare = _damage.damage > 0f ? _damage.cover_damage / _damage.damage : 1f;
			_damage = new DamageDescription(damage, _damage.human_multiplier, _damage.turrets_multiplier,
				_damage.explosives_multiplier, damage * coverShare, _damage.stun, _damage.critical);
		}

		/// <summary>
		/// Scales every shot (mission effects); it replaces the multiplier set before.
		/// </summary>
		public void SetupGlobalDamageMultiplier(float multiplier)
		{
			_globalDamageMultiplier = multiplier;
		}

		public virtual void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			if (!CheckShotAbility())
				return;

			base.MakeShot(target - firingPosition, 0f);
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(owner as Unit);

			if (damageMultiplier > float.Epsilon && TargetDestructible != null)
				DealDamage(target, damageMultiplier);
		}

		public virtual void MakeStraightShot(float damageMultiplier)
		{
			base.MakeShot(transform.forward, damageMultiplier);
		}

		protected void DealDamage(Vector3 target, float damageMultiplier)
		{
			float multiplier = damageMultiplier * _globalDamageMultiplier;
			var damage = new ProjectileDamageDescription(_damage.damage * multiplier, _damage.human_multiplier,
				_damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage * multiplier,
				_damage.stun, _damage.critical, target - firingPosition, target, impactForceFactor);
			TargetDestructible.ReceiveDamage(this, damage, null);
		}
	}

	/// <summary>
	/// A sniper rifle with a laser sight.
	/// </summary>
	public class AISniperRifleWeapon : AIWeapon
	{
		public Zenmetor.CharacterActor.LaserSight LaserSight
		{
			get
			{
				var sight = GetComponentInChildren<Zenmetor.CharacterActor.LaserSight>(true);
				if (sight == null)
					sight = gameObject.AddComponent<Zenmetor.CharacterActor.LaserSight>();
				return sight;
			}
		}
	}

	/// <summary>
	/// A rocket launcher: the rocket flies to the aimed point in rocketFlightTime and damages the
	/// target by how close it blows up: full damage within the full damage radius, the reduced damage
	/// within the reduced radius.
	/// </summary>
	public class AIRpgWeapon : AIWeapon
	{
		const string PROJECTILE_PREFAB = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		const float TIME_TO_LIVE = 10f;

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			if (!CheckShotAbility())
				return;

			OccureShot();
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(owner as Unit);

			Vector3 dir = target - firingPosition;
			float flightTime = _properties != null && _properties.rocketFlightTime > 0f ? _properties.rocketFlightTime : 1f;
			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, dir.normalized, _muzzleEffectAlpha);

			ThrowableObject rocket = ThrowableObject.Create(PROJECTILE_PREFAB);
			rocket.AttachTo(_firingDummy != null ? _firingDummy : transform);
			rocket.Detach();
			rocket.ReachedDestinationEvent += r => Explode(r, damageMultiplier);
			rocket.Throw(dir, null, dir.magnitude / flightTime, TIME_TO_LIVE);
			GameMessenger.Get<MessageMissileStartedFlight>().Send(rocket, new Ray(firingPosition, dir));
		}

		void Explode(ThrowableObject rocket, float damageMultiplier)
		{
			if (TargetDestructible != null && _properties != null && damageMultiplier > float.Epsilon)
			{
				float distance = (rocket.transform.position - TargetDestructible.transform.position).magnitude;
				float damage = 0f;
				if (distance < _properties.fullDamageRadius)
					damage = _damage.damage;
				else if (distance < _properties.reducedDamageRadius)
					damage = _properties.reducedDamage;

				if (damage > 0f)
				{
					float multiplier = damageMultiplier * _globalDamageMultiplier;
					TargetDestructible.ReceiveDamage(this, new ExplosiveDamageDescription(damage * multiplier, 1f, 1f, 1f,
						damage * multiplier, false, rocket.transform.position), null);
				}
			}
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(rocket);
		}
	}
}
