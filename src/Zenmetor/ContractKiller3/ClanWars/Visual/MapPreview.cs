using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Diagnostics;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// Preview of a clan war field in the clan map store: a hex for every cell of the field, laid
  /// out by the field's orientation, and markers that follow the entrances when shown.
  /// </summary>
  public class MapPreview : MonoBehaviour
  {
    private const string HEX_PREFAB = "ClanWars/Prefabs/MapPreviewHex";
    private const string ENTRANCE_MARKER_PREFAB = "ClanWars/Prefabs/MapPreviewEntranceMarker";

    public Vector2 cellSize;
    public float padding;
    public Transform hexContainer;
    public Transform markersContainer;
    public Camera previewCamera;

    private readonly List<MapPreviewHex> _hexes = new List<MapPreviewHex>();
    private readonly List<MapPreviewEntranceMarker> _markers = new List<MapPreviewEntranceMarker>();
    private bool _showMarkers;

    /// <summary>
    /// Replaces the previous field's hexes and markers with the given field's.
    /// </summary>
    public void Init(ClanWarFieldRef fieldRef)
    {
      Clear();
      fieldRef.GetWalker().GoThroughAll(cellRef =>
      {
        // Empty grid positions are not part of the field.
        if (cellRef.type == CellType.Empty)
        {
          return false;
        }

        MapPreviewHex hex = UIElement.CreateNGUI<MapPreviewHex>(HEX_PREFAB, hexContainer);
        if (hex == null)
        {
          return false;
        }
        hex.Init(cellRef);
        hex.cachedTransform.localPosition = HexagonUtils.ToVec3(fieldRef.orientation, cellSize, padding, cellRef.row, cellRef.col);
        _hexes.Add(hex);

        if (cellRef.type == CellType.Entrance)
        {
          MapPreviewEntranceMarker marker = UIElement.CreateNGUI<MapPreviewEntranceMarker>(ENTRANCE_MARKER_PREFAB, markersContainer);
          if (marker != null)
          {
            marker.Init(hex.cachedTransform, previewCamera);
            marker.gameObject.SetActive(_showMarkers);
            _markers.Add(marker);
          }
        }
        return false;
      });
    }

    public void SetShowMarkers(bool show)
    {
      _showMarkers = show;
      foreach (MapPreviewEntranceMarker marker in _markers)
      {
        marker.gameObject.SetActive(show);
      }
    }

    private void Clear()
    {
      foreach (MapPreviewHex hex in _hexes)
      {
        hex.Remove();
      }
      foreach (MapPreviewEntranceMarker marker in _markers)
      {
        marker.Remove();
      }
      _hexes.Clear();
      _markers.Clear();
    }
  }
}
