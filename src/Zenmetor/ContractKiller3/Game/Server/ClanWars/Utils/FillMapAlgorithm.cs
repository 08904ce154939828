/*
 * Declares a strategy that places defenders on a clan map. It takes a hexagonal field walker, the
 * clan inventory, the unassigned defenders and the unassigned coordinates. It returns a map from
 * each coordinate to the defender placed there.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Logger = Zenmetor.Debugging.Logger;

namespace Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils{
    public interface FillMapAlgorithm{
        Dictionary<Coord, ClanMemberState> GetDefendersSetup(HexagonalFieldWalker<ClanWarFieldCellRef> walker, ClanInventoryData inventory, HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords);
    }
}
