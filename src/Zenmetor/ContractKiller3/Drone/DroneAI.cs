/*
 * Defines what a drone AI drives: a state enum, the drone's movement and firing model, two sound
 * models, and IDroneAIControllable. IDroneAIControllable bundles the model, sound, messaging,
 * weapon, coroutine runner, room nodes and frontline controller into one handle. Movement and
 * firing are asynchronous, with callbacks on arrival or when a firing run finishes. Both sound
 * models are IDisposable and expose Update and a settable Position, so whoever owns them moves,
 * updates and disposes them.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone{
    public enum DroneModelStates{
        Sleep = 0,
        Idle = 1,
        ShootingWeak = 2,
        ShootingHard = 3,
        /// <summary>
        /// Dead is -1 while the other states run from 0 to 3, and casting a state to int gives
        /// exactly these values.
        /// </summary>
        Dead = -1
    }

    public interface IDroneModel{
        void StartSleep();
        void StartIdle();
        void StartDeath();
        void StartMoveToPosition(Vector3 target, Quaternion targetRotation, float speed, System.Action onArrived);
        void StartFiring(System.Action onFinished, bool isWeak);
        void StopFiring();
        void SetSpeed(float speed);
        void SetSmoothStop(bool smoothStopEnabled);
        void StartMoveToTransform(Transform target, Quaternion targetRotation, float speed, System.Action onArrived);
        void LockTarget(Zenmetor.Actor.DestructibleActor target);
        string DebugStatus();
    }

    public interface IDroneSoundModel: System.IDisposable{
        void Activate();
        void StartIdle();
        void StopIdle();
        void StartMove();
        void StopMove();
        void Shoot();
        void Die();
        void Update();
        UnityEngine.Vector3 Position{ get; set; }
    }

    public interface ISupportDroneSoundModel: System.IDisposable{
        void StartIdle();
        void StopIdle();
        void StartMove();
        void StopMove();
        void ShootMinigun();
        void ShootShieldgun();
        void ShootRocketLauncher();
        void ShootHealgun();
        void Die();
        void Update();
        UnityEngine.Vector3 Position{ get; set; }
    }

    public interface IDroneAIControllable{
        IDroneModel model{ get; }
        IDroneSoundModel soundModel{ get; }
        IStateMachineEventTriggerer messaging{ get; } 
        IDroneWeapon weapon{ get; }
        DroneRef droneRef{ get; }
        ICoroutineRunner runner{ get; }
        RoomNodes nodes{ get; }
        Vector3 position{ get; }
        INodePlacingBehaviour placingBehaviour{ get; }
        RoomFrontlineController frontlineController { get; }
    }
}
