/*
 * Logger singleton for drone code, named in its constructor.
 */
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneLogger : LoggerSingleton<DroneLogger>
    {
        public DroneLogger() {
            SetLoggerName("AppLogger.DroneLogger");
        }
    }
}
