using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// Whatever deals damage to a Destructible: a gun, a grenade, a trap or a scripted kill.
	/// </summary>
	public interface IWeapon
	{
		Transform transform { get; }

		/// <summary>
		/// The actor (or game object) that carries the weapon.
		/// </summary>
		object owner { get; set; }

		/// <summary>
		/// Scales the push a killing hit gives the corpse.
		/// </summary>
		float impactForceFactor { get; }

		/// <summary>
		/// False when a unit killed by this weapon leaves no corpse behind.
		/// </summary>
		bool isCorpseGenerated { get; }
	}
}
