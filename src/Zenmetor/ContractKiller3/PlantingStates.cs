using UnityEngine;

namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Internal states of a planting process: forward, pause, finish and stop.
    /// </summary>
    internal enum PlantingStates{
        Forward,
        Pause,
        Finish,
        Stop
    }
}
