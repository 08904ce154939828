using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	/// <summary>
	/// Waiting at a firing node: after covered_state_delay (random between its min and max) the unit
	/// says it is ready for an action, and again every repeat_rate_for_action_attempts while nothing
	/// comes of it; the event carries how long it has waited.
	/// </summary>
	public abstract class War_WaitingLoop : BaseSubstate, IStateImplementation
	{
		protected bool _active;
		float _startTime;

		protected War_WaitingLoop(IAIControllable me) : base(me)
		{
		}

		public virtual void Activate()
		{
			_active = true;
			_startTime = Time.time;
			me.runner.StartCoroutine(ReadyForActionCoroutine());
		}

		public virtual void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
		}

		IEnumerator ReadyForActionCoroutine()
		{
			yield return new WaitForSeconds(Random.Range(me.settings.covered_state_min_delay_before_action_attempts,
				me.settings.covered_state_max_delay_before_action_attempts));

			while (_active)
			{
				var ready = new ReadyForWarAction();
				ready.inactivityTime = Time.time - _startTime;
				me.messaging.TriggerEvent(ready);
				yield return new WaitForSeconds(Mathf.Max(me.settings.repeat_rate_for_action_attempts, 0.1f));
			}
		}
	}

	/// <summary>
	/// Hiding in cover between actions: the unit reloads if its clip is not full and, on its first
	/// stay, may play an idle animation.
	/// </summary>
	public class War_HidingLoop : War_WaitingLoop
	{
		readonly CoveredPoses _pose;
		readonly bool _isIdle;

		public War_HidingLoop(IAIControllable me, CoveredPoses pose, bool isIdle) : base(me)
		{
			_pose = pose;
			_isIdle = isIdle;
		}

		/// <summary>
		/// Hiding with the pose of the unit's node.
		/// </summary>
		public War_HidingLoop(IAIControllable me, bool isIdle)
			: this(me, CoverPoseOfCurrentNode(me), isIdle)
		{
		}

		public override void Activate()
		{
			base.Activate();
			me.model.ToCovered(_pose, covered =>
			{
				if (!_active)
					return;

				if (me.weapon.ammo < me.weapon.ammoCapacity)
				{
					me.weapon.StartReload();
					covered.DoReload(() => { if (_active) me.weapon.FinishReloading(); });
				}
				else if (_isIdle)
				{
					covered.DoIdleAnim(null);
				}
			});
		}

		static CoveredPoses CoverPoseOfCurrentNode(IAIControllable me)
		{
			var node = me.placingBehaviour.CurrentNode as EnemyFiringNode;
			return node != null ? War_RelocateToFiringPoints.CoverPoseOf(node) : CoveredPoses.Crouch;
		}
	}

	/// <summary>
	/// Standing in the open between actions, weapon raised at the player.
	/// </summary>
	public class War_OpenSpaceLoop : War_WaitingLoop
	{
		readonly ShootingPoses _pose;

		public War_OpenSpaceLoop(IAIControllable me, ShootingPoses pose) : base(me)
		{
			_pose = pose;
		}

		public override void Activate()
		{
			base.Activate();
			me.model.ToShooting(_pose, me.protagonistTargeter, shooting => { });
		}
	}
}
