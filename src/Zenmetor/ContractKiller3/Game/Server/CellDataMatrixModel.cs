/*
 * Grid of clan-war cells that fixes MatrixModel to ClanWarsCellData. Its size checks and cell
 * storage come from the base constructor.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class  CellDataMatrixModel : MatrixModel<ClanWarsCellData>
	{
        public CellDataMatrixModel(){}

		public CellDataMatrixModel( int rows, int cols, List<ClanWarsCellData> cells ) : base(rows, cols, cells)
		{    
		}
    }
}
