using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	/// <summary>
	/// A shooting session: the unit takes the pose, aims (shooting_session_aiming_time), and fires
	/// bursts (shooting_session_burst_time) with pauses (shooting_session_pause_time) until the
	/// session time (shooting_session_overall_time) is over; all times are random between their min
	/// and max. A burst hits with shooting_session_burst_hit_probability, otherwise its shots miss.
	/// The ticket goes back when the state is left.
	/// </summary>
	public class War_ShootingSequence : BaseSubstate, IStateImplementation
	{
		readonly ShootingPoses _pose;
		ITicket _ticket;
		IHumanoidShootingModel _shooting;
		bool _active;

		public War_ShootingSequence(IAIControllable me, ITicket ticket, ShootingPoses pose) : base(me)
		{
			_ticket = ticket;
			_pose = pose;
		}

		public void Activate()
		{
			_active = true;
			me.model.ToShooting(_pose, me.protagonistTargeter, shooting =>
			{
				if (!_active)
					return;

				_shooting = shooting;
				me.runner.StartCoroutine(SessionCoroutine());
			});
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
			if (_shooting != null)
			{
				_shooting.StartIdle();
				_shooting = null;
			}
			if (_ticket != null)
			{
				_ticket.Return();
				_ticket = null;
			}
		}

		IEnumerator SessionCoroutine()
		{
			var settings = me.settings;
			float sessionEnd = Time.time + Random.Range(settings.shooting_session_min_overall_time, settings.shooting_session_max_overall_time);

			yield return new WaitForSeconds(Random.Range(settings.shooting_session_min_aiming_time, settings.shooting_session_max_aiming_time));

			while (Time.time < sessionEnd)
			{
				float damageMultiplier = Random.Range(0f, 1f) < settings.shooting_session_burst_hit_probability ? 1f : 0f;
				_shooting.StartFiring(me.weapon.shotInterval, () => me.weapon.MakeShotToTarget(me.protagonistTargeter(), damageMultiplier));
				yield return new WaitForSeconds(Random.Range(settings.shooting_session_min_burst_time, settings.shooting_session_max_burst_time));

				_shooting.StartIdle();
				if (!me.weapon.CheckShotAbility())
				{
					bool reloaded = false;
					me.weapon.StartReload();
					_shooting.DoReload(me.weapon.reloadTime, () => reloaded = true);
					while (!reloaded)
						yield return null;
					me.weapon.FinishReloading();
				}

				yield return new WaitForSeconds(Random.Range(settings.shooting_session_min_pause_time, settings.shooting_session_max_pause_time));
			}

			if (_active)
				me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
		}
	}

	/// <summary>
	/// A rocketeer's shot: it aims for the aiming time (everyone is told where the rocket will go),
	/// fires one rocket at where the player was and finishes the session.
	/// </summary>
	public class War_RocketeerShootingSequence : BaseSubstate, IStateImplementation
	{
		const float AFTER_SHOT_PAUSE = 1f;

		ITicket _ticket;
		bool _active;
		bool _aiming;

		public War_RocketeerShootingSequence(IAIControllable me, ITicket ticket) : base(me)
		{
			_ticket = ticket;
		}

		public void Activate()
		{
			_active = true;
			me.model.ToShooting(ShootingPoses.OpenSpaceStanding, me.protagonistTargeter, shooting =>
			{
				if (_active)
					me.runner.StartCoroutine(ShotCoroutine());
			});
		}

		public void Deactivate()
		{
			_active = false;
			me.runner.StopAllCoroutines();
			StopAiming();
			if (_ticket != null)
			{
				_ticket.Return();
				_ticket = null;
			}
		}

		IEnumerator ShotCoroutine()
		{
			Vector3 target = me.protagonistTargeter();
			_aiming = true;
			GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, target);

			yield return new WaitForSeconds(Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time));

			StopAiming();
			me.weapon.MakeShotToTarget(target, 1f);

			yield return new WaitForSeconds(AFTER_SHOT_PAUSE);

			if (_active)
				me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
		}

		void StopAiming()
		{
			if (_aiming)
			{
				_aiming = false;
				GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
			}
		}
	}
}
