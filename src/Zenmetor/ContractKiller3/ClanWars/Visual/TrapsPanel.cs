/*
 * Shows a pop-up panel with one plate per trap, giving each trap's level and whether it is active,
 * deactivated or not equipped. The plates are built once, spread across several frames by a
 * coroutine, the first time the panel is asked to show. A show request that arrives while the
 * plates are still being built, or while the panel is visible or animating, is kept as a pending
 * action. That action is replayed when building finishes or when the panel's hide animation ends.
 * Messenger messages and a player leaving the clan drive showing and hiding.
 */
namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  using Localization;
  using Zenmetor.ContractKiller3.ClanWars;
  using Zenmetor.ContractKiller3.Model;

	/// <summary>
	/// The panel's visibility and animation come from the required HideablePanel sibling, which
	/// Awake caches.
	/// </summary>
	[RequireComponent(typeof(HideablePanel))]
  public class TrapsPanel : MonoBehaviour, MessagePlayerLeftClan.ISubscriber, ShowTrapsPanelMessage.ISubscriber
  {
    public UIScrollView scroll;
    public UIGrid grid;

    /// <summary>
    /// Plates keyed by trap id, filled only by the init coroutine; Show updates these existing
    /// plates and creates none.
    /// </summary>
    private readonly Dictionary<string, TrapInfoPlate> _plates = new Dictionary<string, TrapInfoPlate>();

    private IEnumerator _initCoroutine;
    private bool _initializing;
    private HideablePanel _panel;
    private bool _initialized;
    private Transform _gridTr;
    /// <summary>
    /// A deferred Show call with its arguments captured, replayed by CheckPendingShow; Hide clears
    /// it.
    /// </summary>
    private System.Action _pendingShowAction;


    /// <summary>
    /// Uninitialized: queue this call and start building. Visible or animating: hide first and
    /// queue, so the panel shows again with new data after the hide animation. Otherwise: show and
    /// refresh every plate; null arguments leave the panel untouched.
    /// </summary>
    public void Show(Dictionary<string, int> trapLevels, HashSet<string> deactivatedTraps)
    {
      if (!_initialized)
      {
        _pendingShowAction = () => Show(trapLevels, deactivatedTraps);
        InitAllTraps();      
      }
      else if (_panel.isShown || _panel.isAnimating)
      {
        // Hide clears the pending action, so it must run before the new action is stored.
        Hide();
        _pendingShowAction = () => Show(trapLevels, deactivatedTraps);
      }
      else if (trapLevels != null && deactivatedTraps != null)
      {
        _panel.Show();
        foreach (var p in _plates)
        {
          var plate = p.Value;
          // A trap missing from trapLevels counts as level 0.
          int currentLevel = !trapLevels.ContainsKey(p.Key) ? 0 : trapLevels[p.Key];
          // Level 0 always gives NotEquipped, even for a deactivated trap; e.g. level 2 and listed
          // in deactivatedTraps gives Deactivated, and level 2 not listed gives Active.
          var status = currentLevel == 0 ? TrapInfoPlate.Status.NotEquipped : (deactivatedTraps.Contains(p.Key) ? TrapInfoPlate.Status.Deactivated : TrapInfoPlate.Status.Active);

          plate.Init(currentLevel, status);
        }      
      }
    }

    public void Hide()
    {
      _pendingShowAction = null;

      _panel.Hide();
    }

    private void Awake()
    {
      _panel = GetComponent<HideablePanel>();
      _gridTr = grid.transform;
      _panel.Init(false);
      // Every end of a panel animation replays whatever show is pending.
      _panel.animationEnded += CheckPendingShow;

      GameMessenger.Get<ShowTrapsPanelMessage>().Subscribe(this);
      GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
      // The coroutine runs on Env.coroutineStarter, not on this component, so it has to be stopped
      // here or it would keep building plates for a destroyed panel.
      if (Env.coroutineStarter != null && _initCoroutine != null)
      {
        Env.coroutineStarter.StopCoroutine(_initCoroutine);
      }

      GameMessenger.Get<ShowTrapsPanelMessage>().Unsubscribe(this);
      GameMessenger.Get<MessagePlayerLeftClan>().Unsubscribe(this);
    }

    public void OnPlayerLeftClan(DateTime clanLeaveTime)
    {
      Hide();
    }

    public void OnShowTrapsPanel(Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps)
    {
      Show(trapsLevels, deactivatedTraps);
    }

    public void OnHideTrapsPanel()
    {
      Hide();
    }

    /// <summary>
    /// Runs the pending action once and then drops it.
    /// </summary>
    public void CheckPendingShow()
    {
      _pendingShowAction.InvokeEvent();
      _pendingShowAction = null;
    }

    private IEnumerator TrapsInitCoroutine()
    {
      _initializing = true;
      // The panel stays inactive while plates are added, and is activated again before the grid is
      // laid out.
      _panel.gameObject.SetActive(false);

      var trapOrder = new Dictionary<string, int>();
      var traps = new List<TrapRef>(Env.play.reference.GetAll<TrapRef>());
      for (int i = 0; i < traps.Count; i++)
      {
        var trap = traps[i];
        var storeItem = Env.play.GetStoreItemFor(trap);
        var order = storeItem != null ? storeItem.order : 0;
        // Dictionary.Add throws if two traps share an id.
        trapOrder.Add(trap.id, order);
        // Yields after every tenth trap (i = 10, 20, ...) to spread the work across frames; the
        // loop below does the same.
        if (i > 0 && i % 10 == 0)
        {
          yield return null;
        }
      }

      // Ascending store order; traps with no store item sort as order 0.
      traps.Sort((a, b) => trapOrder[a.id].CompareTo(trapOrder[b.id]));

      yield return null;
      for (int i = 0; i < traps.Count; i++)
      {
        var trap = traps[i];
        var plate = TrapInfoPlate.Create(trap);
        _plates.Add(trap.id, plate);
        Utils.PlaceUnderAndApplyLayer(plate.gameObject, _gridTr);
        if (i > 0 && i % 10 == 0)
        {
          yield return null;
        }
      }

      _panel.gameObject.SetActive(true);

      grid.Reposition();

      // _initialized is set before the pending show is replayed, so the replayed Show takes the
      // display branch rather than queuing itself again.
      _initialized = true;
      _initializing = false;
      CheckPendingShow();
      _initCoroutine = null;
    }

    private void InitAllTraps()
    {
      // Guards against starting a second coroutine while one is running or after plates exist.
      if (_initialized || _initializing)
      {
        return;
      }
      _initCoroutine = TrapsInitCoroutine();
      Env.coroutineStarter.StartCoroutine(_initCoroutine);
    }
    
    [ContextMenu("Show")]
    private void DebugShow()
    {
      var levels = new Dictionary<string, int>();
      var allTraps = Env.play.reference.GetAll<TrapRef>();
      foreach (var t in allTraps)
      {
        levels.Add(t.id, UnityEngine.Random.Range(0, 3));
      }

      allTraps.Shuffle();

      var deactivated = new HashSet<string>();
      deactivated.Add(allTraps[0].id);
      DelayedCall.ExecuteOnNextFrame(() => Show(levels, deactivated));      
    }

    [ContextMenu("Hide")]
    private void DebugHide()
    {
      DelayedCall.ExecuteOnNextFrame(Hide);
    }
  }
}
