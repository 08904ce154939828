/*
 * Sets the x and y of its object's local scale from `from` to `to` on each Apply, and leaves z as
 * it is.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Scales its object between two local scales (x and y; the z scale stays).
	/// </summary>
	public class UIAnimationScaleAbsolute : UIAnimation
	{
		public Vector2 from = Vector2.one;
		public Vector2 to = Vector2.one;

		public UIAnimationScaleAbsolute Setup(float from, float to, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			// This is the uniform form: Setup(0.5f, 1f, ...) scales from (0.5, 0.5) to (1, 1).
			return Setup(new Vector2(from, from), new Vector2(to, to), startDelay, duration, easingType);
		}

		public UIAnimationScaleAbsolute Setup(Vector2 from, Vector2 to, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.from = from;
			this.to = to;
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			// The current scale is read first so that its z is written back unchanged.
			Vector3 scale = cachedTransform.localScale;
			scale.x = Lerp(from.x, to.x, value);
			scale.y = Lerp(from.y, to.y, value);
			cachedTransform.localScale = scale;
		}
	}
}
