/*
 * Replaces a save whose tutorial is in progress or in an unknown state with a fresh initial state;
 * other saves pass through unchanged.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_1_0_1 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            if (GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }
            return gameState;
        }
    }
}
