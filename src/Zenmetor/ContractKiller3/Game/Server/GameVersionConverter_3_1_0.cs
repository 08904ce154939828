/*
 * Caps the player's experience at the experience value of the highest level in the reference. If
 * the reference has no levels, the state stays unchanged.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_3_1_0 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			PlayerLevelRef maxPlayerLevel = GetMaxPlayerLevel(reference);
			if (maxPlayerLevel != null)
			{
				if (gameState.PlayerData.Experience > maxPlayerLevel.level_experience)
					gameState.PlayerData.Experience = maxPlayerLevel.level_experience;
			}

			return gameState;
		}

		private PlayerLevelRef GetMaxPlayerLevel(IReference reference)
		{
			PlayerLevelRef result = null;
			foreach (var playerLevel in reference.GetAll<PlayerLevelRef>())
			{
				// The level with the greatest level_index wins; on a tie, the first one met is
				// kept.
				if (result == null || playerLevel.level_index > result.level_index)
					result = playerLevel;
			}

			return result;
		}
	}
}
