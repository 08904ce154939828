using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// One hex of the clan war replay field (CktvFieldController makes one per non-empty cell). It
  /// records the cell's status at the end of each turn of the replay, rewinds to any turn, and
  /// shows the status: the fog over unseen cells, the defender's rank layer and name, and the
  /// lose animation where the attacker was beaten.
  /// </summary>
  public class CktvHexagonVisualController : NGUIElement
  {
    /// <summary>
    /// The part that blinks while the replay centres on this hex.
    /// </summary>
    public Transform blinkRoot;
    public CktvFog fog;
    public RankLayers rankLayers;
    public Transform rankLayerParent;
    public LabelLocalization defenderName;
    public GameObject entranceView;
    public UIAnimationAutoPlay loseAnimation;

    // Turn to status at the end of that turn, in turn order.
    private readonly SortedDictionary<int, CellStatus> _statesAtEndOfTurn = new SortedDictionary<int, CellStatus>();
    private CellStatus _initialStatus;

    public ClanWarsCellData cell { get; private set; }

    public Coord coord
    {
      get { return cell.coord; }
    }

    /// <summary>
    /// Entrances are in view from the start (Open, or Available with a defender); every other
    /// cell starts Idle, under the fog.
    /// </summary>
    public void Init(ClanWarsCellData cell, bool entrance)
    {
      this.cell = cell;
      _statesAtEndOfTurn.Clear();
      _initialStatus = !entrance ? CellStatus.Idle : (cell.hasDefender ? CellStatus.Available : CellStatus.Open);
      cell.status = _initialStatus;

      entranceView.SetActive(entrance);
      defenderName.nonLocalizedText = cell.hasDefender ? cell.defender.nickName : string.Empty;
      fog.Init(cell.coord);
      UpdateStatus();
    }

    /// <summary>
    /// A later call for the same turn replaces the status.
    /// </summary>
    public void SetStateAtEndOfTurn(int turn, CellStatus status)
    {
      _statesAtEndOfTurn[turn] = status;
    }

    /// <summary>
    /// Sets the cell to its status at the end of the given turn: the last one recorded at or
    /// before it, or the initial status before any. The view changes on UpdateStatus.
    /// </summary>
    public void RestoreStateAtTurn(int turn)
    {
      CellStatus status = _initialStatus;
      foreach (KeyValuePair<int, CellStatus> kv in _statesAtEndOfTurn)
      {
        if (kv.Key > turn)
        {
          break;
        }
        status = kv.Value;
      }
      cell.status = status;
    }

    /// <summary>
    /// Shows the cell's status: Idle cells stay under the fog; a seen cell shows its defender
    /// unless the attacker has taken it (Open).
    /// </summary>
    public void UpdateStatus()
    {
      bool seen = cell.status != CellStatus.Idle;
      fog.SetState(seen ? CktvFog.FogState.Off : CktvFog.FogState.On);

      if (seen && cell.hasDefender && cell.status != CellStatus.Open)
      {
        rankLayers.Show(cell.defender.rank, rankLayerParent != null ? rankLayerParent : cachedTransform);
      }
      else
      {
        rankLayers.Hide();
      }
    }

    /// <summary>
    /// Plays the lose animation when asked to and the defender held the cell (Won); stops it
    /// otherwise.
    /// </summary>
    public void PlayOrStopLoseAnimation(bool play)
    {
      if (play && cell.status == CellStatus.Won)
      {
        loseAnimation.Play();
      }
      else
      {
        loseAnimation.Stop();
      }
    }
  }
}
