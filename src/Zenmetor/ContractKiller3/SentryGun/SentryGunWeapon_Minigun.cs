/*
 * Minigun weapon for turrets that damages the player directly. Each shot runs the base shot and
 * announces an enemy shot at the player. When the damage multiplier is above zero, it also applies
 * the configured damage straight to the protagonist's destructible. Ammo is set to int.MaxValue
 * and reload time to zero.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <see cref="SentryGunWeapon_Base"/>
	public class SentryGunWeapon_Minigun : SentryGunWeapon_Base
	{
		private Zenmetor.Destructible.Destructible _playerDestructible;
		private Unit _owner;

		/// <see cref="SentryGunWeapon_Base"/>
		public override void Init(SentryGunRef sentryGunRef)
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime = 0;
			dispersion = 0;
			silenced = false;
			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			_damage = new DamageDescription(sentryGunRef.damage_value, 1f, 0f, 1f, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);

			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false);
			InitSound(sentryGunRef.shoot_sound_id);
			InitReloadSound(sentryGunRef.reload_sound_id);
		}

		/// <see cref="SentryGunWeapon_Base"/>
		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			base.MakeShot(dir, damageMultiplier);
			if (_owner == null)
				_owner = owner as Unit;
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);
			// A multiplier of zero or below keeps the shot to its visual and sound effects only.
			if (damageMultiplier > float.Epsilon)
				DealDamage(false);
		}

		/// <see cref="SentryGunWeapon_Base"/>
		public override void MakeForwardShot(float damageMultiplier)
		{
			var dir = transform.forward;
			// insideUnitSphere has radius 1, so the offset is at most 0.03 against a unit forward
			// vector, roughly 1.7 degrees of spread.
			dir = dir + 0.03f * (UnityEngine.Random.insideUnitSphere);
			MakeShot(dir, damageMultiplier);
		}

		/// <see cref="SentryGunWeapon_Base"/>
		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			var dir = target - firingPosition;
			MakeShot(dir, damageMultiplier);
		}

		private void DealDamage(bool stationaryDamage)
		{
			if (_playerDestructible == null)
			{
				_playerDestructible = GameplayController.PlayerController.Protagonist.destructible;
			}

			// The only call site passes false, so the configured damage_value is used.
			var damageAmount = stationaryDamage ? 50f : _damage.damage;
			var damageDescr = new ProjectileDamageDescription(damageAmount, _damage.human_multiplier, _damage.turrets_multiplier,
				_damage.explosives_multiplier, _damage.cover_damage, _damage.stun, _damage.critical, transform.forward, _playerDestructible.transform.position, 1f);
			_playerDestructible.ReceiveDamage(this, damageDescr, null);
		}
	}
}
