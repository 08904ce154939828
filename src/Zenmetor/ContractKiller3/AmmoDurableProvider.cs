using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The clip of a weapon: capacity rounds, used one by one and filled again by a reload. An
	/// endless clip never runs out (the count still goes down, for the HUD, but not below zero).
	/// </summary>
	public class AmmoDurableProvider
	{
		public AmmoDurableProvider(int capacity, bool endless)
		{
			this.capacity = Mathf.Max(0, capacity);
			this.endless = endless;
			ammo = this.capacity;
		}

		public int capacity { get; private set; }

		public bool endless { get; private set; }

		public int ammo { get; private set; }

		public bool AnyAmmoLeft()
		{
			return endless || ammo > 0;
		}

		/// <summary>
		/// False when the clip is not endless and has fewer rounds than asked; then nothing is used.
		/// </summary>
		public bool Consume(int rounds)
		{
			if (!endless && ammo < rounds)
				return false;

			ammo = Mathf.Max(0, ammo - rounds);
			return true;
		}

		public bool IsFull()
		{
			return ammo >= capacity;
		}

		public void Reload()
		{
			ammo = capacity;
		}
	}
}
