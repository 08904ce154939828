using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The gun of a sentry turret, set up from the turret's reference. It shoots at a point or
	/// straight ahead of the barrel.
	/// </summary>
	public abstract class SentryGunWeapon_Base : AmmoWeapon
	{
		public abstract void Init(SentryGunRef sentryGunRef);

		public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier);

		public abstract void MakeForwardShot(float damageMultiplier);
	}
}
