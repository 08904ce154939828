using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where others aim at a unit: the aim point transform of its model, or the unit itself when it
	/// has none.
	/// </summary>
	[Serializable]
	public class TargetableBehaviour
	{
		const string AIM_POINT_NAME = "AimPoint";

		public Transform AimPointTransform;

		public void Init(Unit unit)
		{
			if (AimPointTransform == null)
				AimPointTransform = Utils.FindChildTransform(unit.transform, AIM_POINT_NAME) ?? unit.transform;
		}

		public void Cleanup()
		{
		}
	}
}
