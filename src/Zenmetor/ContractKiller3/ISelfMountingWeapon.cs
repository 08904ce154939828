using UnityEngine;

namespace Zenmetor.ContractKiller3{
	/// <summary>
	/// Interface for weapons that can self-mount and drop.
	/// </summary>
	public interface ISelfMountingWeapon{
		/// <summary>
		/// Mounts weapon to the given mount.
		/// </summary>
		/// <param name="mount">Mount.</param>
		void MountTo(Transform mount);

		/// <summary>
		/// Drops this weapon.
		/// </summary>
		void Drop();
	}
}
