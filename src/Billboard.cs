/*
 * Each frame, including in the editor, Update rolls Transform about its local Z axis to keep a
 * fixed orientation toward the main camera, measured in the plane perpendicular to the reference's
 * forward axis. It returns early when there is no target or no main camera. OnDrawGizmos draws the
 * same intermediate vectors as debug rays.
 */
using UnityEngine;


[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
	public Transform ReferenceTransform;
	public Transform Transform;

	private void Start ()
	{
			
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (Transform == null)
			return;
		
		if (Camera.main == null)
			return;


		// Falls back to Transform itself when no separate reference is set.
		Transform referenceTransform = ReferenceTransform == null ? Transform : ReferenceTransform;


		Vector3 ourToCamera = Camera.main.transform.position - referenceTransform.position;

		// Perpendicular to both the camera direction and forward, so it lies in the reference's
		// right/up plane; with the camera on the forward axis the cross product is zero.
		Vector3 incidenceProjection = Vector3.Cross (ourToCamera, referenceTransform.forward).normalized;

		float r12 = Vector3.Dot (referenceTransform.right, incidenceProjection);

		float r34 = Vector3.Dot (Vector3.Cross (referenceTransform.right, incidenceProjection), referenceTransform.forward);


		// Signed angle from right to that vector about forward, where r12 is its cosine and r34
		// its sine: a vector equal to right gives r12 = 1, r34 = 0, angle 0, and the opposite
		// vector gives 180.
		float angle = 180.0f * Mathf.Atan2 (r34, r12) / Mathf.PI;


		Transform.localRotation = Quaternion.AngleAxis (angle, Vector3.forward);

	}

		private void OnDrawGizmos ()
		{
		if (Camera.main == null)
			return;

		Transform referenceTransform = ReferenceTransform == null ? Transform : ReferenceTransform;


		Vector3 ourToCamera = Camera.main.transform.position - referenceTransform.position;

		Vector3 incidenceProjection = Vector3.Cross (ourToCamera, referenceTransform.forward);


		Debug.DrawRay (referenceTransform.position, referenceTransform.forward, Color.blue, 0.0f, true);
		Debug.DrawRay (referenceTransform.position, ourToCamera.normalized, Color.green, 0.0f, true);
		Debug.DrawRay (referenceTransform.position, incidenceProjection.normalized, Color.red, 0.0f, true);

		Quaternion rotationTo = Quaternion.FromToRotation(referenceTransform.right, incidenceProjection);

		Gizmos.DrawRay (referenceTransform.position, new Vector3 (rotationTo.x, rotationTo.y, rotationTo.z));
			
		}
}
