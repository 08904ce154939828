using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Moves its object between two local positions (x and y; the depth stays).
	/// </summary>
	public class UIAnimationMoveAbsolute : UIAnimation
	{
		public Vector2 from;
		public Vector2 to;

		public UIAnimationMoveAbsolute Setup(Vector2 from, Vector2 to, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.from = from;
			this.to = to;
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			Vector3 position = cachedTransform.localPosition;
			position.x = Lerp(from.x, to.x, value);
			position.y = Lerp(from.y, to.y, value);
			cachedTransform.localPosition = position;
		}
	}
}
