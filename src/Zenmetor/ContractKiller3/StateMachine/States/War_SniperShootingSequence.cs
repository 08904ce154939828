/*
 * Runs one sniper shot: take a firing pose, aim with the laser sight, flash, fire at the
 * protagonist, then raise ShootingSequenceFinished. Activate starts posing and aiming together.
 * The pose callback turns the laser on, aiming completion starts the flash and raises
 * SniperReadyToShoot, and the flash peak fires and schedules the finish after 0.5 s. Taking damage
 * cancels aiming and finishes after 1 s, and Deactivate stops coroutines, clears the laser and
 * returns the ticket.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	public class War_SniperShootingSequence: BaseSubstate, IStateImplementation {
		/// <summary>
		/// Throws ArgumentException unless the unit's weapon is an AISniperRifleWeapon; the ticket
		/// may be null.
		/// </summary>
		public War_SniperShootingSequence(IAIControllable me, ITicket ticket):base(me)
		{
			if (!(me.weapon is AISniperRifleWeapon))
			{
				throw new System.ArgumentException (string.Format ("Weapon must be a {0} but it is a {1}.", 
					typeof(AISniperRifleWeapon).Name,
					me.weapon == null ? "<null>" : me.weapon.GetType().Name));
			}

            _weapon = me.weapon as AISniperRifleWeapon;
			_ticket = ticket;
		}

		public override void OnEvent (object triggeredEvent)
		{
			base.OnEvent (triggeredEvent);

			if (triggeredEvent is DamageReceived) {
                _weapon.LaserSight.TargeterOverride = null;
                me.sniperAiming.StopAiming();
                _weapon.LaserSight.Switch(false);
                me.runner.StartCoroutine(CoroutineUtils.WaitFor(1.0f, WeAreDoneHere));
			}
		}

		public void Activate() 
        {
			me.model.ToShooting (SelectRandomShootingPose(), () =>
                {
                    return me.sniperAiming.TargetPosition;
                },
                OnTookShootingPose);

			// Aiming lasts 0.2 s plus a random time in the configured range, e.g. a 1–2 s range
			// gives 1.2–2.2 s.
			float totalAimingTime =  0.2f +
                UnityEngine.Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time);

			me.sniperAiming.StartAiming (me.protagonistTargeter, totalAimingTime, OnAimingComplete);
		}

        private void OnTookShootingPose(IHumanoidShootingModel obj)
        {
            // Points the laser at the current aim target once the pose is taken.
            _weapon.LaserSight.TargeterOverride = () =>
                {
                    return me.sniperAiming.TargetPosition;
                };

            _weapon.LaserSight.Switch(true);           
        }

        private void OnAimingComplete()
        {
            _weapon.LaserSight.PlayBoost(UnityEngine.Random.Range(me.settings.sniper_min_flash_time, me.settings.sniper_max_flash_time), OnFlashAtMax);
            _weapon.LaserSight.SwitchRay(false);
            me.messaging.TriggerEvent(SniperReadyToShoot.Instance);
        }

        private void OnFlashAtMax()
        {
          _weapon.MakeShotToTarget(me.protagonistTargeter(), 1.0f);
          me.sniperAiming.StopAiming();
          _weapon.LaserSight.Switch(false);
          _weapon.LaserSight.TargeterOverride = null;              
          me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));       
        }

        private void WeAreDoneHere()
        {
          me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
        }

		public void Deactivate() 
        {
			// StopAllCoroutines on the runner also cancels a pending delayed finish.
			me.runner.StopAllCoroutines();

            _weapon.LaserSight.TargeterOverride = null;
            me.sniperAiming.StopAiming();
            _weapon.LaserSight.Switch(false);

			// Clearing the reference keeps a repeated Deactivate from returning the ticket twice.
			if (_ticket != null) {
				_ticket.Return(); // all tickets expire with time, do nothing but return the ticket to the pool
				_ticket = null;
			}
		}

		private ShootingPoses SelectRandomShootingPose()
		{
			// Expects the current node to be an EnemyFiringNode with at least one supported pose.
			ShootingPoses[] supportedPoses = (me.placingBehaviour.CurrentNode as EnemyFiringNode).ShootingPosesSupported;
			ShootingPoses selectedPose = supportedPoses[UnityEngine.Random.Range(0, supportedPoses.Length)];
			return selectedPose;
		}

		private AISniperRifleWeapon _weapon;
		private ITicket _ticket;
	}
}
