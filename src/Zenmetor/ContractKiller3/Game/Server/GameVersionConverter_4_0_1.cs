/*
 * Rebuilds each old support drone weapon as a weapon whose id is the old id prefixed with "new_",
 * keeping its count, inventory index and level. XP is translated so the weapon keeps its level and
 * about the same percentage of progress toward the next level in the new level table. Missing or
 * zero-width levels raise InvalidOperationException. The old list is replaced only after every
 * weapon has been converted.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_4_0_1 : IGameVersionConverter
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName(typeof(GameVersionConverter_4_0_1).Name);
			}
		}
		
	    public GameState Convert (GameState gameState, IReference reference)
		{
			List<SupportDroneWeaponData> newWeaponData = new List<SupportDroneWeaponData>();

			foreach (var weaponData in gameState.Inventory.GetOldSupportDroneWeapons())
			{
				// Null entries are skipped, and they disappear when the old list is cleared below.
				if (weaponData == null)
					continue;
				SupportDroneWeaponData newSWeaponData = new SupportDroneWeaponData("new_"+weaponData.Id, weaponData.Inventory_index);

				SupportDroneWeaponLevelRef currentLevel = getWeaponLevelRef(reference, weaponData);
				if (currentLevel == null)
					throw new InvalidOperationException("cannot found level for:" +weaponData.Id+" "+weaponData.Xp);

				SupportDroneWeaponLevelRef oldNextLevel = null;
				SupportDroneWeaponLevelRef newCurrentLevel = null;
				SupportDroneWeaponLevelRef newNextLevel = null;

				foreach (var weaponLevel in reference.GetAll<SupportDroneWeaponLevelRef>())
				{
					if (weaponLevel.item_id.Equals(weaponData.Id) && weaponLevel.level == (currentLevel.level + 1))
						oldNextLevel = weaponLevel;
					if (weaponLevel.item_id.Equals(newSWeaponData.Id) && weaponLevel.level == currentLevel.level)
						newCurrentLevel = weaponLevel;
					if (weaponLevel.item_id.Equals(newSWeaponData.Id) && weaponLevel.level == (currentLevel.level + 1))
						newNextLevel = weaponLevel;
				}

				if (newCurrentLevel == null)
					throw new InvalidOperationException("cannot found Level for:" + newSWeaponData.Id + " number: " + currentLevel.level);

				long xp;
				// With no next level in either table, the weapon is at its top level and lands
				// exactly on the new level's requirement. If only the new table has a next level,
				// it also starts at that requirement and any progress is dropped.
				if (oldNextLevel == null && newNextLevel == null)
					xp = newCurrentLevel.xp_req;
				else
				{
					if (newNextLevel == null)
						throw new InvalidOperationException(String.Format("cannot found nextLevel pair for support drone weapon {0} level on {1}", newSWeaponData.Id, oldNextLevel == null ? -1 : oldNextLevel.level));
					if (oldNextLevel == null)
						xp = newCurrentLevel.xp_req;
					else
					{
						if (oldNextLevel.xp_req == currentLevel.xp_req)
							throw new InvalidOperationException(String.Format("cannot found oldNextLevel for support drone weapon {0} level req is equals on {1} and {2}", newSWeaponData.Id, currentLevel.level, oldNextLevel.level));
						if (newNextLevel.xp_req == newCurrentLevel.xp_req)
							throw new InvalidOperationException(String.Format("cannot found newNextLevel for support drone weapon {0} level req is equals on {1} and {2}", newSWeaponData.Id, newCurrentLevel.level, newNextLevel.level));
						long weaponXpInCurrentLevel = weaponData.Xp - (int)currentLevel.xp_req;
						long levelDelta = oldNextLevel.xp_req - currentLevel.xp_req;
						// Progress is a whole percent, and the new span is divided by 100 before
						// scaling. Example: old current 100, old next 300 and Xp 250 give 150 *
						// 100 / 200 = 75. With new current 1000 and new next 2000, xp = 1000 + 10
						// * 75 = 1750. A span of 150 becomes 1 per percent after truncation.
						long newValue = ((weaponXpInCurrentLevel * 100) / levelDelta);
						xp = newCurrentLevel.xp_req + ((newNextLevel.xp_req - newCurrentLevel.xp_req) / 100) * newValue;
					}
				}
				newSWeaponData.Xp = (int)xp;
				newSWeaponData.Count = weaponData.Count;

				newWeaponData.Add(newSWeaponData);
				}

			
			// Nothing in the inventory is touched before this point, so an exception in the loop
			// leaves the old weapons as they were.
			gameState.Inventory.ClearAllOldDroneWeapons();
			foreach(var weaponData in newWeaponData)
				gameState.Inventory.GetOldSupportDroneWeapons().Add(weaponData);
			return gameState;
		}

		/// <summary>
		/// Returns the level with the highest xp_req not above the weapon's Xp, among levels of the
		/// same item id. The result is null when Xp is below every level.
		/// </summary>
		private SupportDroneWeaponLevelRef getWeaponLevelRef(IReference reference, SupportDroneWeaponData supportDroneWeaponData)
		{
			SupportDroneWeaponLevelRef result = null;
			foreach (var weaponLevel in reference.GetAll<SupportDroneWeaponLevelRef>())
			{
				if (!weaponLevel.item_id.Equals(supportDroneWeaponData.Id)) continue;
				if (weaponLevel.xp_req <= supportDroneWeaponData.Xp)
					if (result == null || weaponLevel.xp_req > result.xp_req)
						result = weaponLevel;
			}
			return result;
		}
    
    }
}
