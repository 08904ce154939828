using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The boss of a PvP base, made from the defender's stats (MissionDescriptor): its health, the
	/// guard refs of its minds and the defender's support drone.
	/// </summary>
	public class PVPBossData
	{
		public readonly float health;
		/// <summary>
		/// GuardRef ids: the sniper boss first, the assault boss second.
		/// </summary>
		public readonly string[] boss_minds;
		/// <summary>
		/// The defender's drone; null or with an empty Id when the boss has none.
		/// </summary>
		public readonly SupportDroneData64 drone_data;
		public readonly List<SupportDroneWeaponData64> drone_weapons_data;

		public PVPBossData(float health, string[] boss_minds, SupportDroneData64 drone_data, List<SupportDroneWeaponData64> drone_weapons_data)
		{
			this.health = health;
			this.boss_minds = boss_minds;
			this.drone_data = drone_data;
			this.drone_weapons_data = drone_weapons_data;
		}
	}
}
