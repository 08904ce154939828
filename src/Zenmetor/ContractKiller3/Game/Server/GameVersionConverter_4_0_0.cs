/*
 * Stacks drone weapons, then resets body skins to the reference's default skin.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_4_0_0 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			gameState.Inventory.StackUpDroneWeapons();
			string skinId = RefUtils.GetString(reference, "default_player_body_skin_id");
			// Clearing first leaves the default skin as the only one owned and equipped.
			gameState.Inventory.ClearBodySkins();
			gameState.Inventory.AddBodySkin(skinId);
			gameState.Inventory.EquipBodySkin(skinId);
			return gameState;
		}
	}
}
