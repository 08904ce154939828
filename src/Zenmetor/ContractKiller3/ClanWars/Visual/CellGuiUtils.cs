using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// How the clan war screens name the cells of a field.
  /// </summary>
  public static class CellGuiUtils
  {
    /// <summary>
    /// The column as letters and the row counted from 1, like a chess board: (0,0) is "A1", (2,1)
    /// is "B3", column 26 is "AA". Empty for no coord.
    /// </summary>
    public static string ToReadableName(Coord coord)
    {
      if (coord == null)
      {
        return string.Empty;
      }

      string column = string.Empty;
      int col = coord.col;
      do
      {
        column = (char)('A' + col % 26) + column;
        col = col / 26 - 1;
      }
      while (col >= 0);

      return column + (coord.row + 1);
    }
  }
}
