/*
 * Lays out landing-page trap tiles for every trap in store order, replacing any tiles from an
 * earlier Init.
 */
namespace Zenmetor.ContractKiller3
{
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  using Zenmetor.ContractKiller3.Model;
  using Localization;

  public class TrapsLandingPageGrid : MonoBehaviour
  {
    private UIGrid _grid;
    private List<TrapItemLandingPage> _items = new List<TrapItemLandingPage>();

    private void Awake()
    {
      _grid = GetComponent<UIGrid>();
    }

    public void Init()  
    {
      // Earlier tiles are removed first, so repeated calls do not stack duplicates.
      RemoveChildren();

      var allTraps = Env.play.reference.GetAll<TrapRef>();
      var storeItems = allTraps.Select(t => Env.play.GetStoreItemFor(t)).ToList();
      storeItems.Sort(Env.play.CompareItemsByOrder);
      for (int i = 0; i < storeItems.Count; i++)
      {
        var storeItem = storeItems[i];
        var trapItemPage = TrapItemLandingPage.Create();
        _items.Add(trapItemPage);
        trapItemPage.Init(storeItem);
        Utils.PlaceUnder(trapItemPage.gameObject, _grid.transform);
      }
      _grid.Reposition();
    }

    /// <summary>
    /// Removes the tracked tiles, then destroys anything still left under the grid.
    /// </summary>
    private void RemoveChildren()
    {
      for (int i = 0; i < _items.Count; i++)
      {
        _items[i].Remove();
      }
      _items.Clear();
      _grid.transform.DestroyChildren();
    }
  }
}
