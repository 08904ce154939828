using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A sentry turret of a room: its body (Model) turns to the player and its gun fights by the
	/// machine of the gun's kind, a minigun that keeps tracking the player or a rocket launcher that
	/// turns to the player again when the player has moved.
	/// </summary>
	public class SentryGunUnit : EnemyMachineUnit, MessagePlayerNodeChangeStarted.ISubscriber
	{
		public SentryGunModel Model;
		public SentryGunWeapon_Base Weapon;

		SentryGunRef _sentryGunRef;
		SentryGunSoundModel _soundModel;

		public override void InitByRef(DefensiveUnitRef unitRef)
		{
			base.InitByRef(unitRef);
			_sentryGunRef = (SentryGunRef)unitRef;
			Weapon.Init(_sentryGunRef);
			Weapon.owner = this;
			_soundModel = new SentryGunSoundModel(_sentryGunRef, transform);
		}

		public override void Activate()
		{
			base.Activate();
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
		}

		protected override IStateMachine CreateStateMachine()
		{
			if (Weapon is SentryGunWeapon_RPG)
				return new SentryGunStateMachine_RocketType(Model, _soundModel, PlayerAimPoint, _sentryGunRef, Weapon, this);
			return new SentryGunStateMachine_MinigunType(Model, _soundModel, PlayerAimPoint, PlayerAimPoint, _sentryGunRef, Weapon, this);
		}

		protected override object AlertedEvent { get { return BaseEvent<SentryGunEvents.Alerted>.Instance; } }

		protected override object KilledEvent { get { return BaseEvent<SentryGunEvents.Killed>.Instance; } }

		protected override object FinalSequenceEvent { get { return BaseEvent<SentryGunEvents.FinalSequenceState>.Instance; } }

		/// <summary>
		/// The player leaves the node the turret aimed at.
		/// </summary>
		public void OnPlayerNodeChangeStarted(PlayerNode targetNode)
		{
			Trigger(BaseEvent<SentryGunEvents.LostTarget>.Instance);
		}

		static Vector3 PlayerAimPoint()
		{
			return GameplayController.PlayerController.AimpointTargeter();
		}
	}
}
