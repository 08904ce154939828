using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy machine of a room (a sentry gun or a drone), spawned from the units pool on a node
	/// and run by its state machine while active: it wakes when an enemy of the room is alerted or
	/// goes to war, when a unit is born at war and when it is hit; it dies when its health runs out
	/// and stands down for the mission's final sequence.
	/// </summary>
	public abstract class EnemyMachineUnit : Unit, ICoroutineRunner, INodePlacingBehaviour, IActorPlaceable,
		MessageUnitAlertStateActivated.ISubscriber, MessageUnitWarStateActivated.ISubscriber, MessageUnitBorn.ISubscriber,
		MessageUnitReadyToDie.ISubscriber, MessageFinalSequence.ISubscriber
	{
		IStateMachine _stateMachine;

		public override bool IsHuman { get { return false; } }

		public IStateMachineEventTriggerer messaging { get { return _stateMachine; } }

		public ICoroutineRunner runner { get { return this; } }

		public INodePlacingBehaviour placingBehaviour { get { return this; } }

		public RoomNodes nodes { get { return roomBehaviour.CurrentRoom.Nodes; } }

		public RoomFrontlineController frontlineController { get { return roomBehaviour.CurrentRoom.FrontlineController; } }

		public Vector3 position { get { return transform.position; } }

		/// <summary>
		/// The machine of the unit's kind, made on each activation.
		/// </summary>
		protected abstract IStateMachine CreateStateMachine();

		protected abstract object AlertedEvent { get; }

		protected abstract object KilledEvent { get; }

		protected abstract object FinalSequenceEvent { get; }

		/// <summary>
		/// Health, from the reference; the weapon and the sounds are set up by the kind.
		/// </summary>
		public override void InitByRef(DefensiveUnitRef unitRef)
		{
			base.InitByRef(unitRef);
			destructible.totalHP = unitRef.health;
			destructible.Reset();
		}

		public override void Activate()
		{
			if (_stateMachine != null)
				return;

			// As for the guards: the mission's effects on enemies first, then full health.
			GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.Enemy, this);
			base.Activate();
			destructible.Heal(destructible.maxHP);
			if (CurrentNode != null)
				transform.position = CurrentNode.transform.position;

			GameMessenger.Get<MessageUnitAlertStateActivated>().Subscribe(this);
			GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			destructedEvent += OnDestructed;

			_stateMachine = CreateStateMachine();
			_stateMachine.Start();
		}

		public override void Deactivate()
		{
			if (_stateMachine == null)
				return;

			_stateMachine.Stop();
			_stateMachine = null;
			StopAllCoroutines();
			GameMessenger.UnsubscribeFromAll(this);
			destructedEvent -= OnDestructed;
			PlaceOnNode(null);
			base.Deactivate();
		}

		protected override void OnDestroy()
		{
			Deactivate();
			base.OnDestroy();
		}

		protected override void UnitRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			base.UnitRecievedDamage(destructible, weapon, damage, hitable);
			Trigger(AlertedEvent);
		}

		public void OnUnitAlertStateActivated(Unit unit)
		{
			Trigger(AlertedEvent);
		}

		public void OnUnitWarStateActivated()
		{
			Trigger(AlertedEvent);
		}

		public void OnUnitBorn(Unit unit, bool isWarState)
		{
			if (isWarState)
				Trigger(AlertedEvent);
		}

		public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (unit == this)
				Trigger(KilledEvent);
		}

		/// <summary>
		/// As the guards, it doesn't stand down for a failed mission.
		/// </summary>
		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			if (messageType == MessageFinalSequence.Type.STARTED && GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.Failed)
				Trigger(FinalSequenceEvent);
		}

		protected void Trigger(object triggeredEvent)
		{
			if (_stateMachine != null)
				_stateMachine.TriggerEvent(triggeredEvent);
		}

		/// <summary>
		/// The wreck stays where it fell, out of play.
		/// </summary>
		void OnDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Deactivate();
		}

		#region INodePlacingBehaviour

		public UnitNode CurrentNode { get; private set; }

		public UnitNode TargetNode { get { return CurrentNode; } }

		/// <summary>
		/// Takes the node (an occupied node is held until the unit leaves it); null leaves the node.
		/// </summary>
		public void PlaceOnNode(UnitNode node)
		{
			var occupied = CurrentNode as IOccupiedNode;
			if (occupied != null)
				occupied.IsOccupied = false;

			CurrentNode = node;
			occupied = node as IOccupiedNode;
			if (occupied != null)
				occupied.IsOccupied = true;
		}

		#endregion
	}
}
