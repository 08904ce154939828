/*
 * Upgrades an mi5 save to 1.0.3.mi5 by stacking the drone weapons in the inventory and capping
 * experience at the highest player level's experience.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_1_0_3_MI5 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            gameState.Inventory.StackUpDroneWeapons();

            PlayerLevelRef maxPlayerLevel = GetMaxPlayerLevel(reference);
            if (maxPlayerLevel != null && gameState.PlayerData.Experience > maxPlayerLevel.level_experience)
            {
                gameState.PlayerData.Experience = maxPlayerLevel.level_experience;
            }

            return gameState;
        }

        /// <summary>
        /// Scans every PlayerLevelRef and keeps the one with the largest level_index, the first one
        /// on ties; with no levels it gives null, and experience is left as is.
        /// </summary>
        private PlayerLevelRef GetMaxPlayerLevel(IReference reference)
        {
            PlayerLevelRef maxPlayerLevel = null;
            foreach (var playerLevelRef in reference.GetAll<PlayerLevelRef>())
            {
                if (maxPlayerLevel == null || playerLevelRef.level_index > maxPlayerLevel.level_index)
                {
                    maxPlayerLevel = playerLevelRef;
                }
            }

            return maxPlayerLevel;
        }

    }
}
