/*
 * Builds the replay field data from a field reference and the fight logs. InitCktvFieldModel
 * clears everything, then maps each logged coordinate to its defender. It walks every cell of the
 * referenced field: all cells go into the matrix behind the walker, while non-empty cells also
 * fill nonEmptyCells and cellsByCoord, entrance cells fill entrances, and defended coordinates are
 * grouped by nickname. Bridges are then computed for each nickname with the walker.
 * DoesCellHasBridge and GetActiveBridgeIndex read those results.
 */
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// Field data model for the replay
  /// </summary>
  public class CktvFieldModel : IBridgesProvider
  {
    /// <summary>
    /// Keyed by defender nickname. Each inner map holds coordinate to neighbour index, as read by
    /// GetActiveBridgeIndex.
    /// </summary>
    public readonly Dictionary<string, Dictionary<Coord, int>> bridgesMap =
      new Dictionary<string, Dictionary<Coord, int>>();
    public readonly List<ClanWarsCellData> nonEmptyCells =
      new List<ClanWarsCellData>(100);
    public readonly Dictionary<Coord, CktvReplayMemberState> coord2Defender =
      new Dictionary<Coord, CktvReplayMemberState>(100);
    public readonly Dictionary<Coord, ClanWarsCellData> cellsByCoord =
      new Dictionary<Coord, ClanWarsCellData>(100);
    public readonly Dictionary<string, List<Coord>> coordsByDefender =
      new Dictionary<string, List<Coord>>();
    public readonly HashSet<Coord> entrances = new HashSet<Coord>();

    public HexagonalFieldWalker<ClanWarsCellData> walker { get; private set; }
    public ClanWarFieldRef fieldRef { get; private set; }
    public int fieldHeight { get; private set; }

    /// <summary>
    /// Every cell in walk order, empty ones included, because CellDataMatrixModel is built from
    /// height × width cells.
    /// </summary>
    private readonly List<ClanWarsCellData> _cellData =
      new List<ClanWarsCellData>(100);

    public void CleanUp()
    {
      walker = null;
      fieldRef = null;
      bridgesMap.Clear();
      _cellData.Clear();
      nonEmptyCells.Clear();
      coord2Defender.Clear();
      cellsByCoord.Clear();
      coordsByDefender.Clear();
      entrances.Clear();
    }

    /// <summary>
    /// Initialize data model with replayData
    /// </summary>
    public void InitCktvFieldModel(CktvReplayData replayData)
    {
      //clear before fill
      CleanUp();

      //model
      fieldRef = ((IReference)Env.play.reference).Get<ClanWarFieldRef>(replayData.clanWarFieldId);
      fieldHeight = fieldRef.height;

      //replay logs to map
      foreach (CktvFightLog log in replayData.fightLogs)
        coord2Defender[log.coord] = log.defenderState;
      // Each cell is added to _cellData before the type switch, so empty cells stay in the matrix
      // but skip every other collection.
      fieldRef.GetWalker().GoThroughAll(cellRef =>
      {
        Coord coord = CellUtils.ToCoord(cellRef);
        var cellData = new ClanWarsCellData();
        cellData.init(cellRef.row, cellRef.col);
        _cellData.Add(cellData);
        switch (cellRef.type)
        {
          case CellType.Empty: return false;
          case CellType.Entrance:
            entrances.Add(coord);
            break;
        }
        CktvReplayMemberState defender;
        coord2Defender.TryGetValue(coord, out defender);
        if (defender != null)
        {
          MergeCellWithCktvMember(cellData, defender);
          // The nickname serves as the player id. coordsByDefender and bridgesMap are keyed by it,
          // and MergeCellWithCktvMember writes it into both playerId and nickName, so lookups by
          // cell.defender.playerId match.
          string playerId = defender.nickName;
          List<Coord> coords;
          coordsByDefender.TryGetValue(playerId, out coords);
          if (coords == null)
          {
            coords = new List<Coord>();
            coordsByDefender[playerId] = coords;
          }
          coords.Add(coord);
        }

        cellsByCoord[coord] = cellData;
        nonEmptyCells.Add(cellData);
        return false;
      });

      var model = new CellDataMatrixModel(fieldRef.height, fieldRef.width, _cellData);
      walker = new HexagonalFieldWalker<ClanWarsCellData>(model, fieldRef.orientation);

      //calculates bridge map
      foreach (var kvp in coordsByDefender)
      {
        var playerId = kvp.Key;
        var coords = kvp.Value;
        bridgesMap[playerId] = ClanMapUtils.CalculateBridges(coords, walker);
      }
    }

    private static void MergeCellWithCktvMember(ClanWarsCellData cell, CktvReplayMemberState defender)
    {
      cell.defender.playerId = defender.nickName;
      cell.defender.nickName = defender.nickName;
      cell.defender.rank = (ClanMemberState.Rank)defender.rank;
      cell.defender.dronePower = defender.dronePower;
      cell.defender.power = defender.power;
      cell.defender.tier = defender.tier;
    }

    public bool DoesCellHasBridge(Coord coord)
    {
      ClanWarsCellData cell;
      cellsByCoord.TryGetValue(coord, out cell);
      if (cell == null)
        return false;
      if (!cell.hasDefender)
        return false;
      // Status 0 and Available mean the cell has no bridge shown.
      if (cell.status == 0
            || cell.status == CellStatus.Available)
        return false;
      string playerId = cell.defender.playerId;
      if (string.IsNullOrEmpty(playerId))
        return false;
      Dictionary<Coord, int> bridge;
      bridgesMap.TryGetValue(playerId, out bridge);
      // True when the defender has any bridge entry at all, not necessarily one at this
      // coordinate.
      return bridge != null && bridge.Any();
    }

    /// <summary>
    /// Returns bridge index from bridge map
    /// </summary>
    public int GetActiveBridgeIndex(Coord coord)
    {
      ClanWarsCellData cell;
      cellsByCoord.TryGetValue(coord, out cell);
      if (cell != null)
      {
        if (cell.hasDefender)
        {
          if (cell.status != 0
            && cell.status != CellStatus.Available)
          {
            Dictionary<Coord, int> bridge;
            bridgesMap.TryGetValue(cell.defender.playerId, out bridge);
            int neighborIndex;
            if (bridge != null && bridge.Count > 0
              && bridge.TryGetValue(coord, out neighborIndex))
            {
              // This moves the walker's shared current coordinate, and GetNeighbourCoord resolves
              // neighbour indices relative to it.
              walker.SetCurrentCoord(coord);
              Coord neighborCoord = walker.GetNeighbourCoord(neighborIndex);
              ClanWarsCellData neighbor;
              cellsByCoord.TryGetValue(neighborCoord, out neighbor);
              // A stored index of 3 is returned only if neighbour 3 exists and its status is
              // neither 0 nor Available; otherwise the result is -1.
              if (neighbor == null || neighbor.status == 0
                || neighbor.status == CellStatus.Available)
                return -1;
              return neighborIndex;
            }
          }
        }
      }
      return -1;
    }
  }
}
