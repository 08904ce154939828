using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// Health of an object that can be damaged and destroyed. It is a hitable of its own, for hits
	/// that hit the whole object (a blast) rather than one of its parts. A shield, when set, takes damage before
	/// health does. When health runs out the owning DestructibleActor is told it is ready to be
	/// destructed; what happens then is up to the actor.
	/// </summary>
	public class Destructible : Hitable
	{
		/// <summary>
		/// Raised after every hit that was not ignored, before a killing hit destroys the object.
		/// </summary>
		public event Action<Destructible, IWeapon, DamageDescription, Hitable> receiveDamageEvent;

		/// <summary>
		/// Full health before any permanent loss (see blockedHP).
		/// </summary>
		public float totalHP = 100f;

		/// <summary>
		/// While set, hits are ignored.
		/// </summary>
		public bool ignoreDamage;

		float _hp;
		float _blockedHP;
		float _shield;
		float _shieldCapacity;
		DestructibleActor _actor;

		public float hp
		{
			get { return _hp; }
		}

		/// <summary>
		/// Health taken away for the whole mission: the unit can never heal above totalHP - blockedHP.
		/// </summary>
		public float blockedHP
		{
			get { return _blockedHP; }
			set
			{
				_blockedHP = Mathf.Clamp(value, 0f, totalHP);
				_hp = Mathf.Min(_hp, maxHP);
			}
		}

		public float maxHP
		{
			get { return Mathf.Max(0f, totalHP - _blockedHP); }
		}

		public bool isDestructed { get; private set; }

		/// <summary>
		/// Shield points absorb damage before health. Setting the shield replaces what is left of the
		/// old one; the shield shown is the part left of the last value set.
		/// </summary>
		public float Shield
		{
			get { return _shield; }
			set
			{
				_shield = Mathf.Max(0f, value);
				_shieldCapacity = _shield;
				SendShieldChanged();
			}
		}

		protected virtual void Awake()
		{
			destructible = this;
			_hp = maxHP;
		}

		/// <summary>
		/// Restores full health, removes the shield and brings a destroyed object back.
		/// </summary>
		public void Reset()
		{
			isDestructed = false;
			_hp = maxHP;
			if (_shield > 0f)
			{
				_shield = 0f;
				SendShieldChanged();
			}
		}

		public void Heal(float amount)
		{
			if (isDestructed || amount <= 0f)
				return;

			_hp = Mathf.Min(_hp + amount, maxHP);
		}

		/// <summary>
		/// The health the hit takes, before the shield.
		/// </summary>
		protected virtual float GetActualDamage(DamageDescription damage)
		{
			return damage.damage;
		}

		public virtual DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable = null)
		{
			if (ignoreDamage || isDestructed || damage == null)
				return DamageResult.Ignored;

			float actualDamage = GetActualDamage(damage);
			if (_shield > 0f && actualDamage > 0f)
			{
				float absorbed = Mathf.Min(_shield, actualDamage);
				_shield -= absorbed;
				actualDamage -= absorbed;
				SendShieldChanged();
			}

			_hp = Mathf.Max(0f, _hp - actualDamage);

			if (receiveDamageEvent != null)
				receiveDamageEvent(this, weapon, damage, hitable);

			if (_hp <= 0f)
			{
				Die(weapon, damage, hitable);
				return DamageResult.Destructed;
			}

			return DamageResult.Damaged;
		}

		/// <summary>
		/// Damage that no shield, armour or ignore flag stops; it never kills, one health point is
		/// always left.
		/// </summary>
		public void ReceiveUnavoidableDamage(float damage)
		{
			if (isDestructed)
				return;

			_hp = Mathf.Clamp(_hp - damage, Mathf.Min(1f, maxHP), maxHP);
		}

		/// <summary>
		/// Destroys the object at once, whatever health it has left. The second call does nothing.
		/// </summary>
		public void Die(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (isDestructed)
				return;

			_hp = 0f;
			isDestructed = true;

			DestructibleActor actor = GetActor();
			if (actor != null)
				actor.ReadyToDestruct(weapon, damage, hitable);
		}

		DestructibleActor GetActor()
		{
			if (_actor == null)
				_actor = GetComponentInParent<DestructibleActor>();
			return _actor;
		}

		void SendShieldChanged()
		{
			float percentage = _shieldCapacity > 0f ? _shield / _shieldCapacity : 0f;
			GameMessenger.Get<MessageShieldChanged>().Send(this, percentage);
		}
	}
}
