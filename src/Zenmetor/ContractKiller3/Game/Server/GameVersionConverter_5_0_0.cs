/*
 * Moves the save onto 64-bit fields. It recomputes level and level percent from experience, copies
 * drone weapons into the 64-bit list and then clears the old one, and copies the drone and four
 * currencies. It also copies VIP spending and the supply count, and adds each old countable item
 * through AddCountableItem.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_5_0_0 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			var levelData = InventoryUtils.SetLevelByExp(gameState.PlayerData.Experience, reference);
			gameState.PlayerData.Level = levelData.level;
			gameState.PlayerData.LevelPercent = levelData.levelPercent;

			List<SupportDroneWeaponData> dWeapons = gameState.Inventory.GetOldSupportDroneWeapons();
			// The old weapon list is cleared only when it had entries. Each copy keeps id, count,
			// inventory index and XP.
			if (dWeapons.Count > 0)
			{
				List<SupportDroneWeaponData64> new64bitWeps = gameState.Inventory.GetSupportDroneWeapons();
				for (int i = 0; i < dWeapons.Count; i++)
				{
					var wep = dWeapons[i];
					new64bitWeps.Add(new SupportDroneWeaponData64 {
						Id = wep.Id,
						Count = wep.Count,
						Inventory_index = wep.Inventory_index,
						Xp = wep.Xp
					});
				}

				gameState.Inventory.ClearAllOldDroneWeapons();
			}

			// The old drone record must be present, because its Id and Xp are read without a null
			// check.
			SupportDroneData oldDrone = gameState.Inventory.GetOldSupportDrone();
			gameState.Inventory.SetSupportDroneData(new SupportDroneData64{
				Id = oldDrone.Id,
				Xp = oldDrone.Xp
			});

			// Each currency's old int amount is written into its 64-bit slot; the value itself is
			// unchanged.
			CountableItemType[] currencyTypes = { CountableItemType.hc, CountableItemType.sc, CountableItemType.tc, CountableItemType.fc };
			for (int i = 0; i < currencyTypes.Length; i++) {
				int oldX = gameState.Inventory.GetOldCurrency (currencyTypes [i]);
				gameState.Inventory.Set64bitCurrency (currencyTypes[i], oldX);
			}
			gameState.PlayerData.CurrentVIPEventHCSpent64 = gameState.PlayerData.CurrentVIPEventHCSpent;

			gameState.PlayerData.SupplyCountNew = gameState.PlayerData.SupplyCount;

			foreach (var itm in gameState.Inventory.GetOldCountableItems())
			{
				gameState.Inventory.AddCountableItem (itm.Key, itm.Value);
			}

			return gameState;
		}
	}
}
