using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server.ClanWars.Races
{
    /// <summary>
    /// Puts the strongest defenders deepest into the base: defenders by rank, then by total power,
    /// both highest first; cells by the steps an attacker needs from the nearest entrance, most
    /// first. The first defender takes the first cell and so on, until defenders or cells run out.
    /// </summary>
    public class DefaultFillAlgorithm : FillMapAlgorithm
    {
        public Dictionary<Coord, ClanMemberState> GetDefendersSetup(HexagonalFieldWalker<ClanWarFieldCellRef> walker, ClanInventoryData inventory, HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords)
        {
            List<ClanMemberState> defenders = unassignedDefenders
                .OrderByDescending(m => (int)m.rank)
                .ThenByDescending(m => m.attackPower + m.basePower + m.supportDronePower)
                .ThenBy(m => m.player_info.playerId, System.StringComparer.Ordinal)
                .ToList();

            List<Coord> coords = unassignedCoords
                .OrderByDescending(c => GetStepsToEntrance(walker, c))
                .ThenBy(c => c.row)
                .ThenBy(c => c.col)
                .ToList();

            var setup = new Dictionary<Coord, ClanMemberState>();
            for (int i = 0; i < defenders.Count && i < coords.Count; i++)
            {
                setup[coords[i]] = defenders[i];
            }
            return setup;
        }

        private static int GetStepsToEntrance(HexagonalFieldWalker<ClanWarFieldCellRef> walker, Coord coord)
        {
            ClanWarFieldCellRef cell = walker.GetCell(coord);
            return cell != null ? cell.minStepsToEntr : 0;
        }
    }
}
