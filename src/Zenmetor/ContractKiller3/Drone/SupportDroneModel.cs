/*
 * Drone body that stores its weapon mount slots and turns itself each LateUpdate. It first drops a
 * destroyed target. While moving, it faces along its path, blending from the rotation left after a
 * node transition. With a live target, it faces that target instead. Finally it caps the total
 * turn for the frame at _angleSpeed degrees per second, measured from the rotation the frame
 * started with.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Drone
{
    public class SupportDroneModel : DroneModel
    {
        /// <summary>
        /// Parallel to WeaponTypes: SupportDrone finds a weapon's type index in WeaponTypes and
        /// mounts the weapon under the slot at that same index.
        /// </summary>
        public List<Transform> WeaponSlots = new List<Transform>();
        public List<DroneWeaponType> WeaponTypes = new List<DroneWeaponType>();

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsTrackingTarget()
        {
            return _target != null;
        }

        protected override void LateUpdate()
        {
            // Kept before any change so the final RotateTowards limits the whole turn made this
            // frame.
            Quaternion bodyRotation = transform.rotation;
            if (_target != null && _target.destructible.isDestructed)
            {
                _target = null;
            }

            if (_isMoving)
            {
                base.LateUpdate();
                Vector3 targetDirection = _targetPosition - transform.position; // direction in which drone goes
                // A zero-length direction is skipped because LookRotation cannot face it.
                if (_target == null && !Mathf.Approximately(targetDirection.sqrMagnitude, 0f))
                {
                    // For example, at half of full speed the drone faces halfway between the two
                    // rotations; Slerp clamps the factor once the speed ratio reaches 1.
                    transform.rotation = Quaternion.Slerp(
                                                                _targetRotation, // rotation after node transition
                                                                Quaternion.LookRotation(targetDirection.normalized), // rotation in direction drone is going
                                                                _currentSpeed / _speed); // drone starts rotation at starting to move and ends at reaching its acceleration
                }
            }

            if (_target != null)
            {
                Vector3 targetDirection = _target.transform.position - transform.position; // direction to target
                _targetRotation = Quaternion.LookRotation(targetDirection);
                transform.rotation = _targetRotation;
            }

            // With _angleSpeed 90 and a 0.02 s frame, the drone turns at most 1.8 degrees, even if
            // it has snapped to face a target above.
            transform.rotation = Quaternion.RotateTowards(bodyRotation, transform.rotation, _angleSpeed * Time.deltaTime);
        }
    }
}
