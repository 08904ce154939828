/*
 * Two version converters. The first turns bragging on and removes worn-out armor. The second
 * resets the body skins to the reference's default skin and equips it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_1_1_0 : IGameVersionConverter
	{
		public GameState Convert (GameState gameState, IReference reference)
		{
			gameState.gameSettingsData.BraggingEnabled = true;

			// Remove armor if it worn off.
			List<ArmorRef> armors = reference.GetAll<ArmorRef> ();
			foreach (var armor in armors) {
				ArmorData armorData = gameState.Inventory.GetArmor (armor.id);
				// Adding 0.5 before the int cast rounds non-negative damage half up. With
				// durability 100, damage 99.5 becomes 100 and the armor is removed, while 99.4
				// becomes 99 and it is kept.
				if (armorData != null && (int)(armorData.SufferedDamage + 0.5f) >= armor.durability)
					gameState.Inventory.RemoveArmor (armorData.Id);
			}
			
			return gameState;
		}
	}

	/// <summary>
	/// Same body-skin reset as the 4.0.0 converter, without stacking drone weapons.
	/// </summary>
	public class GameVersionConverter_1_1_0_MI5 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			string skinId = RefUtils.GetString(reference, "default_player_body_skin_id");
			gameState.Inventory.ClearBodySkins();
			gameState.Inventory.AddBodySkin(skinId);
			gameState.Inventory.EquipBodySkin(skinId);	
			
			return gameState;
		}
	}
}
