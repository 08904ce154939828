using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// The enemy's field in the clan's running war: the cells of the war's ClanWarFieldRef as
    /// ClanWarsCellData, which hold the fight status of each cell. The walker's current cell is
    /// the one being attacked.
    /// </summary>
    public class ClanWarsFieldRules
    {
        private readonly PlayRules _playRules;
        private readonly ClanRules _clanRules;

        private string _fieldId;
        private HexagonalFieldWalker<ClanWarsCellData> _cellDataWalker;

        public ClanWarsFieldRules(PlayRules playRules, ClanRules clanRules)
        {
            _playRules = playRules;
            _clanRules = clanRules;
        }

        /// <summary>
        /// Null while the clan has no war field. The cells are built again when the war's field
        /// changes: entrances start Available, the other cells Idle.
        /// </summary>
        public HexagonalFieldWalker<ClanWarsCellData> cellDataWalker
        {
            get
            {
                ClanWarState war = _clanRules.IsInClan() ? _clanRules.state.war : null;
                string fieldId = war != null ? war.clanWarFieldId : null;
                if (fieldId != _fieldId)
                {
                    _fieldId = fieldId;
                    _cellDataWalker = CreateWalker(fieldId);
                }
                return _cellDataWalker;
            }
        }

        private HexagonalFieldWalker<ClanWarsCellData> CreateWalker(string fieldId)
        {
            ClanWarFieldRef fieldRef = string.IsNullOrEmpty(fieldId) ? null : _playRules.reference.Find<ClanWarFieldRef>(fieldId);
            if (fieldRef == null)
            {
                return null;
            }

            var cells = new System.Collections.Generic.List<ClanWarsCellData>(fieldRef.width * fieldRef.height);
            fieldRef.GetWalker().GoThroughAll(cellRef =>
            {
                var cell = new ClanWarsCellData();
                cell.init(cellRef.row, cellRef.col);
                cell.status = cellRef.type == CellType.Entrance ? CellStatus.Available : CellStatus.Idle;
                cells.Add(cell);
                return false;
            });
            return new HexagonalFieldWalker<ClanWarsCellData>(new CellDataMatrixModel(fieldRef.height, fieldRef.width, cells), fieldRef.orientation);
        }
    }
}
