/*
 * Holds transform references for a store weapon model and marks its rotation pivot with a small
 * yellow gizmo sphere.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class StoreWeaponModel : MonoBehaviour {
		public const float GIZMO_SPHERE_RADIUS = 0.04f;

		public Transform Weapon;
		public Transform RotationPivot;
		public Transform SilencerDummy;

		void OnDrawGizmos() {
			if (RotationPivot != null) {
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(RotationPivot.position, GIZMO_SPHERE_RADIUS);
			}
		}
	}
}
