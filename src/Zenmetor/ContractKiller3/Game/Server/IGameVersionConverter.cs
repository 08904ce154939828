/*
 * Takes a game state and reference data and returns a converted game state.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server{
    interface IGameVersionConverter{
        GameState Convert(GameState gameState, IReference reference);
    }
}
