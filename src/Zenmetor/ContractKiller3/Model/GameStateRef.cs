/*
 * A saved game state arrives with its list fields as delimited strings, and CacheReference turns
 * them into arrays and dictionaries. Each Cache method first assigns an empty collection and then
 * parses inside a try block whose catch ignores errors, so bad input leaves an empty or partly
 * filled collection instead of throwing. The getters return those parsed collections, so
 * CacheReference must run before any getter is used; until then the collections are null.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Model
{
    public class GameStateRef : EntityRef
    {

        public int sc;
        public int hc;
        public int tc;
        public int xp;
        public int level;
        public int level_percent;
        public int pvp_energy;
        public int supply_count;
        public string base_unit_set;
        public string weapons;
        public string weapon_upgrades;
        public string body_skins;
        public string consumables;
        public string completed_missions;
        public string tutorial_step;
        
        /// <summary>
        /// Parsed forms of the string fields above, filled only by the Cache methods.
        /// </summary>
        private string[] _weapons;
        private string[] _bodySkins;
        private Dictionary<string, List<string>> _weaponUpgrades;
        private Dictionary<string, int> _consumables;
        private string[] _completedMissions;

        public IEnumerable<string> GetWeapons()
        {
            return _weapons;
        }

        /// <summary>
        /// Returns the live dictionary, so a caller that changes it changes the cached state.
        /// </summary>
        public Dictionary<string, List<string>> GetWeaponUpgrades()
        {
            return _weaponUpgrades;
        }

        public IEnumerable<string> GetConsumables()
        {
            return _consumables.Keys;
        }

        public IEnumerable<string> GetBodySkins()
        {
            return _bodySkins; 
        }

        public IEnumerable<string> GetCompletedMissions()
        {
            return _completedMissions;
        }

        /// <summary>
        /// TryGetValue sets count to 0 when the key is missing, so an unknown consumable reads as
        /// zero.
        /// </summary>
        public int GetConsumableCount(string consumable)
        {
            int count = 0;

            _consumables.TryGetValue(consumable, out count);

            return count;
        }

        /// <summary>
        /// Each step reads one string field and writes one private collection, and the steps share
        /// no state with each other.
        /// </summary>
        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);
            CacheWeapons();
            CacheWeaponUpgrades();
            CacheConsumables();
            CacheSkins();
            CacheCompletedMissions();
        }

        private void CacheWeapons()
        {
            // Starting with an empty array keeps GetWeapons non-null when weapons is null; empty
            // entries are dropped, so "a,,b" gives two weapons.
            _weapons = new string[0];
            try
            {
                if (weapons != null)
                {
                    _weapons = weapons.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch
            {
            }
        }

        private void CacheSkins()
        {
            _bodySkins = new string[0];
            try
            {
                if (body_skins != null)
                {
                    _bodySkins = body_skins.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The format is semicolon-separated weapon,upgrade pairs, e.g.
        /// "rifle,scope;rifle,grip;pistol,ammo" gives rifle to [scope, grip] and pistol to [ammo].
        /// </summary>
        private void CacheWeaponUpgrades()
        {
            _weaponUpgrades = new Dictionary<string, List<string>>();
            try
            {
                if (weapon_upgrades != null)
                {
                    String[] weapon_upgrades_array =
                        weapon_upgrades.Split(new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);

                    foreach (string w_u in weapon_upgrades_array)
                    {
                        // A pair with no comma throws on weapon_desc[1], and the catch then ends
                        // the whole loop, keeping only the pairs parsed before it; text after a
                        // second comma is ignored.
                        String[] weapon_desc = w_u.Split(new char[] {','});
                        List<string> upgrades;
                        // Repeated weapon names share one list, so their upgrades accumulate
                        // instead of replacing each other.
                        if (!_weaponUpgrades.TryGetValue(weapon_desc[0], out upgrades))
                        {
                            upgrades = new List<string>();
                            _weaponUpgrades.Add(weapon_desc[0], upgrades);
                        }

                        upgrades.Add(weapon_desc[1]);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The format is comma-separated name=count entries, e.g. "medkit=3,grenade=2" maps medkit
        /// to 3 and grenade to 2.
        /// </summary>
        private void CacheConsumables()
        {
            _consumables = new Dictionary<string, int>();
            try
            {
                if (consumables != null)
                {
                    String[] consumablesArray =
                        consumables.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (string consumable in consumablesArray)
                    {
                        String[] consumableDesc = consumable.Split(new char[] {'='});
                        // A duplicate name or a non-numeric count throws from Add or Parse, and
                        // the catch ends parsing there while keeping the earlier entries.
                        _consumables.Add(consumableDesc[0], Int32.Parse(consumableDesc[1]));
                    }
                }
            }
            catch
            {
            }
        }

        private void CacheCompletedMissions()
        {
            _completedMissions = new string[0];
            try
            {
                if (completed_missions != null)
                {
                    _completedMissions = completed_missions.Split(new char[] {','},
                        System.StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch
            {
            }
        }
    }
}
