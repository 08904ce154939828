/*
 * Serializable armor record: an id plus suffered damage, which Reset sets back to zero.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ArmorData
    {
        public string Id;
        public float SufferedDamage;

        public void Reset()
        {
            SufferedDamage = 0f;
        }
    }
}
