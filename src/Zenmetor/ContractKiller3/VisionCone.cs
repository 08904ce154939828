using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What a unit sees: a cone from the unit's eyes along its forward, length long, with a base of
	/// baseWidth at the eyes that widens by the angle. The colour only shows it in the editor.
	/// </summary>
	public class VisionCone : MonoBehaviour
	{
		public float length = 10f;
		public float baseWidth;
		public float angle = 180f;
		public Color color = Color.red;

		public void SetVisibleParameters(float length, float baseWidth, float angle, Color color)
		{
			this.length = length;
			this.baseWidth = baseWidth;
			this.angle = angle;
			this.color = color;
		}

		/// <summary>
		/// A cone of 180 degrees or more sees everything within its length in front (or around).
		/// </summary>
		public bool IsPointInCone(Vector3 point)
		{
			Vector3 toPoint = point - transform.position;
			if (toPoint.magnitude > length)
				return false;

			float halfAngle = Mathf.Clamp(angle, 0f, 360f) * 0.5f;
			if (halfAngle >= 90f)
				return Vector3.Angle(transform.forward, toPoint) <= halfAngle;

			float along = Vector3.Dot(toPoint, transform.forward);
			if (along < 0f)
				return false;

			Vector3 side = toPoint - transform.forward * along;
			return side.magnitude <= baseWidth * 0.5f + Mathf.Tan(halfAngle * Mathf.Deg2Rad) * along;
		}
	}
}
