/*
 * Returns a unit's DefensiveUnitRef config entry.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3{
    public interface IUnitFromConfig{
        DefensiveUnitRef GetConfigRef();
    }
}
