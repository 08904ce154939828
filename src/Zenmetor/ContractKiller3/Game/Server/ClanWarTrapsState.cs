/*
 * Tracks clan-war traps per grid cell, keyed by the cell's Coord string such as 3_7, plus a
 * per-cell count of skipped deactivations. SetAvailableTraps registers traps or changes their
 * levels. DeactivateTrap switches one trap off and resets the skip count, SkipDeactivation raises
 * that count, and the getters report inactive traps per cell. Both dictionaries start null, so
 * SetTraps and SetDeactivationSkippedCount must be called before any other method.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class ClanWarTrapsState
    {
        [SerializeField]
        private Dictionary<string, TrapsDict> _traps;

        [SerializeField]
        private Dictionary<string, int> _deactivationSkippedCount;

        /// <summary>
        /// The parameterless constructor leaves active false and trapId null. The trapId
        /// constructor starts the trap active.
        /// </summary>
        public class TrapState
        {
            public string trapId;
            public bool active;
            public int lvl;

            public TrapState() { }
            public TrapState(string trapId)
            {
                this.trapId = trapId;
                this.active = true;
            }
        }

        /// <summary>
        /// The traps of one cell, keyed by trap id.
        /// </summary>
        public class TrapsDict : Dictionary<string, TrapState>
        { }

        public Dictionary<string, TrapsDict> GetTraps()
        {
            return _traps;
        }
        public void SetTraps(Dictionary<string, TrapsDict> value)
        {
            _traps = value;
        }

        public Dictionary<string, int> GetDeactivationSkippedCount()
        {
            return _deactivationSkippedCount;
        }
        public void SetDeactivationSkippedCount(Dictionary<string, int> value)
        {
            _deactivationSkippedCount = value; 
        }

        /// <summary>
        /// Creates the cell's bucket on first use, adds unseen trap ids as active, and overwrites
        /// lvl for every listed id. Existing traps keep their active flag, and traps that aren't
        /// listed stay. Example: {a:2} and then {a:3,b:1} leaves a at level 3 and adds b active at
        /// level 1.
        /// </summary>
        public void SetAvailableTraps(Coord coord, Dictionary<string, int> trapLvls)
        {
            TrapsDict traps;
            string strCoord = coord.ToString();
            if (!_traps.TryGetValue(strCoord, out traps))
            {
                traps = new TrapsDict();
                _traps.Add(strCoord, traps);
            }

            foreach (var tl in trapLvls)
            {
                if (!traps.ContainsKey(tl.Key))
                {
                    traps.Add(tl.Key, new TrapState(tl.Key));
                }
                traps[tl.Key].lvl = tl.Value;
            }
        }

        /// <summary>
        /// A cell with no bucket yields a fresh empty TrapsDict that isn't stored, so adding to it
        /// changes nothing here.
        /// </summary>
        public TrapsDict GetTrapsForCoord( Coord coord )
        {
            TrapsDict traps;
            return _traps.TryGetValue(coord.ToString(), out traps) ? traps : new TrapsDict();
        }

        public int GetDeactivatedTrapsCount(Coord coord)
        {
            TrapsDict traps;
            string strCoord = coord.ToString();
            return _traps.TryGetValue(strCoord, out traps) ? traps.Count(kv => !kv.Value.active) : 0;
        }

        public List<string> GetDeactivatedTraps( Coord coord )
        {
            TrapsDict traps;
            string strCoord = coord.ToString();
            return _traps.TryGetValue(strCoord, out traps) ? traps.Where(kv => !kv.Value.active).Select(kv => kv.Key).ToList() : new List<string>();
        }

        public int GetDeactivationSkippedCount(Coord coord)
        {
            int result = 0;
            _deactivationSkippedCount.TryGetValue(coord.ToString(), out result);
            return result;
        }

        /// <summary>
        /// A missing cell starts from 0, so the first call stores 1.
        /// </summary>
        public void SkipDeactivation(Coord coord)
        {
            string strCoord = coord.ToString();
            int prevVal;
            _deactivationSkippedCount.TryGetValue(strCoord, out prevVal);

            _deactivationSkippedCount[strCoord] = prevVal + 1;
        }

        /// <summary>
        /// The cell and trapId must already be registered by SetAvailableTraps, or the lookup
        /// throws.
        /// </summary>
        public void DeactivateTrap(Coord coord, string trapId)
        {
            TrapsDict traps;
            string strCoord = coord.ToString();
            _traps.TryGetValue(strCoord, out traps);
            traps[trapId].active = false;

            // to be sure that next time a cell guarantee visitor will be skipped deactivation
            _deactivationSkippedCount[strCoord] = 0;
        }
    }
}
