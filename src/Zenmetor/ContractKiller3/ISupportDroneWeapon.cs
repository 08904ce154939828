/*
 * Abstract base for weapons mounted on support drones. SupportDrone instantiates each weapon from
 * a prefab, calls Init with its reference and XP level, sets its owner, and calls
 * SetInitialColdown on every Activate.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class ISupportDroneWeapon : AmmoWeapon
	{
		public abstract void SetInitialColdown();
		public abstract void Init(SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl);
		public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier);
		public abstract void MakeShotToUnit(Unit target, float damageMultiplier);
		public abstract bool Available { get; }
		public abstract float GetMinTargetingAngleCos();
		public abstract DroneWeaponType GetWeaponType();
		public abstract void ApplyBonusEffect(float effect);
	}
}
