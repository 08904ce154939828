/*
 * Returns the state unchanged, so this step only moves the version to 0.4.1.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_4_1 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            return gameState;
        }
    }
}
