using System;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.UnityExtension
{
	/// <summary>
	/// The weapon a character holds. Assigning weapon starts a change; ChangeWeapon is the moment the
	/// new weapon goes into the hand (the right-hand mount).
	/// </summary>
	public class CharacterWeaponBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour
	{
		/// <summary>
		/// New weapon, old weapon; raised when a change is complete.
		/// </summary>
		public virtual event Action<IWeapon, IWeapon> weaponChangedEvent;

		protected Transform _rightHandMount;

		IWeapon _weapon;

		public virtual IWeapon weapon
		{
			get { return _weapon; }
			set { _weapon = value; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			if (_rightHandMount == null)
				_rightHandMount = actor.transform;
		}

		public override void Cleanup()
		{
			_weapon = null;
			base.Cleanup();
		}

		/// <summary>
		/// The moment of the change: the current weapon goes into the hand.
		/// </summary>
		protected virtual void ChangeWeapon()
		{
			MountWeaponsAfterChange();
		}

		protected void MountWeaponsAfterChange()
		{
			if (_weapon == null || _weapon.transform == null || _rightHandMount == null)
				return;

			Transform weaponTransform = _weapon.transform;
			weaponTransform.parent = _rightHandMount;
			weaponTransform.localPosition = Vector3.zero;
			weaponTransform.localRotation = Quaternion.identity;
		}
	}
}
