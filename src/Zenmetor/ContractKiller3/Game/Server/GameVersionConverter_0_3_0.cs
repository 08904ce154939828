/*
 * Upgrades a save to 0.3.0: a save mid-tutorial is replaced by a fresh initial state. Otherwise
 * the supply collection time is reset to the server's current time, and any active duel gets the
 * new reward fields.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_3_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            if (GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }
            gameState.PlayerData.LastTimeOfCollectSupply = Env.serverTime.UtcNow;
            if ( gameState.ActiveDuelData != null )
            {
                // Both sides keep the old single tcReward as their vault win reward; the supply
                // win reward and both lose rewards start at zero.
                gameState.ActiveDuelData.resultSelf.tcVaultRewardWin = gameState.ActiveDuelData.tcReward;
                gameState.ActiveDuelData.resultSelf.tcSupplyRewardWin = 0;
                gameState.ActiveDuelData.resultSelf.tcVaultRewardLose = 0;
                gameState.ActiveDuelData.resultSelf.tcSupplyRewardLose = 0;
                gameState.ActiveDuelData.resultOpponent.tcVaultRewardWin = gameState.ActiveDuelData.tcReward;
                gameState.ActiveDuelData.resultOpponent.tcSupplyRewardWin = 0;
                gameState.ActiveDuelData.resultOpponent.tcVaultRewardLose = 0;
                gameState.ActiveDuelData.resultOpponent.tcSupplyRewardLose = 0;
            }
            return gameState;
        }
    }
}
