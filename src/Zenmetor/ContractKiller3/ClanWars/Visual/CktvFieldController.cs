/*
 * Builds and drives the replay hex field. PrepareReplayField reads the static FieldModel, which
 * must already be initialized. It creates one hex for each non-empty cell, stores the hexes in the
 * static HexesByCoord, and records the state of each hex per turn from the fight logs. CreateGrid
 * then draws the background lines once. Scrolling to a coordinate goes through scrollChildTo and
 * remembers the target in _center, so a finished drag springs back to it unless freeOnDragFinish
 * is set. When the scroll ends, the status of every hex is refreshed. The static collections are
 * shared by all instances and are cleared in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.Diagnostics;

using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// Controller for replay field.
  /// Initializes model on start, populates hexes grid
  /// Controlls hexes grid`s position
  /// </summary>
  public class CktvFieldController : MonoBehaviour
  {
    /// <summary>
    /// Half-range of the background grid in cells: rows and columns run from -25 to 24.
    /// </summary>
    private const int GRID_RANGE = 25;

    protected const string HEXAGON_PREFAB = "ClanWars/Prefabs/CktvHexagon";
    protected const string GRIDLINE_PREFAB = "ClanWars/Prefabs/GridLine";

    /// <summary>
    /// Replay field model.
    /// </summary>
    public static readonly CktvFieldModel FieldModel = new CktvFieldModel();

    /// <summary>
    /// Static, so every controller shares it. PrepareReplayField and OnDestroy clear it.
    /// </summary>
    internal static readonly Dictionary<Coord, CktvHexagonVisualController> HexesByCoord
      = new Dictionary<Coord, CktvHexagonVisualController>(100);

    public UIScrollView scrollView;
    public UIScrollChildTo scrollChildTo;

    public Vector2 cellSize;
    public float padding;

    public UICamera fieldCamera;

    public Transform gridContainer;

    [System.NonSerialized]
    [HideInInspector]
    internal CktvHexagonVisualController blinkingHex;
    public bool freeOnDragFinish
    {
      get { return _freeOnDragFinish; }
      // Setting this also sets restrictWithinPanel, so a free field is kept inside the panel
      // bounds instead of snapping back to _center.
      set
      {
        _freeOnDragFinish = value;
        scrollView.restrictWithinPanel = _freeOnDragFinish;
      }
    }

    //fields
    private Transform _transform;
    /// <summary>
    /// The last scroll target; OnDragFinished scrolls back to it.
    /// </summary>
    private Transform _center;
    private bool _gridCreated;
    private bool _freeOnDragFinish;

    public void GenerateReplayField(CktvReplayData replayData)
    {
      PrepareReplayField(replayData);
      CreateGrid(FieldModel.walker.orientation);
    }

    public void Center()
    {
      scrollView.ResetPosition();
      // After the reset, a drag amount of 0.5, 0.5 centres the content. Statuses are updated
      // directly because no scroll callback fires here.
      scrollView.SetDragAmount(0.5f, 0.5f, false);
      UpdateHexStatuses();
    }

    public void RestoreCellsAtTurn(int turn, Coord coord)
    {
      // Every hex rewinds to its state for the given turn before the view moves to coord.
      foreach (CktvHexagonVisualController hex in HexesByCoord.Values)
        hex.RestoreStateAtTurn(turn);
      ScrollTo(coord);
    }

    /// <summary>
    /// Scrolls controlled scrollView to the center the given transform.
    /// </summary>
    public void ScrollTo(Transform tr,
      SpringPanel.OnFinished onFinished = null)
    {
      _center = tr;
      // With no callback given, hex statuses refresh when scrolling finishes. UpdateHexStatuses
      // then clears onFinished so it runs once. A custom callback replaces this refresh.
      scrollChildTo.onFinished = onFinished ?? UpdateHexStatuses;
      scrollChildTo.ScrollToChild(tr);
    }
    public void ScrollTo(
      Coord coord, SpringPanel.OnFinished onFinished = null)
    {
      CktvHexagonVisualController hex;
      HexesByCoord.TryGetValue(coord, out hex);
      // A coordinate with no hex does nothing, and the previous blinking hex stays as it is.
      if (hex != null)
      {
        if (blinkingHex != null)
        {
          // The previous blinking hex is put back to unit scale before the new hex takes its
          // place.
          blinkingHex.blinkRoot.localScale = Vector3.one;
          blinkingHex.PlayOrStopLoseAnimation(true);
        }
        blinkingHex = hex;
        ScrollTo(blinkingHex.cachedTransform, onFinished);
      }
    }

    private void Awake()
    {
      _transform = transform;
    }

    //on scenes start
    private void Start()
    {
      StartCoroutine(FixLayerCoroutine());
    }

    private void OnDestroy()
    {
      // These collections are static, so without this they would keep their contents after the
      // scene is unloaded.
      HexesByCoord.Clear();
      FieldModel.CleanUp();
      _center = null;
      blinkingHex = null;
    }

    private void UpdateHexStatuses()
    {
      foreach (var hex in HexesByCoord.Values)
        hex.UpdateStatus();
      scrollChildTo.onFinished = null;
    }

    private void PrepareReplayField(CktvReplayData replayData)
    {
      // _transform may still be null if this runs before Awake.
      if (_transform == null)
        _transform = transform;
      HexesByCoord.Clear();
      HexFieldOrientation orientation = FieldModel.walker.orientation;
      var nonEmptyCells = FieldModel.nonEmptyCells;
      foreach (ClanWarsCellData cell in nonEmptyCells)
      {
        CktvHexagonVisualController hex = CreateCktvHexagonVisualController(cell, orientation);
        HexesByCoord[cell.coord] = hex;
      }
      // The turn index is the log's position in fightLogs. The fought cell ends turn i as Open if
      // log.win is true, otherwise as Won. Cells whose fog opened that turn become Available if
      // they have a defender, otherwise Open.
      for (int i = 0; i < replayData.fightLogs.Count; i++)
      {
        CktvFightLog log = replayData.fightLogs[i];
        CktvHexagonVisualController hex;
        HexesByCoord.TryGetValue(log.coord, out hex);
        if (hex != null)
          hex.SetStateAtEndOfTurn(i, log.win ? CellStatus.Open : CellStatus.Won);
        foreach (Coord _coord in log.fogOpenedThisTurn)
        {
          HexesByCoord.TryGetValue(_coord, out hex);
          if (hex != null)
            hex.SetStateAtEndOfTurn(i, hex.cell.hasDefender
              ? CellStatus.Available : CellStatus.Open);
        }
      }
    }

    /// <summary>
    /// Instantiate hexagon from prefab and sets its position
    /// </summary>
    private CktvHexagonVisualController CreateCktvHexagonVisualController(
      ClanWarsCellData cell, HexFieldOrientation orientation)
    {
      CktvHexagonVisualController hex = UIElement
        .CreateNGUI<CktvHexagonVisualController>(HEXAGON_PREFAB, _transform);
      hex.Init(cell, FieldModel.entrances.Contains(cell.coord));

      Transform hexT = hex.transform;
      // The grid offset is added to the prefab's own local position, not assigned over it.
      hexT.localPosition += HexagonUtils.ToVec3(hex.coord, orientation, cellSize, padding);
      hexT.localScale = Vector3.one;

      return hex;
    }

    private IEnumerator FixLayerCoroutine()
    {
      // Puts the scroll view and the camera on the "Enemy" layer, then checks again on each of the
      // next ten frames.
      int layer = LayerMask.NameToLayer("Enemy");

      if (scrollView.gameObject.layer != layer)
      {
        NGUITools.SetLayer(scrollView.gameObject, layer);
        NGUITools.SetLayer(fieldCamera.gameObject, scrollView.gameObject.layer);
      }

      yield return null;

      for (int i = 0; i < 10; i++)
      {
        if (scrollView.gameObject.layer != layer)
        {
          NGUITools.SetLayer(scrollView.gameObject, layer);
          NGUITools.SetLayer(fieldCamera.gameObject, scrollView.gameObject.layer);
        }
        yield return null;
      }

      // The drag-finish handler is attached only after those frames, so drags made before then do
      // not snap back.
      scrollView.onDragFinished = OnDragFinished;
    }

    private void OnDragFinished()
    {
      if (_center != null && !freeOnDragFinish)
        ScrollTo(_center);
    }

    internal void CreateGrid(HexFieldOrientation orientation)
    {
      //x
      var min = ToVec3(0, -GRID_RANGE, orientation);
      var max = ToVec3(GRID_RANGE, 0, orientation);
      var xWidth = min.x * -2;
      var xHeight = max.y * -2;
      // The grid is built at most once per controller, and not at all when the quality setting
      // removes marked objects.
      if (_gridCreated || Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel)
        return;
      _gridCreated = true;

      // The position of cell (1, 1) gives the half-cell offsets used to place the lines either
      // side of a row or column.
      Vector3 vec = ToVec3(1, 1, orientation);

      // Each row from -25 to 24 gets one horizontal line half a step above its y and one half a
      // step below, 100 lines in all.
      for (int i = -GRID_RANGE; i < GRID_RANGE; i++)
      {
        var tVec = ToVec3(i, 0, orientation);
        CreateGridLine(new Vector3(xWidth * -0.5f, tVec.y - vec.y * 0.5f), (int)xWidth, false);
        CreateGridLine(new Vector3(xWidth * -0.5f, tVec.y + vec.y * 0.5f), (int)xWidth, false);
      }
      // Only every second column is used, 25 iterations, and each gets two lines rotated by -90
      // degrees, 50 lines in all.
      for (int i = -GRID_RANGE; i < GRID_RANGE; i += 2)
      {
        var tVec = ToVec3(0, i, orientation);
        CreateGridLine(new Vector3(tVec.x - vec.x * 0.5f, xHeight * 0.5f - vec.y * 0.5f), (int)xHeight, true);
        CreateGridLine(new Vector3(tVec.x + vec.x * 0.5f, xHeight * 0.5f - vec.y * 0.5f), (int)xHeight, true);
      }
    }

    private void CreateGridLine(Vector3 pos, int width, bool rotate)
    {
      var line = Utils.LoadAndInstantiate(GRIDLINE_PREFAB).GetComponent<UISpriteZeroBounds>();
      var lt = line.transform;
      lt.position = new Vector3((int)pos.x, (int)pos.y);
      Utils.PlaceUnderAndApplyLayer(line.gameObject, gridContainer);
      line.width = width;
      if (rotate)
        lt.Rotate(Vector3.forward, -90);
    }

    /// <summary>
    /// Takes row before col, an argument order that differs from the HexagonUtils overload it
    /// calls.
    /// </summary>
    private Vector3 ToVec3(int row, int col, HexFieldOrientation orientation)
    {
      return HexagonUtils.ToVec3(orientation, cellSize, padding, row, col);
    }
  }
}
