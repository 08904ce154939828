/*
 * Rules tab for PvP events and clan war seasons. The Init methods choose a rules prefab path and
 * store the scroll view and grid. OnEnable instantiates the prefab and clears the grid and every
 * other scroll view child. It then parents the instance under the grid and initialises its content
 * with the event id and scroll view.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Model;

    public class RulesPage: MonoBehaviour {
        string _prefabPath;
        string _eventId;

        UIScrollView _scrollView;
        UIGrid _uiGrid;

        public void Init(PVPEventRef pvpEvent, bool clan, UIScrollView scrollView, UIGrid grid) {
            string defaultPath = RefUtils.GetString(Env.play.reference, "pvp_event_default_rules_dialog_content_path");

            // Empty per-event paths fall back to the default rules path from the reference data,
            // separately for clan and player.
            var clanPath = string.IsNullOrEmpty(pvpEvent.clan_rules_prefab) ? defaultPath : pvpEvent.clan_rules_prefab;
            var playerPath = string.IsNullOrEmpty(pvpEvent.rules_prefab) ? defaultPath : pvpEvent.rules_prefab;

            _prefabPath = clan ? clanPath : playerPath;
            _eventId = pvpEvent.id;
            _scrollView = scrollView;
            _uiGrid = grid;
        }

        public void InitClanWarSeason(ClanWarSeasonRef pvpEvent, UIScrollView scrollView, UIGrid grid) {
            string defaultPath = RefUtils.GetString(Env.play.reference, "pvp_event_default_rules_dialog_content_path");

            var clanPath = string.IsNullOrEmpty(pvpEvent.rules_prefab) ? defaultPath : pvpEvent.rules_prefab;

            _prefabPath = clanPath;
            _eventId = pvpEvent.id;
            _scrollView = scrollView;
            _uiGrid = grid;
        }

        void OnEnable() {
            GameObject rules = Utils.LoadAndInstantiate(_prefabPath);

            _uiGrid.transform.DestroyChildren(); 
            
            // i advances only past the grid; a destroyed child shifts the next one into index i.
            // DestroyImmediate lowers childCount at once, while deferred Destroy would not.
            for(int i = 0; i < _scrollView.transform.childCount;)
            {
                var child = _scrollView.transform.GetChild(i).gameObject;
                if (child != _uiGrid.gameObject)
                {
                    GameObject.DestroyImmediate(child);
                }
                else
                {
                    i++;
                }
            }

            rules.transform.parent = _uiGrid.transform;
            rules.transform.Reset();

            rules.GetComponent<PVPEventRulesDialogContent>().Init(_eventId, _scrollView);

            // Wiring the drag component lets dragging the rules content scroll the shared scroll
            // view.
            rules.GetComponent<UIDragScrollView>().scrollView = _scrollView;
        }
    }
}
