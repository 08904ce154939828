using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Slides its object in to where it stands ("here", its local position when first played) from
	/// an offset: Setup(0, -300, ...) comes up from 300 units below.
	/// </summary>
	public class UIAnimationMoveHere : UIAnimation
	{
		public Vector2 offset;

		private bool _hasHere;
		private Vector3 _here;

		public UIAnimationMoveHere Setup(float offsetX, float offsetY, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			offset = new Vector2(offsetX, offsetY);
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void OnPlayStart()
		{
			RememberHere();
		}

		protected override void Apply(float value)
		{
			RememberHere();
			float rest = 1f - value;
			cachedTransform.localPosition = new Vector3(_here.x + offset.x * rest, _here.y + offset.y * rest, _here.z);
		}

		private void RememberHere()
		{
			if (!_hasHere)
			{
				_here = cachedTransform.localPosition;
				_hasHere = true;
			}
		}
	}
}
