/*
 * Two IUserProfileData implementations for players other than the local one. UserProfileDataCGS
 * parses everything once, in its constructor, from a list of named player attributes. It reads
 * each attribute with a default through AttributesParser, keeps only the drone weapons whose
 * inventory index is marked as equipped, parses the contribution experience from text, and
 * hand-parses the permissions JSON array into a name-to-bool map. UserProfileDataCGSFull copies
 * values that a full clan-stats response already holds. In both, the getters return the stored
 * values, and collections come back as the same instances, not as copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3
{
    public class UserProfileDataCGS : IUserProfileData
    {
        /// <summary>
        /// These are the attribute names requested by UserProfile.GetByUserId, and the constructor
        /// reads every one of them. A new attribute has to be added here as well as read below, or
        /// the server response won't include it.
        /// </summary>
        public static List<string> AttributeNames = new List<string>()
        {
            "equippedWeaponIds",
            "upgrades",
            "equippedBaseUnitSet",
            "equippedBody",
            "baseRoomSet",
            "supportDrone64",
            "supportDroneWeapons64",
            "supportDroneEquippedWeapons",
            "permissions",
            "contribExp",
            "trapSlotLevels"
        };

        private List<string> _equippedWeaponIds;
        private Dictionary<string, UpgradesData> _upgrades;
        private Dictionary<string, bool> _permissions;
        private string _equippedBaseUnitSet;
        private string _equippedBodySkin;
        private string _currentRoomSet;
        private long _personalContribExp;
        
        private SupportDroneData64 _droneData;
        private List<SupportDroneWeaponData64> _equippedDroneWeapons;
        private Dictionary<string, int> _trapLevels;

        public UserProfileDataCGS(List<zenmetor.Gluon.PlayerAttribute> attributes)
        {
            AttributesParser parser = new AttributesParser(attributes);

            _equippedWeaponIds = parser.GetAttribute<List<string>>("equippedWeaponIds", new List<string>(), true);
            _upgrades = parser.GetAttribute<Dictionary<string, UpgradesData>>("upgrades", new Dictionary<string, UpgradesData>(), true);
            // Permissions arrive as raw JSON text and are parsed by ParseJSONArrayForPermissions,
            // not by AttributesParser.
            _permissions = ParseJSONArrayForPermissions(parser.GetAttribute<string>("permissions", string.Empty));
            _equippedBaseUnitSet = parser.GetAttribute<string>("equippedBaseUnitSet", string.Empty);
            _equippedBodySkin = parser.GetAttribute<string>("equippedBody", string.Empty);
            _currentRoomSet = parser.GetAttribute<string>("baseRoomSet", string.Empty);

            _droneData = parser.GetAttribute<SupportDroneData64>("supportDrone64", new SupportDroneData64());
            var droneWeapons = parser.GetAttribute<List<SupportDroneWeaponData64>>("supportDroneWeapons64", new List<SupportDroneWeaponData64>(), true);
            var droneEquippedWeaponIds = parser.GetAttribute<List<int>>("supportDroneEquippedWeapons", new List<int>(), true);
            _equippedDroneWeapons = new List<SupportDroneWeaponData64>();
            // A weapon is kept when its Inventory_index is in the equipped list, and the result
            // follows the order of supportDroneWeapons64. For example, with equipped ids [3, 1]
            // and weapons whose indexes are 1, 2 and 3, the result holds the weapons with indexes
            // 1 and 3, in that order.
            foreach (var weapon in droneWeapons)
            {
                if(droneEquippedWeaponIds.Contains(weapon.Inventory_index))
                    _equippedDroneWeapons.Add(weapon);
            }

            _personalContribExp = 0;
            var personalContribExp = parser.GetAttribute<string>("contribExp", "0");
            // Text that isn't a number, or is out of range for long, gives 0, because TryParse
            // writes 0 to its out argument when it fails.
            long.TryParse(personalContribExp, out _personalContribExp);

            _trapLevels = parser.GetAttribute<Dictionary<string, int>>("trapSlotLevels", new Dictionary<string, int>());
        }

        public IEnumerable<string> GetEquippedWeaponsIds()
        {
            return _equippedWeaponIds;
        }

        public Dictionary<string, UpgradesData> GetUpgradesIds()
        {
            return _upgrades;
        }

        public bool GetBan()
        {
            // A player counts as banned only when a "ban" entry exists and its set value parsed as
            // true.
            return _permissions.ContainsKey("ban") && _permissions["ban"];
        }

        public string GetBaseUnitSetId()
        {
            return _equippedBaseUnitSet;
        }

        public string GetBaseRoomSetId()
        {
            return _currentRoomSet;
        }

        public string GetEquippedBodySkinId()
        {
            return _equippedBodySkin;
        }

        public SupportDroneData64 GetDroneData()
        {
            return _droneData;
        }

        public IEnumerable<SupportDroneWeaponData64> GetDroneWeapons()
        {
            return _equippedDroneWeapons;
        }

        public long GetPersonalContributionExp()
        {
            return _personalContribExp;
        }

        public int GetTrapLevel(string trapId)
        {
            int level = 0;
            // A trap with no entry reports level 0.
            if (!_trapLevels.TryGetValue(trapId, out level))
                return 0;
            return level;
        }

        /// <summary>
        /// Strips the first and last characters (taken to be the array brackets), then repeatedly
        /// takes the text between the first '{' and the first '}'. That text is split on ',' and
        /// each part on ':'. The quotes around a key are cut off, and a value loses its quotes only
        /// if it has them; only the "name" and "set" keys are used. For example,
        /// [{"name":"ban","set":"true"}] gives {"ban": true}. The parsing is by position alone, so
        /// it handles flat objects with plain values.
        /// </summary>
        private Dictionary<string, bool> ParseJSONArrayForPermissions(string str)
        {
            var result = new Dictionary<string, bool>();
            // Null, empty or one-character input gives an empty map.
            if (string.IsNullOrEmpty(str) || str.Length < 2)
                return result;
            str = str.Substring(1, str.Length - 2);
            if (str.Length > 0)
            {
                while(true)
                {
                    int a = str.IndexOf('{');
                    int b = str.IndexOf('}');
                    int count = b - a;
                    // Stops when no brace pair with content remains; an empty "{}" gives a count
                    // of 1, so it also ends the loop, and later objects are not read.
                    if (count > 1)
                    {
                        string curString = str.Substring(a + 1, count - 1);
                        var components = curString.Split(',');
                        string resultName = string.Empty;
                        bool resultSet = false;
                        foreach (var item in components)
                        {
                            var arr = item.Split(':');
                            // A part without exactly one ':' is skipped.
                            if (arr.Length != 2)
                                continue;

                            var itemName = arr[0].Substring(1, arr[0].Length - 2);
                            var itemSet = arr[1];
                            if (!string.IsNullOrEmpty(itemSet))
                            {
                                // Unquoted values such as true are kept as they are; bool.TryParse
                                // accepts "true" and "false" in any letter case.
                                if (itemSet[0] == '"')
                                    itemSet = itemSet.Substring(1, itemSet.Length - 1);
                                if (itemSet[itemSet.Length - 1] == '"')
                                    itemSet = itemSet.Substring(0, itemSet.Length - 1);
                            }

                            if (itemName == "name")
                                resultName = itemSet;
                            if (itemName == "set")
                                bool.TryParse(itemSet, out resultSet);
                        }

                        // Objects without a name are dropped, and a repeated name takes the set
                        // value of its last object.
                        if (!string.IsNullOrEmpty(resultName))
                            result[resultName] = resultSet;

                        // Moves past the closing brace, so the next pass finds the next object.
                        str = str.Substring(b + 1);
                        continue;
                    }
                    break;
                }
            }
            return result;
        }
    }

    public class UserProfileDataCGSFull : IUserProfileData
    {
        private List<string> _equippedWeaponIds;
        private Dictionary<string, UpgradesData> _upgrades;
        private bool _banned;
        private string _equippedBaseUnitSet;
        private string _equippedBodySkin;
        private string _currentRoomSet;

        private SupportDroneData64 _droneData;
        private List<SupportDroneWeaponData64> _equippedDroneWeapons;
        private long _personalContribExp;
        private Dictionary<string, int> _trapLevels;

        /// <summary>
        /// Stores the response's values, collections included, by reference, without parsing or
        /// copying; here the ban comes straight from a bool field.
        /// </summary>
        public UserProfileDataCGSFull(Cmd_getPlayerClanStatsFull.Response response)
        {
            _equippedWeaponIds = response.equippedWeaponIds;
            _upgrades = response.upgrades;
            _banned = response.banned;
            _equippedBaseUnitSet = response.equippedBaseUnitSet;
            _equippedBodySkin = response.equippedBody;
            _currentRoomSet = response.baseRoomSet;
            _droneData = response.supportDrone;
            _equippedDroneWeapons = response.equippedSupportDroneWeapons;
            _personalContribExp = response.personalContributionExp;
            _trapLevels = response.trapLevels;
        }

        public IEnumerable<string> GetEquippedWeaponsIds()
        {
            return _equippedWeaponIds;
        }

        public Dictionary<string, UpgradesData> GetUpgradesIds()
        {
            return _upgrades;
        }

        public bool GetBan()
        {
            return _banned;
        }

        public string GetBaseUnitSetId()
        {
            return _equippedBaseUnitSet;
        }

        public string GetBaseRoomSetId()
        {
            return _currentRoomSet;
        }

        public string GetEquippedBodySkinId()
        {
            return _equippedBodySkin;
        }

        public SupportDroneData64 GetDroneData()
        {
            return _droneData;
        }

        public IEnumerable<SupportDroneWeaponData64> GetDroneWeapons()
        {
            return _equippedDroneWeapons;
        }

        public long GetPersonalContributionExp()
        {
            return _personalContribExp;
        }

        public int GetTrapLevel(string trapId)
        {
            int level = 0;
            if (!_trapLevels.TryGetValue(trapId, out level))
                return 0;
            return level;
        }
    }
}
