using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	/// <summary>
	/// The unit takes the firing node and runs to it: into cover at a covered node, standing at an
	/// open one. The relocation ticket, if any, goes back when the state is left.
	/// </summary>
	public class War_RelocateToFiringPoints : BaseSubstate, IStateImplementation
	{
		readonly EnemyFiringNode _node;
		ITicket _ticket;
		bool _active;

		public War_RelocateToFiringPoints(IAIControllable me, EnemyFiringNode node) : this(me, node, null)
		{
		}

		public War_RelocateToFiringPoints(IAIControllable me, EnemyFiringNode node, ITicket ticket) : base(me)
		{
			_node = node;
			_ticket = ticket;
		}

		public void Activate()
		{
			_active = true;
			me.placingBehaviour.PlaceOnNode(_node);

			Vector3[] path = me.navigation.CalculatePath(new[] { me.model.position, _node.transform.position }, true);
			Vector3 finalDirection = _node.transform.forward;

			if (_node.isCover)
			{
				CoveredPoses pose = CoverPoseOf(_node);
				me.model.RelocateToCovered(MotionPoses.Run, path, finalDirection, pose, null, covered =>
				{
					if (_active)
						me.messaging.TriggerEvent(new FirePointWithCoverReached(pose));
				});
			}
			else
			{
				me.model.RelocateToIdle(MotionPoses.Run, path, finalDirection, IdlePoses.AlertedForward, null, idle =>
				{
					if (_active)
						me.messaging.TriggerEvent(new FirePointOpenSpaceReached());
				});
			}
		}

		public void Deactivate()
		{
			_active = false;
			if (_ticket != null)
			{
				_ticket.Return();
				_ticket = null;
			}
		}

		/// <summary>
		/// Standing behind a cover that is shot past on one side only, crouching otherwise.
		/// </summary>
		public static CoveredPoses CoverPoseOf(EnemyFiringNode node)
		{
			bool left = (node.CoverTypes & EnemyFiringNode.CoverType.Left) != 0;
			bool right = (node.CoverTypes & EnemyFiringNode.CoverType.Right) != 0;
			bool standing = System.Array.IndexOf(node.ShootingPosesSupported, ShootingPoses.CoverStandingStepOutLeft) >= 0
				|| System.Array.IndexOf(node.ShootingPosesSupported, ShootingPoses.CoverStandingStepOutRight) >= 0;

			if (standing && left && !right)
				return CoveredPoses.StandLeft;
			if (standing && right && !left)
				return CoveredPoses.StandRight;
			return CoveredPoses.Crouch;
		}
	}
}
