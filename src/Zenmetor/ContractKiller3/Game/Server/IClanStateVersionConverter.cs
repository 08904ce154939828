/*
 * Converts a clan state, given the game state and reference data, and returns the resulting clan
 * state.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server{
    interface IClanStateVersionConverter{
        ClanState Convert(ClanState clanState, GameState gameState, IReference reference);
    }
}
