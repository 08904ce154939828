using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The weapon of the test cheats that kill every unit in the room: no transform, no push, no
	/// corpse.
	/// </summary>
	public class CheatsWeapon : IWeapon
	{
		public Transform transform
		{
			get { return null; }
		}

		public object owner { get; set; }

		public float impactForceFactor
		{
			get { return 0f; }
		}

		public bool isCorpseGenerated
		{
			get { return false; }
		}
	}
}
