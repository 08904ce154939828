namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// How the hexes of a clan war field sit in its rows and columns. Vertical comes first, so it
    /// is the default: flat-topped hexes stacked in columns, every odd column shifted down by half a
    /// hex. Horizontal: pointy-topped hexes laid in rows, every odd row shifted right by half a hex.
    /// HexagonalFieldWalker finds the neighbours and HexagonUtils the positions by it.
    /// </summary>
    public enum HexFieldOrientation{
        Vertical,
        Horizontal,
    }
}
