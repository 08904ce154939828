/*
 * Supplies a rotation on demand through GetRotation.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3{
    public interface IRotationProvider{
        Quaternion GetRotation();
    }
}
