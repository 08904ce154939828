/*
 * Turns a save whose tutorial is in progress or in an unknown state into a fresh initial state;
 * any other save only has its completed missions cleared.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_2_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            if (GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial(reference);
            }
            GameVersionUtils.ClearCompletedMissions(gameState);
            return gameState;
        }
    }
}
