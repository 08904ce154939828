/*
 * Lays out compact trap tiles for every trap in store order. One overload reads each trap's level
 * from a given user profile; the other shows every trap at level 0. Each call clears the tiles
 * from an earlier call.
 */
namespace Zenmetor.ContractKiller3
{
  using System.Collections.Generic;
  using UnityEngine;
  using Zenmetor.ContractKiller3.Model;
  using Localization;
  using System.Linq;

  public class TrapsShortPageGrid : MonoBehaviour
  {
    private UIGrid _grid;
    private List<TrapItemShortPage> _items = new List<TrapItemShortPage>();

    private void Awake()
    {
      _grid = GetComponent<UIGrid>();
    }

    /// <summary>
    /// Levels are looked up in the profile by trap id.
    /// </summary>
    public void Init(IUserProfileData profileData) 
    {
      RemoveChildren();

      var allTraps = Env.play.reference.GetAll<TrapRef>();
      var storeItems = allTraps.Select(t => Env.play.GetStoreItemFor(t)).ToList();
      storeItems.Sort(Env.play.CompareItemsByOrder);
      for (int i = 0; i < storeItems.Count; i++)
      {
        var storeItem = storeItems[i];
        var trapItemPage = TrapItemShortPage.Create();
        _items.Add(trapItemPage);
        trapItemPage.Init(storeItem, profileData.GetTrapLevel(storeItem.item.id));
        Utils.PlaceUnder(trapItemPage.gameObject, _grid.transform);
      }
      _grid.Reposition();
    }

    /// <summary>
    /// Same layout as the profile overload, but every tile gets level 0 and so is shaded.
    /// </summary>
    public void Init() 
    {
      RemoveChildren();

      var allTraps = Env.play.reference.GetAll<TrapRef>();
      var storeItems = allTraps.Select(t => Env.play.GetStoreItemFor(t)).ToList();
      storeItems.Sort(Env.play.CompareItemsByOrder);
      for (int i = 0; i < storeItems.Count; i++)
      {
        var storeItem = storeItems[i];
        var trapItemPage = TrapItemShortPage.Create();
        _items.Add(trapItemPage);
        trapItemPage.Init(storeItem, 0);
        Utils.PlaceUnder(trapItemPage.gameObject, _grid.transform);
      }

      _grid.Reposition();
    }

    /// <summary>
    /// Removes the tracked tiles, then destroys any remaining children of the grid.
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
