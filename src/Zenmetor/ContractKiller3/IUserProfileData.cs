/*
 * Reads a player's profile: equipped weapon ids, upgrades keyed by id, base unit and room set ids,
 * body skin, ban flag, drone and drone weapons, personal contribution experience, and the level of
 * a given trap.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3{
    public interface IUserProfileData{
        IEnumerable<string> GetEquippedWeaponsIds();
        Dictionary<string, UpgradesData> GetUpgradesIds();
        string GetBaseUnitSetId();
        string GetBaseRoomSetId();
        string GetEquippedBodySkinId();
        bool GetBan();
        SupportDroneData64 GetDroneData();
        IEnumerable<SupportDroneWeaponData64> GetDroneWeapons();
        long GetPersonalContributionExp();
        int GetTrapLevel(string trapId);
    }
}
