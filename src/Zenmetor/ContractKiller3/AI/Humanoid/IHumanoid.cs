/*
 * Describes the contract for an AI humanoid's animated body. The enums name the poses it can take
 * when idle, moving, shooting or in cover, and IHumanoidModel switches between those states. Each
 * switch is asynchronous: the caller passes a callback, and that callback receives a narrower
 * interface (idle, covered, shooting or motion shooting) once the pose is ready. The caller then
 * uses that interface for actions in the new state. Relocation and motion-shooting calls take a
 * trajectory of points and report twice, once when motion starts and once on arrival. Aim points
 * are passed as Func<Vector3>, so the target is read through a delegate rather than fixed at call
 * time.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.AI.Humanoid{
    public enum IdlePoses{
        Standing,
        StandingAlt1,
        StandingAlt2,
        AlertedForward,
        AlertedBackward,
    }

	public enum MotionPoses{
		Walk,
		Run,
    }

    public enum ShootingPoses{
        OpenSpaceStanding,
        OpenSpaceCrouch,
        CoverCrouchInPlace,
        CoverCrouchStepOutLeft,
        CoverCrouchStepOutRight,
        CoverStandingStepOutRight,
        CoverStandingStepOutLeft,
    }

    public enum CoveredPoses{
        Crouch,
        StandRight,
        StandLeft,
    }

    public interface IHumanoidModel{
        Vector3 position{ get; }
        Vector3 direction{ get; }
        void Init(Vector3 position, Vector3 direction, AIHumanoidWeaponGrip grip, bool hipShooting);
        void ReInit(AIHumanoidWeaponGrip grip, bool hipShooting);
        void ToIdle(IdlePoses pose, Action<IHumanoidIdleModel> onReady);
        void ToCovered(CoveredPoses pose, Action<IHumanoidCoveredModel> onReady);

        void ToShooting(ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady);
        /// <summary>
        /// The humanoid follows trajectory and ends in idlePose facing finalDirection.
        /// onMotionStarted hands over the model for the moving phase, and onReady hands over the
        /// model for the arrived phase.
        /// </summary>
        void RelocateToIdle(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, IdlePoses idlePose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady);
        void RelocateToCovered(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, CoveredPoses coveredPose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady);
        void ToMotionShooting(Vector3[] trajectory, Func<Vector3> targeter, Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival);
        void Hit();
    }

    public interface IHumanoidIdleModel{
        void DoAction(IIdleActionDesc actionDesc, Action onComplete);
        void EnableLookAt(Func<Vector3> targeter);
        void DisableLookAt();
        void DoAlertWaving(Action onComplete);
    }

    public interface IHumanoidCoveredModel{
        void DoReload(Action onComplete);
        void DoIdleAnim(Action onComplete);
        void DoSwitchWeapon(Action onWeaponSwitched, Action onComplete);
    }

    public interface IHumanoidAction{
        void Abort();
        void Tick();
    }

    public interface IHumanoidShootingModel{
        void StartFiring(float shotInterval, Action onShot);
        void StartIdle();
        void DoReload(float duration, Action onComplete);
        /// <summary>
        /// Write-only, so callers can give the model a root rotation delegate but cannot read it
        /// back.
        /// </summary>
        Func<Vector3> rootRotationTargeter{ set; }
    }

    public interface IHumanoidMotionShootingModel{
        void StartFiring(float shotInterval, Action onShot);
        void StartIdle();
    }
}
