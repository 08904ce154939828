/*
 * Extension that turns an ICell into a Coord: a ClanWarsCellData returns the coord set by init,
 * and any other cell gets a new Coord built from its row and col.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model.ClanWars
{
    public static class CellUtils
    {
		public static Coord ToCoord( this ICell cell )
        {
            var cwCell = cell as ClanWarsCellData;
            return cwCell != null ? cwCell.coord : new Coord( cell.row, cell.col );
        }
    }
}
