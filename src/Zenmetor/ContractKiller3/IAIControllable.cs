using System;
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the states of an enemy's state machine work with: its body, weapon, settings and nodes
	/// (the node it is placed on among them), the room's tickets, and the player as a target.
	/// </summary>
	public interface IAIControllable : IActorPlaceable
	{
		AIBehaviourRef settings { get; }

		IHumanoidModel model { get; }

		AIWeapon weapon { get; }

		SniperAiming sniperAiming { get; }

		RoomNodes nodes { get; }

		RoomFrontlineController frontlineController { get; }

		TicketSystem ticketSystem { get; }

		INavigation navigation { get; }

		ICoroutineRunner runner { get; }

		/// <summary>
		/// Where the states send their own events (the unit's state machine).
		/// </summary>
		IStateMachineEventTriggerer messaging { get; }

		/// <summary>
		/// The point to shoot at.
		/// </summary>
		Func<Vector3> protagonistTargeter { get; }

		/// <summary>
		/// The point to look at.
		/// </summary>
		Func<Vector3> protagonistLookAtTargeter { get; }
	}
}
