/*
 * Abstract ammo weapon for drones: it is set up from a DroneRef, then fires at a world point with
 * a damage multiplier.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
        public abstract class IDroneWeapon : AmmoWeapon
        {
            public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier);

            public abstract void Init(DroneRef DroneRef);
        }
}
