using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Drone;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	/// <summary>
	/// What the support drone's states work with: its body, sounds and weapons, the unit it serves,
	/// and the enemies around.
	/// </summary>
	public interface ISupportDroneControllable
	{
		SupportDroneModel model { get; }

		ISupportDroneSoundModel soundModel { get; }

		ICoroutineRunner runner { get; }

		List<ISupportDroneWeapon> weapons { get; }

		RoomUnitController unitsController { get; }

		Unit owner { get; }

		Vector3 position { get; }

		Quaternion rotation { get; }
	}
}
