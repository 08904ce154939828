/*
 * Holds a clan's inventory: countable item totals keyed by id, the owned base maps, which map is
 * equipped, and a string-to-string defender setup. Owned maps gate equipping. EquipMapToBase only
 * switches to a map that HasBaseMap finds and that differs from the current one, while
 * SetEquippedBaseMap writes the value with no checks. Each Get returns the live collection and
 * each Set stores the passed reference, so callers share state with this object.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanInventoryData
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.ClanState.Inventory");
            }
        }

        [SerializeField]
        private Dictionary<string, long> _countableItems = new Dictionary<string, long>();

        [SerializeField]
        private string _equippedBaseMap = string.Empty;

        [SerializeField]
        private Dictionary<string, string> _mapDefendersSetup = new Dictionary<string, string>();

        [SerializeField]
        private List<string> _baseMaps = new List<string>();

        #region Countables
        /// <summary>
        /// Zeroes every count but keeps every key. The keys are copied first so that the dictionary
        /// isn't written while its key collection is being enumerated.
        /// </summary>
        public void ClearCountable()
        {
            var ids = new List<string>(_countableItems.Keys);
            foreach (var id in ids)
            {
                _countableItems[id] = 0L;
            }
        }

        /// <summary>
        /// Amounts accumulate per id with no floor or cap, so a negative amount lowers the total;
        /// for example, 5 and then -2 leaves 3.
        /// </summary>
        public void AddCountableItem(string id, long amount)
        {
            if (_countableItems.ContainsKey(id))
            {
                _countableItems[id] += amount; 
            }
            else
            {
                _countableItems.Add(id, amount);
            }
        }

        /// <summary>
        /// Unknown ids read as 0, because TryGetValue leaves result at its default when the key is
        /// missing.
        /// </summary>
        public long GetCountableItemsCount(string id)
        {
            long result = 0;
            _countableItems.TryGetValue(id, out result);

            return result;
        }

        /// <summary>
        /// The id must already exist, or the indexer throws KeyNotFoundException. Nothing stops the
        /// count from going below zero.
        /// </summary>
        public void ConsumeCountableItem(string id, long count)
        {
            _countableItems[id] -= count;
        }

        public Dictionary<string, long> GetCountableItems()
        {
            return _countableItems;
        }
        public void SetCountableItems(Dictionary<string, long> countableItems)
        {
            _countableItems = countableItems;
        }
        #endregion

        #region BaseMap
        public bool HasBaseMap(string id)
        {
            return _baseMaps.Contains(id);
        }
        public bool CanBaseMapBeAdded(string id)
        {
            return !HasBaseMap(id);
        }

        /// <summary>
        /// Appends without a duplicate check; call CanBaseMapBeAdded first to keep the ids unique.
        /// </summary>
        public void AddBaseMap(string id)
        {
            _baseMaps.Add(id);
        }

        public List<string> GetBaseMaps()
        {
            return _baseMaps;
        }

        public void SetBaseMaps(List<string> baseMaps)
        {
            _baseMaps = baseMaps;
        }
        #endregion

        #region Equipping
        /// <summary>
        /// Example: with A equipped and maps A and B owned, A gives false, B gives true, and an
        /// unowned C gives false.
        /// </summary>
        public bool CanEquipMapToBase(string id)
        {
            // can't be the same map
            if (string.Equals(_equippedBaseMap, id))
            {
                return false;
            }

            // and it should have the map
            return HasBaseMap(id);
        }
        /// <summary>
        /// Does nothing, without any signal, when CanEquipMapToBase refuses.
        /// </summary>
        public void EquipMapToBase(string id)
        {
            if (CanEquipMapToBase(id))
            {
                _equippedBaseMap = id;
            }
        }
        public string GetEquippedBaseMap()
        {
            return _equippedBaseMap;
        }
        public string GetMapDefendersSetupAttribute()
        {
            return GetEquippedBaseMap();
        }
        public void SetEquippedBaseMap(string equippedBaseMap)
        {
            _equippedBaseMap = equippedBaseMap;
        }
        #endregion

        public Dictionary<string, string> GetMapDefendersSetup()
        {
            return _mapDefendersSetup;
        }
        public void SetMapDefendersSetup(Dictionary<string, string> mapDefendersSetup)
        {
            _mapDefendersSetup = mapDefendersSetup;
        }
    }
}
