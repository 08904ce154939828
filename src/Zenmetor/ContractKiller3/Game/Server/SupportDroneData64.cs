/*
 * Drone slot with a long Xp. This is the form GetSupportDronePower reads, where an empty Id gives
 * power 0, so Clear leaves a slot worth nothing. Clone copies both fields.
 */
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class SupportDroneData64
    {
        public string Id = string.Empty;
        public long Xp = 0;

        public SupportDroneData64()
        {
        }

        public SupportDroneData64(string id)
        {
            this.Id = id;
            this.Xp = 0;
        }

        public SupportDroneData64(SupportDroneData64 data)
        {
            this.Id = data.Id;
            this.Xp = data.Xp;
        }

        public SupportDroneData64 Clone()
        {
            return new SupportDroneData64(this);
        }

        public void Clear()
        {
            this.Id = string.Empty;
            this.Xp = 0;
        }
    }
}
