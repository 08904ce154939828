using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// A hex of the enemy's field as the attacking clan sees it: the rank layer of the cell's
  /// defender and the cell's name. The cell data comes from the war's field rules.
  /// </summary>
  public class AttackerHexCellVisualStatus : MonoBehaviour
  {
    public RankLayers rankLayers;
    public Transform rankLayerParent;

    /// <summary>
    /// The label that shows the cell's name; the rank layer's own one while a layer is shown.
    /// </summary>
    public LabelLocalization cellNumberLabel;

    protected Coord _coord;

    public virtual void InitCoord(Coord coords)
    {
      _coord = coords;
      UpdateView();
    }

    /// <summary>
    /// Shows the rank layer of the cell's defender; returns whether the cell has one.
    /// </summary>
    protected virtual bool UpdateRankLayer()
    {
      HexagonalFieldWalker<ClanWarsCellData> walker = Env.clan.warRules.GetFieldRules().cellDataWalker;
      ClanWarsCellData cell = walker != null ? walker.GetCell(_coord) : null;
      if (cell == null || !cell.hasDefender)
      {
        rankLayers.Hide();
        return false;
      }

      rankLayers.Show(cell.defender.rank, rankLayerParent != null ? rankLayerParent : transform);
      if (rankLayers.currentLayer != null)
      {
        cellNumberLabel = rankLayers.currentLayer.cellName;
      }
      return true;
    }

    private void Start()
    {
      if (_coord != null)
      {
        UpdateView();
      }
    }

    private void UpdateView()
    {
      UpdateRankLayer();
      if (cellNumberLabel != null)
      {
        cellNumberLabel.nonLocalizedText = CellGuiUtils.ToReadableName(_coord);
      }
    }
  }
}
