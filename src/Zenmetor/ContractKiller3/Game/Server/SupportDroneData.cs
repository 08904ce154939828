/*
 * Serializable drone slot with an id and an int Xp. An empty Id with zero Xp is the empty slot
 * that Clear restores, and Clone goes through the copy constructor, copying both fields.
 */
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class SupportDroneData
    {
        public string Id = string.Empty;
        public int Xp = 0;

        public SupportDroneData()
        {
        }

        public SupportDroneData(string id)
        {
            this.Id = id;
            this.Xp = 0;
        }

        public SupportDroneData(SupportDroneData data)
        {
            this.Id = data.Id;
            this.Xp = data.Xp;
        }

        public SupportDroneData Clone()
        {
            return new SupportDroneData(this);
        }

        public void Clear()
        {
            this.Id = string.Empty;
            this.Xp = 0;
        }
    }
}
