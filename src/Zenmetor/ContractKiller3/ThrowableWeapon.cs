using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A consumable weapon the player throws (a grenade, a knife, a rocket). Preparing takes it in
	/// hand; throwing sends its projectile at the target, and its damage lands when the projectile
	/// gets there. It can attack enemies in its range, and shows on their plates whether it can.
	/// </summary>
	public abstract class ThrowableWeapon : MonoBehaviour, IWeapon
	{
		public const float PREPARE_TIME = 0.3f;
		public const float PROJECTILE_LIFETIME = 5f;

		protected ThrowableWeaponRef _ref;
		protected Unit _player;
		protected ThrowableWeaponSounds _sounds;

		public object owner { get; set; }

		public float impactForceFactor
		{
			get { return 1f; }
		}

		public bool isCorpseGenerated
		{
			get { return true; }
		}

		public string Id
		{
			get { return _ref.id; }
		}

		public float Range
		{
			get { return _ref.range; }
		}

		protected abstract UnitPlate.PlateType PlateType { get; }

		protected abstract float ProjectileSpeed { get; }

		protected void Init(ThrowableWeaponRef weaponRef, Unit player, ThrowableWeaponSounds sounds)
		{
			_ref = weaponRef;
			_player = player;
			_sounds = sounds;
			owner = player;
		}

		/// <summary>
		/// An enemy in play within the weapon's range of the player.
		/// </summary>
		public virtual bool CanBeAttacked(Unit unit)
		{
			if (unit == null || unit == _player || !unit.isActive || unit.destructible.isDestructed)
				return false;
			return (unit.aimPoint - _player.aimPoint).sqrMagnitude <= Range * Range;
		}

		public void SendMessageUnitPlatePart(bool visible, Unit unit)
		{
			GameMessenger.Get<MessageUnitPlatePart>().Send(PlateType, visible, unit);
		}

		/// <summary>
		/// Takes the weapon in hand; onPrepareComplete runs when it is ready to throw.
		/// </summary>
		public void Prepare(Action onPrepareComplete, bool firstWeapon)
		{
			_sounds.Play(_ref.fetch_sound_id, _player.transform.position);
			StartCoroutine(CoroutineUtils.WaitFor(firstWeapon ? PREPARE_TIME : 0f, () =>
			{
				if (onPrepareComplete != null)
					onPrepareComplete();
			}));
		}

		/// <summary>
		/// Puts the weapon away without throwing it.
		/// </summary>
		public void Hide(Action onComplete)
		{
			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// Throws at the target (or along the direction); onComplete runs when the weapon has left
		/// the hand.
		/// </summary>
		public void Throw(Vector3 direction, Unit target, Action onComplete)
		{
			_sounds.Play(_ref.throw_sound_id, _player.transform.position);

			ThrowableObject projectile = ThrowableObject.Create(_ref.prefab_path);
			projectile.transform.position = _player.aimPoint;
			Vector3 aim = target != null ? target.aimPoint - _player.aimPoint : direction;
			projectile.ReachedDestinationEvent += p => OnReached(p, target);
			projectile.Throw(aim, target, ProjectileSpeed, PROJECTILE_LIFETIME);
			OnThrown(projectile, new Ray(projectile.transform.position, aim));

			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// The projectile has left the hand on its flight.
		/// </summary>
		protected virtual void OnThrown(ThrowableObject projectile, Ray flight)
		{
		}

		/// <summary>
		/// The projectile got there: the weapon does its damage.
		/// </summary>
		protected abstract void OnReached(ThrowableObject projectile, Unit target);

		/// <summary>
		/// Blast damage to every enemy within radius of the point.
		/// </summary>
		protected void Explode(Vector3 point, float radius)
		{
			_sounds.Play(_ref.sound_id, point);
			GameMessenger.Get<MessageExplosionOccured>().Send();

			Room room = _player.roomBehaviour.CurrentRoom;
			if (room == null)
				return;

			foreach (Unit unit in room.UnitController.GetActorsInRadius(point, radius))
			{
				unit.destructible.ReceiveDamage(this, new ExplosiveDamageDescription(_ref.damage_value, _ref.human_multiplier,
					_ref.turrets_multiplier, _ref.explosives_multiplier, _ref.damage_value, _ref.is_stun, point));
			}
		}
	}

	/// <summary>
	/// A grenade: it blows up where it lands, hurting everyone within its radius.
	/// </summary>
	public class GrenadeWeapon : ThrowableWeapon
	{
		protected override UnitPlate.PlateType PlateType
		{
			get { return UnitPlate.PlateType.Grenade; }
		}

		protected override float ProjectileSpeed
		{
			get { return 15f; }
		}

		protected float AffectedRadius
		{
			get { return ((GrenadeWeaponRef)_ref).affected_radius; }
		}

		protected override void OnReached(ThrowableObject projectile, Unit target)
		{
			Explode(projectile.transform.position, AffectedRadius);
		}
	}

	/// <summary>
	/// A sticky grenade: it sticks to the enemy it hits and blows up there a moment later.
	/// </summary>
	public class StickyGrenadeWeapon : GrenadeWeapon
	{
		public const float STICK_TIME = 1f;

		public void Init(StickyGrenadeWeaponRef weaponRef, Unit player, ThrowableWeaponSounds sounds)
		{
			base.Init(weaponRef, player, sounds);
		}

		public override bool CanBeAttacked(Unit unit)
		{
			return base.CanBeAttacked(unit) && unit.IsAcceptingStickyGrenade;
		}

		protected override void OnReached(ThrowableObject projectile, Unit target)
		{
			Vector3 point = projectile.transform.position;
			if (target == null)
			{
				Explode(point, AffectedRadius);
				return;
			}

			_sounds.Play(((StickyGrenadeWeaponRef)_ref).sticky_sound_id, point);
			StartCoroutine(CoroutineUtils.WaitFor(STICK_TIME, () => Explode(target.aimPoint, AffectedRadius)));
		}
	}

	/// <summary>
	/// A throwing knife: it hits the one enemy it is thrown at, silently.
	/// </summary>
	public class KnifeWeapon : ThrowableWeapon
	{
		protected override UnitPlate.PlateType PlateType
		{
			get { return UnitPlate.PlateType.Knife; }
		}

		protected override float ProjectileSpeed
		{
			get { return 25f; }
		}

		public void Init(KnifeWeaponRef weaponRef, Unit player, ThrowableWeaponSounds sounds)
		{
			base.Init(weaponRef, player, sounds);
		}

		/// <summary>
		/// Only humans can be knifed.
		/// </summary>
		public override bool CanBeAttacked(Unit unit)
		{
			return base.CanBeAttacked(unit) && unit.IsHuman;
		}

		protected override void OnReached(ThrowableObject projectile, Unit target)
		{
			if (target == null || target.destructible.isDestructed)
				return;

			_sounds.Play(_ref.sound_id, projectile.transform.position);
			target.destructible.ReceiveDamage(this, new DamageDescription(_ref.damage_value, _ref.human_multiplier,
				_ref.turrets_multiplier, _ref.explosives_multiplier, _ref.damage_value, _ref.is_stun));
		}
	}

	/// <summary>
	/// A LAW rocket: it flies at the enemy and blows up, hurting everyone within its radius.
	/// </summary>
	public class LawRocketWeapon : ThrowableWeapon
	{
		protected override UnitPlate.PlateType PlateType
		{
			get { return UnitPlate.PlateType.Rocket; }
		}

		protected override float ProjectileSpeed
		{
			get { return 30f; }
		}

		public void Init(LawRocketWeaponRef weaponRef, Unit player, ThrowableWeaponSounds sounds)
		{
			base.Init(weaponRef, player, sounds);
		}

		/// <summary>
		/// Like the enemies' rockets, it tells everyone it flies.
		/// </summary>
		protected override void OnThrown(ThrowableObject projectile, Ray flight)
		{
			GameMessenger.Get<MessageMissileStartedFlight>().Send(projectile, flight);
		}

		protected override void OnReached(ThrowableObject projectile, Unit target)
		{
			Explode(projectile.transform.position, ((LawRocketWeaponRef)_ref).affected_radius);
		}
	}
}
