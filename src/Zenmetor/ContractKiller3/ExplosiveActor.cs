using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An object that blows up when shot to pieces (a gas tank, a target of the destroy objective):
	/// it has the health of its explosive object reference, and its blast hurts every enemy within
	/// the reference's radius. Everyone hears it, and the objective counts its price.
	/// </summary>
	public class ExplosiveActor : DestructibleActor, IWeapon
	{
		public string explosiveObjectId;

		ExplosiveObjectRef _ref;

		public object owner { get; set; }

		public float impactForceFactor
		{
			get { return 1f; }
		}

		public bool isCorpseGenerated
		{
			get { return true; }
		}

		public int Price
		{
			get { return _ref != null ? _ref.price : 0; }
		}

		protected override void Awake()
		{
			base.Awake();
			team = Team.Enemy;
			_ref = string.IsNullOrEmpty(explosiveObjectId) ? null : Env.play.reference.Get<ExplosiveObjectRef>(explosiveObjectId);
			if (_ref != null && destructible != null)
			{
				destructible.totalHP = _ref.health;
				destructible.Reset();
			}
		}

		public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			base.Destruct(weapon, damage, hitable);
			Explode();
			Deactivate();
			gameObject.SetActive(false);
		}

		void Explode()
		{
			if (_ref != null && _ref.radius > 0f && GameplayController.Present && GameplayController.PlayerController != null)
			{
				Room room = GameplayController.CurrentRoom;
				if (room != null)
				{
					foreach (Unit unit in room.UnitController.GetActorsInRadius(transform.position, _ref.radius))
					{
						unit.destructible.ReceiveDamage(this, new ExplosiveDamageDescription(_ref.damage_value, _ref.human_multiplier,
							_ref.turrets_multiplier, _ref.explosives_multiplier, _ref.damage_value, _ref.is_stun, transform.position));
					}
				}
			}

			GameMessenger.Get<MessageExplosionOccured>().Send();
			GameMessenger.Get<MessageTargetExplosionOccured>().Send(this);
		}
	}
}
