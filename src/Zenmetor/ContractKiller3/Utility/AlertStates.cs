using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.StateMachine.States;

namespace Zenmetor.ContractKiller3.Utility
{
	/// <summary>
	/// First step of an alert: the unit turns to the player alarmed, waves and shouts (which alerts
	/// the others), and after a pause is ready for its reaction.
	/// </summary>
	public class Alert_Intro : BaseSubstate, IStateImplementation
	{
		bool _active;

		public Alert_Intro(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;
			GameMessenger.Get<MessageUnitAlertStateActivated>().Send(me as Unit);

			me.model.ToIdle(IdlePoses.AlertedForward, idle =>
			{
				if (!_active)
					return;

				idle.EnableLookAt(me.protagonistLookAtTargeter);
				idle.DoAlertWaving(() =>
				{
					if (!_active)
						return;

					GameMessenger.Get<MessageAllertingShout>().Send();
					float pause = Random.Range(me.settings.low_alert_pause_min_duration, me.settings.low_alert_pause_max_duration);
					me.runner.StartCoroutine(CoroutineUtils.WaitFor(pause, () =>
					{
						if (_active)
							me.messaging.TriggerEvent(ReadyToSelectAlertVariant.Instance);
					}));
				});
			});
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
		}
	}

	/// <summary>
	/// The unit does not shoot: it keeps an eye on the player for a while and goes to war.
	/// </summary>
	public class Alert_NoProcessing : BaseSubstate, IStateImplementation
	{
		bool _active;

		public Alert_NoProcessing(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;
			me.model.ToIdle(IdlePoses.AlertedForward, idle =>
			{
				if (_active)
					idle.EnableLookAt(me.protagonistLookAtTargeter);
			});

			float pause = Random.Range(me.settings.low_alert_pause_min_duration, me.settings.low_alert_pause_max_duration);
			me.runner.StartCoroutine(CoroutineUtils.WaitFor(pause, () =>
			{
				if (_active)
					me.messaging.TriggerEvent(AlertProcessed.Instance);
			}));
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
		}
	}

	/// <summary>
	/// The unit fires a short burst (alert_burst_size shots) where it stands, then goes to war. Only a
	/// few units of the room react at once (the alert reaction tickets); one without a ticket just
	/// waits its pause.
	/// </summary>
	public class AlertLow_Reaction : BaseSubstate, IStateImplementation
	{
		bool _active;
		ITicket _ticket;

		public AlertLow_Reaction(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;
			_ticket = me.ticketSystem.randomAlertReactionTickets.GetTicket();
			if (_ticket == null)
			{
				float pause = Random.Range(me.settings.low_alert_pause_min_duration, me.settings.low_alert_pause_max_duration);
				me.runner.StartCoroutine(CoroutineUtils.WaitFor(pause, Done));
				return;
			}

			int shots = Random.Range(me.settings.alert_burst_size_min, me.settings.alert_burst_size_max + 1);
			me.model.ToShooting(ShootingPoses.OpenSpaceStanding, me.protagonistTargeter, shooting =>
			{
				if (!_active)
					return;

				int shotsLeft = shots;
				shooting.StartFiring(me.weapon.shotInterval, () =>
				{
					if (shotsLeft-- > 0)
						me.weapon.MakeShotToTarget(me.protagonistTargeter(), 1f);
					if (shotsLeft <= 0)
					{
						shooting.StartIdle();
						Done();
					}
				});
			});
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
			ReturnTicket();
		}

		void Done()
		{
			if (!_active)
				return;

			ReturnTicket();
			me.messaging.TriggerEvent(AlertProcessed.Instance);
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
	/// The unit runs alert_one_step_closer_distance toward the player before it goes to war.
	/// </summary>
	public class AlertHigh_Var1 : BaseSubstate, IStateImplementation
	{
		bool _active;

		public AlertHigh_Var1(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;

			Vector3 from = me.model.position;
			Vector3 toPlayer = me.protagonistTargeter() - from;
			toPlayer.y = 0f;
			float step = Mathf.Min(me.settings.alert_one_step_closer_distance, toPlayer.magnitude);
			Vector3 direction = toPlayer.sqrMagnitude > 0f ? toPlayer.normalized : me.model.direction;
			Vector3[] path = me.navigation.CalculatePath(new[] { from, from + direction * step }, true);

			me.model.RelocateToIdle(MotionPoses.Run, path, direction, IdlePoses.AlertedForward, null, idle =>
			{
				if (_active)
					me.messaging.TriggerEvent(AlertProcessed.Instance);
			});
		}

		public void Deactivate()
		{
			_active = false;
		}
	}
}
