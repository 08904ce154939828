/*
 * Kamikaze drone weapon that never fires. Explode deals full damage to the target inside the full
 * radius, reduced damage inside the reduced radius, and nothing farther out. It then always kills
 * the owning unit with the full damage description.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class DroneWeapon_Kamikaze : IDroneWeapon
	{
		float _fullDamageRadius = 2.0f;
		float _reducedDamageRadius = 4.0f;
		Destructible.Destructible _targetDestructible;
		DamageDescription _reducedDamage;
		
		public DroneWeapon_Kamikaze()
		{
		}
		
		public override void Init(DroneRef sentryGunRef)
		{
			// No hit effects are played for this weapon.
			playHitEffectProbability = 0.0f;
			_fullDamageRadius =  sentryGunRef.full_dmg_radius;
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
			// Aiming is not supported; Explode is the only way this weapon deals damage.
			throw new System.NotSupportedException();
		}

		public void Explode(Unit target, float damageMultiplier)
		{
			// Distance is measured from this weapon's object, not from the owner unit.
			Vector3 diff = target.transform.position - gameObject.transform.position;
			float distance = diff.magnitude;

			// The comparisons are strict. With radii 2 and 4: at 1.5 the target takes full damage,
			// at 3 reduced damage, and at exactly 4 or beyond none.
			if (_fullDamageRadius > distance)
			{
				target.destructible.ReceiveDamage(this, _damage);
			}
			else if (_reducedDamageRadius > distance)
			{
				target.destructible.ReceiveDamage(this, _reducedDamage);
			}

			(owner as Unit).destructible.Die(this, _damage, null);
		}
	}
}
