/*
 * Plain per-unit damage factor, health factor and level, all zero by default.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UnitMetaData
    {
        public float DamageFactor = 0f;
        public float HealthFactor = 0f;
        public int Level = 0;
    }
}
