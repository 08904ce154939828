using System;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.Actor
{
	/// <summary>
	/// An actor with health. Its Destructible tells it when health runs out (ReadyToDestruct); the
	/// actor then destructs, at once by default, and raises destructedEvent, which destruction
	/// behaviours listen to.
	/// </summary>
	public class DestructibleActor : Actor
	{
		public event Action<DestructibleActor, IWeapon, DamageDescription, Hitable> destructedEvent;

		public Team team;

		Zenmetor.Destructible.Destructible _destructible;

		public Zenmetor.Destructible.Destructible destructible
		{
			get
			{
				if (_destructible == null)
					_destructible = GetComponentInChildren<Zenmetor.Destructible.Destructible>(true);
				return _destructible;
			}
		}

		public bool isActive { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			_destructible = GetComponentInChildren<Zenmetor.Destructible.Destructible>(true);
		}

		/// <summary>
		/// Puts the actor into play.
		/// </summary>
		public virtual void Activate()
		{
			isActive = true;
		}

		/// <summary>
		/// Takes the actor out of play.
		/// </summary>
		public virtual void Deactivate()
		{
			isActive = false;
		}

		/// <summary>
		/// Called by the destructible when its health ran out.
		/// </summary>
		public virtual void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Destruct(weapon, damage, hitable);
		}

		public virtual void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (destructedEvent != null)
				destructedEvent(this, weapon, damage, hitable);
		}
	}
}
