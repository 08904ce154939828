/*
 * Gives the state its initial drone parts, then drops weapon and base upgrade ids that no longer
 * exist among the reference's WeaponUpgradeRef or BaseUpgradeRef ids.
 */
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_2_0_0 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			GameStateFactory.AssignInitialDroneParts(gameState, reference);
			RemoveDeprecatedWeaponUpgrades(gameState, reference);
			RemoveDeprecatedBaseUpgrades(gameState, reference);

			return gameState;
		}

		static private void RemoveDeprecatedWeaponUpgrades(GameState gameState, IReference reference)
		{
			// An id is kept only if the reference still defines an upgrade with that exact id.
			// Contains on a List is a linear search, so the cost grows with both list sizes.
			List<string> wUpgradeIds = gameState.Inventory.GetOldWeaponUpgrades();
			List<string> allWUgradeRefIds = reference.GetAllIds<WeaponUpgradeRef>();

			foreach (string wUpgradeId in wUpgradeIds)
				if (!allWUgradeRefIds.Contains(wUpgradeId))
					gameState.Inventory.RemoveOldWeaponUpgrade(wUpgradeId);
		}

		static private void RemoveDeprecatedBaseUpgrades(GameState gameState, IReference reference)
		{
			List<string> bUpgradeIds = gameState.Inventory.GetOldBaseUpgrades();
			List<string> allBUgradeRefIds = reference.GetAllIds<BaseUpgradeRef>();

			foreach (string bUpgradeId in bUpgradeIds)
				if (!allBUgradeRefIds.Contains(bUpgradeId))
					gameState.Inventory.RemoveOldBaseUpgrade(bUpgradeId);
		}
    
    }
}
