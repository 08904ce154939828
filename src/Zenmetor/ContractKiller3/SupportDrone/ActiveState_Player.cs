/*
 * Drives a player-owned support drone's four weapons as parallel coroutines, started on activation
 * and stopped together on deactivation. The minigun and rocket launcher pick targets from all
 * active units. The minigun keeps its target until it is destroyed and prefers uncovered,
 * low-health units. The rocket launcher prefers the unit with the most others within 10 units.
 * Both share the model's single lock and release it after each shot or burst, and every shot sends
 * a weapon-shooting message. Bosses are dropped from both target searches when the objective is a
 * boss headshot kill.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Actor;
using StateMachine = Zenmetor.ContractKiller3.StateMachine;
using SupportDrone = Zenmetor.ContractKiller3.SupportDrone;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class ActiveState_Player : SupportDroneState
	{
		private DestructibleActor _minigunTarget;
		private DestructibleActor _rocketLauncherTarget;

		public ActiveState_Player(ISupportDroneControllable me)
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
			_me.runner.StopAllCoroutines();
			_me.model.LockTarget(null);
		}

		/// <summary>
		/// Counts the units other than center whose aim points lie within radius of center's aim
		/// point; e.g. neighbours 4 and 12 away with radius 10 give 1.
		/// </summary>
		private int UnitsInRadius(List<Unit> units, Unit center, float radius)
		{

			int res = 0;

			units.ForEach(un =>
				{
					if (un != center)
						if ((un.aimPoint - center.aimPoint).magnitude <= radius)
							++res;
				});

			return res;
		}

		/// <summary>
		/// Sorts uncovered units before covered ones, because false orders before true, and then by
		/// lowest hp first; a unit that is not a BaseAIUnit counts as uncovered.
		/// </summary>
		private class MinigunComparer : IComparer<Unit>
		{
			public int Compare(Unit x, Unit y)
			{

				bool xMode = false;
				bool yMode = false;

				if (x is BaseAIUnit)
					xMode = 	(((x as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered);

				if (y is BaseAIUnit)
					yMode = (((y as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered);

				if (xMode != yMode)
					return xMode.CompareTo(yMode);
				
				return x.destructible.hp.CompareTo(y.destructible.hp);
			}
		}


		private Unit FindRocketLauncherTarget()
		{
			int maxDamagedUnits = 0;
			Unit result = null;
			List<Unit> units = _me.unitsController.GetAllActiveUnits();

			if (GameplayController.ObjectiveController.Objective is ObjectiveKillBossWithHeadshot)
				units.RemoveAll(b => b.IsBoss);	// remove bosses from target list, since RocketLauncher damages large area

			units.ForEach(un =>
				{
					int damagedTargets = UnitsInRadius(units, un, 10f);
					// The strict greater-than means a unit needs at least one neighbour to be
					// chosen, and on a tie the earliest unit in list order wins.
					if (damagedTargets > maxDamagedUnits)
					{
						result = un;
						maxDamagedUnits = damagedTargets;
					}
				});

			// if there is no much enemies nearby, find the unit with lowest health and shoot it
			if (result == null && units.Count > 0)
			{
				// When no unit has a neighbour within 10, the minigun ordering puts an uncovered,
				// lowest-hp unit first.
				units.Sort(new MinigunComparer());
				result = units[0];
			}

			return result;
		}

		private Unit FindMinigunTarget()
		{
			List<Unit> units = _me.unitsController.GetAllActiveUnits();

			if (GameplayController.ObjectiveController.Objective is ObjectiveKillBossWithHeadshot)
				units.RemoveAll(b => b.IsBoss);

			if (units.Count == 0)
				return null;

			units.Sort(new MinigunComparer());

			Unit res = units[0];
			// Since covered units sort last, a covered unit at the front means every candidate is
			// in cover, so the minigun gets no target.
			if (res is BaseAIUnit && ((res as BaseAIUnit).model as HumanoidModel).CurrentMode is HumanoidModel_Covered)
				return null;
			
			return units[0];
		}

		private IEnumerator MinigunShootingCoroutine()
		{
			SupportDroneWeapon_Minigun_Player wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_Minigun_Player) as SupportDroneWeapon_Minigun_Player;

			while (wep != null)
			{
				// The whole target search and shot are skipped while no units are active.
				if (wep.Available && _me.unitsController.GetAllActiveUnits().Count > 0)
				{
					// The current target is kept across bursts and replaced only once it is null
					// or destroyed.
					_minigunTarget = (_minigunTarget == null || _minigunTarget.destructible.isDestructed) 
						? FindMinigunTarget() : _minigunTarget; 
					if (_minigunTarget != null)
					{
						if (!_me.model.IsTrackingTarget())
							_me.model.LockTarget(_minigunTarget);
                        
						if (isDroneLooksInTargetDirection(wep, _minigunTarget.transform.position))
						{
							GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
                            
							for (int i = 0; i < wep.bulletsInBurst; ++i)
							{
								// Ends the burst early if the target dies mid-burst, so no further
								// bullets go to it.
								if (_minigunTarget == null || _minigunTarget.destructible.isDestructed)
									break;
                                
								Vector3 unPos = _minigunTarget.aimPoint;
								_me.model.StartFiring(() => _me.model.StopFiring(), true);
								wep.MakeShotToTarget(unPos, 1.0f);
								_me.soundModel.ShootMinigun();
								yield return new WaitForSeconds(wep.shotInterval);
							}
							// Releasing the lock after the burst lets the next loop or another
							// weapon lock a fresh target.
							if (_minigunTarget != null)
								_me.model.LockTarget(null);
						}
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

        
		private IEnumerator RocketLauncherShootingCoroutine()
		{
			SupportDroneWeapon_RocketLauncher_Player wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_RocketLauncher_Player) 
					as SupportDroneWeapon_RocketLauncher_Player;

			while (wep != null)
			{
				if (wep.Available && _me.unitsController.GetAllActiveUnits().Count > 0)
				{
					// As with the minigun, the rocket target is kept until it is null or
					// destroyed.
					_rocketLauncherTarget = (_rocketLauncherTarget == null || _rocketLauncherTarget.destructible.isDestructed) 
						? FindRocketLauncherTarget() : _rocketLauncherTarget;
					if (_rocketLauncherTarget != null && !_me.model.IsTrackingTarget())
						_me.model.LockTarget(_rocketLauncherTarget);

					if (_rocketLauncherTarget != null && isDroneLooksInTargetDirection(wep, _rocketLauncherTarget.transform.position))
					{
						GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);

						Vector3 unPos = _rocketLauncherTarget.aimPoint;
						_me.soundModel.ShootRocketLauncher();
						wep.MakeShotToTarget(unPos, 1.0f);
						_me.model.StartFiring(() => _me.model.StopFiring(), false);
						// The lock is dropped after every rocket so the shared target can be taken
						// again on the next frame.
						if (_rocketLauncherTarget != null)
							_me.model.LockTarget(null);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator HealgunShootingCoroutine()
		{
			SupportDroneWeapon_Healgun wep =
				_me.weapons.Find(w => w is SupportDroneWeapon_Healgun) as SupportDroneWeapon_Healgun;

			while (wep != null)
			{
				// With maxHP 100 and heal 25, hp 75 heals (75+25<=100), hp 80 does not, and hp 45
				// heals because it is below half.
				bool shouldBeHealed = (_me.owner.destructible.hp + wep.GetHealValue <= _me.owner.destructible.maxHP) ||
				                      (_me.owner.destructible.hp < _me.owner.destructible.maxHP*0.5f);

				if (wep.Available)
				{
					if (shouldBeHealed)
					{
						GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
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
					// Shield is read through a cast to PlayerDestructible, and a recharge fires
					// only at zero shield or below.
					if ((_me.owner.destructible as PlayerDestructible).Shield <= 0.0f)
					{
						GameMessenger.Get<MessageSupportDroneWeaponShooting>().Send(wep);
						_me.soundModel.ShootShieldgun();
						wep.MakeShotToUnit(_me.owner, 1.0f);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}



		/// <summary>
		/// Passes when the cosine between forward and the target direction reaches the weapon's
		/// limit; a target straight ahead gives 1 and one at 90 degrees gives 0.
		/// </summary>
		private bool isDroneLooksInTargetDirection(ISupportDroneWeapon wep, Vector3 target)
		{
			return Vector3.Dot((target - _me.position).normalized, _me.rotation*Vector3.forward) >= wep.GetMinTargetingAngleCos();
		}
	}
}
