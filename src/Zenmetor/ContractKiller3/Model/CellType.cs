namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Kind of a cell of a clan war field. Empty comes first, so a grid position that no
    /// ClanWarFieldCellRef fills is not part of the field and gets no hex; Default cells take
    /// defenders; attackers enter the field through Entrance cells.
    /// </summary>
    public enum CellType{
        Empty,
        Default,
        Entrance,
    }
}
