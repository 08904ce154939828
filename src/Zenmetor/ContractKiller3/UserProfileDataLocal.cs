/*
 * The local player's profile holds no data. Each getter reads Env.play at the moment it is called,
 * so it reflects changes made after the object was created. Drone weapons come from the rules
 * rather than from the inventory, and the ban flag is fixed at false.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class UserProfileDataLocal : IUserProfileData
    {
        public UserProfileDataLocal (){}

        public IEnumerable<string> GetEquippedWeaponsIds()
        { return Env.play.rules.gameState.Inventory.GetEquippedWeaponIds(); }

        public Dictionary<string, UpgradesData> GetUpgradesIds()
        { return Env.play.rules.gameState.Inventory.GetAllUpgrades(); }

        public string GetBaseUnitSetId()
        { return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet(); }

        public string GetBaseRoomSetId()
            { return Env.play.rules.gameState.Inventory.GetBaseRoomSet(); }

        public string GetEquippedBodySkinId()
        { return Env.play.rules.gameState.Inventory.GetEquippedBodySkin(); }

        public SupportDroneData64 GetDroneData()
        { return Env.play.rules.gameState.Inventory.GetSupportDrone(); }

        public IEnumerable<SupportDroneWeaponData64> GetDroneWeapons()
        { return Env.play.rules.GetEquippedSupportDroneWeaponsData(); }

        /// <summary>
        /// The local player is never reported as banned by this profile.
        /// </summary>
        public bool GetBan()
        { return false; }

        public long GetPersonalContributionExp()
        { return Env.play.rules.gameState.contribExp; }

        public int GetTrapLevel(string trapId)
        { return Env.play.GetTrapLevel(trapId); }
    }
}
