using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Turns its object between two local rotations, given as Euler angles in degrees.
	/// </summary>
	public class UIAnimationRotation : UIAnimation
	{
		public Vector3 from;
		public Vector3 to;

		protected override void Apply(float value)
		{
			cachedTransform.localEulerAngles = new Vector3(
				Lerp(from.x, to.x, value),
				Lerp(from.y, to.y, value),
				Lerp(from.z, to.z, value));
		}
	}
}
