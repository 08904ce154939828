/*
 * Runs an enemy support drone's four weapons as separate coroutines on the drone's runner. All
 * four start together on activation and are stopped together on deactivation. The minigun and
 * rocket launcher always aim at the player's protagonist and share the model's single locked
 * target. They fire only when the drone faces that target closely enough. The healgun and
 * shieldgun act on the drone's owner. Each loop polls once per frame and ends at once if no weapon
 * of that type is fitted.
 */
using System.Collections;
using UnityEngine;


namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class ActiveState_Enemy : SupportDroneState
	{
		private bool _firingRocket;

		public ActiveState_Enemy(ISupportDroneControllable me)
			: base(me)
		{
		}

		public override void Activate()
		{
			_me.runner.StartCoroutine(MinigunShootingCoroutine());
			_me.runner.StartCoroutine(RocketLauncherShootingCoroutine());
			_me.runner.StartCoroutine(HealgunShootingCoroutine());
			_me.runner.StartCoroutine(ShieldgunShootingCoroutine());
		}

		public override void Deactivate()
		{
			// A rocket coroutine stopped during its aim wait never sends its own finished message,
			// so it is sent here before the coroutines are cut off.
			GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);
			_me.runner.StopAllCoroutines();
			_me.model.LockTarget(null);
		}

		private IEnumerator MinigunShootingCoroutine()
		{
			SupportDroneWeapon_Minigun_Enemy wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_Minigun_Enemy) as SupportDroneWeapon_Minigun_Enemy;

			// Find gives null when no weapon of this type is fitted, which skips the loop and ends
			// the coroutine immediately.
			while (wep != null)
			{
				if (wep.Available)
				{
					Unit un = FindMinigunTarget();
					if (un != null)
					{
						// Locks only when nothing is tracked, so whichever weapon locked first
						// keeps the shared target.
						if (!_me.model.IsTrackingTarget())
							_me.model.LockTarget(un);

						if (isDroneLooksInTargetDirection(wep, un.transform.position))
						{
							// The aim point is read once per burst, so every bullet goes where the
							// target was when the burst began.
							Vector3 unPos = un.aimPoint;
							for (int i = 0; i < wep.bulletsInBurst; ++i)
							{
								_me.model.StartFiring(() => _me.model.StopFiring(), true);
								wep.MakeShotToTarget(unPos, 1.0f);
								_me.soundModel.ShootMinigun();
								// A burst holds this loop for bulletsInBurst times shotInterval,
								// e.g. 5 bullets at 0.1 s block it for 0.5 s.
								yield return new WaitForSeconds(wep.shotInterval);
							}
						}
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private Unit FindMinigunTarget()
		{
			return GameplayController.PlayerController.Protagonist;
		}

		private IEnumerator RocketLauncherShootingCoroutine()
		{
			SupportDroneWeapon_RocketLauncher_Enemy wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_RocketLauncher_Enemy) 
					as SupportDroneWeapon_RocketLauncher_Enemy;

			while (wep != null)
			{
				if (wep.Available)
				{
					Unit un = FindRocketLauncherTarget();

					if (!_me.model.IsTrackingTarget())
						_me.model.LockTarget(un);

					if (isDroneLooksInTargetDirection(wep, un.transform.position))
					{
						GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, un.transform.position);
						// The target's aim point is read only after the AimDuration wait, so the
						// rocket goes where the target is once aiming ends.
						yield return new WaitForSeconds(wep.AimDuration);
						GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this);

						Vector3 unPos = un.aimPoint;
						_me.soundModel.ShootRocketLauncher();
						wep.MakeShotToTarget(unPos, 1.0f);
						_me.model.StartFiring(() => _me.model.StopFiring(), false);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private Unit FindRocketLauncherTarget()
		{
			return GameplayController.PlayerController.Protagonist;
		}

		private IEnumerator HealgunShootingCoroutine()
		{
			SupportDroneWeapon_Healgun wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_Healgun) as SupportDroneWeapon_Healgun;

			while (wep != null)
			{
				// Example with maxHP 100 and heal 30: hp 70 heals (70+30<=100), hp 75 does not
				// (105>100 and not below 50), and hp 40 heals.
				bool shouldBeHealed = (_me.owner.destructible.hp + wep.GetHealValue <= _me.owner.destructible.maxHP) ||
				                      (_me.owner.destructible.hp < _me.owner.destructible.maxHP*0.5f);

				if (wep.Available)
				{
					if (shouldBeHealed)
					{
						_me.soundModel.ShootHealgun();
						wep.MakeShotToUnit(_me.owner, 1.0f);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator ShieldgunShootingCoroutine()
		{
			SupportDroneWeapon_Shieldgun wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_Shieldgun) as SupportDroneWeapon_Shieldgun;

			while (wep != null)
			{
				if (wep.Available)
				{
					// Recharges only once the owner's shield is fully spent, at zero or below.
					if (_me.owner.destructible.Shield <= 0.0f)
					{
						_me.soundModel.ShootShieldgun();
						wep.MakeShotToUnit(_me.owner, 1.0f);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Compares the cosine between the drone's forward and the target direction with the
		/// weapon's limit; e.g. with a limit of 0.5, targets within 60 degrees of forward pass.
		/// </summary>
		private bool isDroneLooksInTargetDirection(ISupportDroneWeapon wep, Vector3 target)
		{
			return Vector3.Dot((target - _me.position).normalized, _me.rotation*Vector3.forward) >= wep.GetMinTargetingAngleCos();
		}
	}
}
