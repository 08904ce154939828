/*
 * Drone weapon entry with a long Xp and a long Count. A new entry holds one item at Xp 0, and
 * Clone copies all four fields through the copy constructor.
 */
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class SupportDroneWeaponData64
    {
        public string Id = string.Empty;
        public long Xp = 0;
        /// <summary>
        /// Stays -1 when the parameterless constructor is used, until a position is assigned.
        /// </summary>
        public int Inventory_index = -1;
        public long Count = 1;

        public SupportDroneWeaponData64()
        {
        }

        public SupportDroneWeaponData64(string id, int index)
        {
            this.Id = id;
            this.Inventory_index = index;
            this.Xp = 0;
            this.Count = 1;
        }

        public SupportDroneWeaponData64(SupportDroneWeaponData64 data)
        {
            this.Id = data.Id;
            this.Xp = data.Xp;
            this.Inventory_index = data.Inventory_index;
            this.Count = data.Count;
        }

        public SupportDroneWeaponData64 Clone()
        {
            return new SupportDroneWeaponData64(this);
        }
    }
}
