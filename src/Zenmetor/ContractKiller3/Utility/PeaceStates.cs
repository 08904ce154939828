using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.StateMachine.States;

namespace Zenmetor.ContractKiller3.Utility
{
	/// <summary>
	/// How a patrol treats a node. A node marked DoNotProcessAfterSpawn is left at once by a unit
	/// spawned on it.
	/// </summary>
	public class PeaceNodeProcessing : MonoBehaviour
	{
		public bool DoNotProcessAfterSpawn;
	}

	/// <summary>
	/// A patrolling unit at a node: it pauses, may play an idle action (when a random animation ticket
	/// is free), stays peace_time_on_node, and then is done with the node.
	/// </summary>
	public class Peace_ProcessNode : BaseSubstate, IStateImplementation
	{
		class IdleAction : IIdleActionDesc
		{
			public string actionName { get; set; }
			public float duration { get; set; }
		}

		static readonly IdlePoses[] IDLE_POSES = { IdlePoses.Standing, IdlePoses.StandingAlt1, IdlePoses.StandingAlt2 };

		bool _active;
		ITicket _ticket;

		public Peace_ProcessNode(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;
			IdlePoses pose = IdlePoses.Standing;
			if (Random.Range(0f, 1f) < me.settings.peace_default_switch_pose_probability)
				pose = IDLE_POSES[Random.Range(0, IDLE_POSES.Length)];

			me.model.ToIdle(pose, idle =>
			{
				if (_active)
					me.runner.StartCoroutine(ProcessingCoroutine(idle));
			});
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
			ReturnTicket();
		}

		IEnumerator ProcessingCoroutine(IHumanoidIdleModel idle)
		{
			float timeOnNode = Random.Range(me.settings.peace_min_time_on_node, me.settings.peace_max_time_on_node);
			float pause = Random.Range(me.settings.peace_min_pause_before_action, me.settings.peace_max_pause_before_action);
			float start = Time.time;

			yield return new WaitForSeconds(pause);

			if (Random.Range(0f, 1f) < me.settings.peace_default_random_animation_probability)
			{
				_ticket = me.ticketSystem.randomIdleAnimationTickets.GetTicket();
				if (_ticket != null)
				{
					bool done = false;
					idle.DoAction(new IdleAction { actionName = "peace_random", duration = HumanoidModel.ACTION_TIME }, () => done = true);
					while (!done)
						yield return null;
					ReturnTicket();
				}
			}

			float left = timeOnNode - (Time.time - start);
			if (left > 0f)
				yield return new WaitForSeconds(left);

			if (_active)
				me.messaging.TriggerEvent(PeaceNodeProcessed.Instance);
		}

		void ReturnTicket()
		{
			if (_ticket != null)
			{
				_ticket.Return();
				_ticket = null;
			}
		}
	}

	/// <summary>
	/// A patrolling unit walks along a random link of its node to the next node.
	/// </summary>
	public class Peace_ToNextNode : BaseSubstate, IStateImplementation
	{
		bool _active;

		public Peace_ToNextNode(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;

			List<UnitNodeLink> links = me.placingBehaviour.CurrentNode.Links;
			UnitNodeLink link = links[Random.Range(0, links.Count)];
			UnitNode node = link.LinkedNode;
			me.placingBehaviour.PlaceOnNode(node);

			Vector3[] path = me.navigation.CalculatePath(new[] { me.model.position, node.transform.position }, link.UseNavMesh);
			me.model.RelocateToIdle(MotionPoses.Walk, path, node.transform.forward, IdlePoses.Standing, null, idle =>
			{
				if (_active)
					me.messaging.TriggerEvent(PeaceNodeArrival.Instance);
			});
		}

		public void Deactivate()
		{
			_active = false;
		}
	}
}
