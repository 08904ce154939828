/*
 * Adds a weapon or body skin id to an inventory and equips it straight away; GameStateFactory
 * calls these for every weapon and skin in a state record.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class GameStateUtils
	{
		/// <summary>
		/// The item is added before it is equipped.
		/// </summary>
		public static void AddAndEquipWeapon( IReference reference, InventoryData inventory, string weaponId)
		{
			var weaponRef = reference.Find<PlayerWeaponRef>(weaponId);
			inventory.AddWeapon(weaponId);
			inventory.EquipWeapon(weaponId);
		}

		public static void AddAndEquipBodySkin( IReference reference, InventoryData inventory, string skinId )
		{
			var skinRef = reference.Find<PlayerBodySkinRef>( skinId );
			inventory.AddBodySkin( skinId );
			inventory.EquipBodySkin( skinId );
		}
	}
}
