/*
 * Holds a store drone model's rotation pivot plus lists of weapon slot transforms and drone weapon
 * types, and marks the pivot in the editor.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Model;
    using System.Collections.Generic;
    using UnityEngine;

    public class StoreSupportDroneModel : MonoBehaviour
    {
        public Transform RotationPivot;
        public const float GIZMO_SPHERE_RADIUS = 0.04f;
        public List<Transform> WeaponSlots = new List<Transform>();
        public List<DroneWeaponType> WeaponTypes = new List<DroneWeaponType>();

        /// <summary>
        /// Draws a small yellow sphere at the pivot whenever a pivot is assigned.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (this.RotationPivot != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(this.RotationPivot.position, GIZMO_SPHERE_RADIUS);
            }
        }
    }
}
