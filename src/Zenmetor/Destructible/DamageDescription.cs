using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// One hit: the base damage, the multipliers for each kind of target and the damage that goes
	/// through cover. human_damage follows damage, so a later change of damage (a weapon's spread and
	/// critical hits, the head-shot scaling in AIDestructible) changes it too.
	/// </summary>
	public class DamageDescription
	{
		public float damage;
		public float human_multiplier;
		public float turrets_multiplier;
		public float explosives_multiplier;
		public float cover_damage;
		public bool stun;
		public bool critical;

		public float human_damage { get { return damage * human_multiplier; } }

		/// <summary>
		/// With only a damage value every multiplier is 1 and cover does not protect: cover_damage
		/// equals damage.
		/// </summary>
		public DamageDescription(float damage, float human_multiplier = 1f, float turrets_multiplier = 1f,
			float explosives_multiplier = 1f, float cover_damage = -1f, bool stun = false, bool critical = false)
		{
			this.damage = damage;
			this.human_multiplier = human_multiplier;
			this.turrets_multiplier = turrets_multiplier;
			this.explosives_multiplier = explosives_multiplier;
			this.cover_damage = cover_damage < 0f ? damage : cover_damage;
			this.stun = stun;
			this.critical = critical;
		}

		/// <summary>
		/// A hit without its own cover value: cover does not protect from it.
		/// </summary>
		public DamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
			bool stun, bool critical)
			: this(damage, human_multiplier, turrets_multiplier, explosives_multiplier, damage, stun, critical)
		{
		}
	}

	/// <summary>
	/// A bullet: where it flew and where it hit, and how hard it pushes a body it kills.
	/// </summary>
	public class ProjectileDamageDescription : DamageDescription
	{
		public Vector3 direction;
		public Vector3 hitPoint;
		public float impactForceFactor;

		public ProjectileDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
			bool stun, bool critical, Vector3 direction, Vector3 hitPoint, float impactForceFactor = 1f)
			: base(damage, human_multiplier, turrets_multiplier, explosives_multiplier, stun, critical)
		{
			this.direction = direction;
			this.hitPoint = hitPoint;
			this.impactForceFactor = impactForceFactor;
		}

		public ProjectileDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
			float cover_damage, bool stun, bool critical, Vector3 direction, Vector3 hitPoint, float impactForceFactor = 1f)
			: base(damage, human_multiplier, turrets_multiplier, explosives_multiplier, cover_damage, stun, critical)
		{
			this.direction = direction;
			this.hitPoint = hitPoint;
			this.impactForceFactor = impactForceFactor;
		}
	}

	/// <summary>
	/// A blast: the hit comes from the explosion centre.
	/// </summary>
	public class ExplosiveDamageDescription : DamageDescription
	{
		public Vector3 explosionCenter;

		public ExplosiveDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
			float cover_damage, bool stun, Vector3 explosionCenter)
			: base(damage, human_multiplier, turrets_multiplier, explosives_multiplier, cover_damage, stun, false)
		{
			this.explosionCenter = explosionCenter;
		}
	}
}
