/*
 * Answers, for a field coordinate, whether its cell has a bridge and which bridge index is active.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual{
    public interface IBridgesProvider{
        bool DoesCellHasBridge(Coord coord);
        Int32 GetActiveBridgeIndex(Coord coord);
    }
}
