/*
 * Converts old upgrade ids into one upgrade per upgradable item and parameter, and rewrites
 * weapon-upgrade watchdog entries to match. A weapon upgrade is replaced by the upgrade on the
 * weapon's upgrade template with the same level and parameter, when the reference has one. If
 * several upgrades hit the same item and parameter, the one with the largest parent_levels_count
 * is applied. The old upgrade list is cleared at the end.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_5_0_2 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			List<UpgradeRef> allUpgrades = reference.GetAll<UpgradeRef> ();
			List<string> oldUpgradesIds = gameState.Inventory.GetAllOldUpgrades();

			// Maps each upgradable item id to its chosen upgrades, with at most one per
			// parameter_id.
			var parentUpgradesCountFilter = new Dictionary<string, List<UpgradeRef>>();

			foreach (var oldUpgradeId in oldUpgradesIds)
			{
				var upgrade = reference.Get<UpgradeRef>(oldUpgradeId);
				var upgradableItem = reference.Get<EntityRef>(upgrade.upgradable_item_id);

				// Convert weapon upgrades.
				if (upgradableItem is PlayerWeaponRef)
				{
					string weaponUpgradeTemplateId = (upgradableItem as PlayerWeaponRef).upgrade_template_id;
					UpgradeRef actualUpgrade = allUpgrades.Find(u =>
																u.upgradable_item_id == weaponUpgradeTemplateId &&
																u.level == upgrade.level &&
																u.parameter_id == upgrade.parameter_id);
					if (actualUpgrade != null)
						upgrade = actualUpgrade;
				}

				List<UpgradeRef> upgradeList;
				if (!parentUpgradesCountFilter.TryGetValue(upgradableItem.id, out upgradeList))
				{
					upgradeList = new List<UpgradeRef>();
					parentUpgradesCountFilter.Add(upgradableItem.id, upgradeList);
				}

				// Filtering parent_level_count to prevent multiple upgrade elements of same parameter
				var existingUpgradeWithSameLevel = upgradeList.Find(u => u.parameter_id == upgrade.parameter_id);
				// Example: the item already holds a damage upgrade with parent_levels_count 2. A
				// new one with 3 replaces it, while one with 2 or less is ignored, so ties keep
				// the first.
				if (existingUpgradeWithSameLevel == null || upgrade.parent_levels_count > existingUpgradeWithSameLevel.parent_levels_count)
				{
					// When nothing was found, Remove(null) matches no element, so this step
					// reduces to the Add.
					upgradeList.Remove(existingUpgradeWithSameLevel);
					upgradeList.Add(upgrade);
				}
			}

			foreach (var upgradable in parentUpgradesCountFilter)
			{
				foreach (var upgrade in upgradable.Value)
				{
					gameState.Inventory.ChangeUpgrade(upgradable.Key, upgrade.parameter_id, upgrade.id);
				}
			}
			
			var wdItemsForRemove = new List<WatchdogItem>();
			var wdItemForAdd = new List<WatchdogItem>();

			// Only watchdog items whose store item sells a WeaponUpgradeRef are rewritten; all
			// others stay as they are.
			foreach (var wdItem in gameState.WatchdogItems)
			{
				var storeItem = reference.Find<StoreItemRef>(wdItem.Id);
				if (storeItem == null || !(storeItem.item is WeaponUpgradeRef))
					continue;

				wdItemsForRemove.Add(wdItem);

				var upgrade = storeItem.item as WeaponUpgradeRef;
				var weapon = reference.Get<PlayerWeaponRef>(upgrade.upgradable_item_id);

				UpgradeRef actualUpgradeRef = allUpgrades.Find(u =>
															   u.upgradable_item_id == weapon.upgrade_template_id &&
															   u.level == upgrade.level &&
															   u.parameter_id == upgrade.parameter_id);
				if (actualUpgradeRef != null) {
					upgrade = actualUpgradeRef as WeaponUpgradeRef;
				}

				WatchdogItem watchdogItem = new WatchdogItem();
				watchdogItem.Id = GetWatchdogItemIdForWeaponUpgrade(weapon, upgrade);
				watchdogItem.ExpirationTime = wdItem.ExpirationTime;
				wdItemForAdd.Add(watchdogItem);
			}
			// Removal and addition wait until after the loop, because changing WatchdogItems
			// during its foreach would break the enumeration.
			gameState.WatchdogItems.RemoveAll(w => wdItemsForRemove.Contains(w));
			gameState.WatchdogItems.AddRange(wdItemForAdd);

			gameState.Inventory.ClearOldUpgrades();
			return gameState;
		}

		public string GetWatchdogItemIdForWeaponUpgrade(EntityRef upgradableItem, UpgradeRef upgrade)
		{
			// Example: weapon "w1" and upgrade "u3" give "w1;u3".
			return upgradableItem.id + ";" + upgrade.id;
		}
	}
}
