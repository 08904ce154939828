/*
 * Serializable drone weapon entry with an id, an int Xp, an inventory position and a stack count;
 * Clone copies all four fields through the copy constructor.
 */
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class SupportDroneWeaponData
    {
        public string Id = string.Empty;
        public int Xp = 0;
        /// <summary>
        /// -1 marks an entry built without a position; the two-argument constructor sets a real
        /// one.
        /// </summary>
        public int Inventory_index = -1;
        public int Count = 1;

        public SupportDroneWeaponData()
        {
        }

        public SupportDroneWeaponData(string id, int index)
        {
            this.Id = id;
            this.Inventory_index = index;
            this.Xp = 0;
            this.Count = 1;
        }

        public SupportDroneWeaponData(SupportDroneWeaponData data)
        {
            this.Id = data.Id;
            this.Xp = data.Xp;
            this.Inventory_index = data.Inventory_index;
            this.Count = data.Count;
        }

        public SupportDroneWeaponData Clone()
        {
            return new SupportDroneWeaponData(this);
        }
    }
}
