using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Fades the widget (or other UI rectangle) of its object from one alpha to another; with
	/// animateChildren, every widget below the object as well.
	/// </summary>
	public class UIAnimationAlpha : UIAnimation
	{
		public float from;
		public float to = 1f;
		public bool animateChildren;

		private UIRect[] _targets;

		public UIAnimationAlpha Setup(float from, float to, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.from = from;
			this.to = to;
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void OnPlayStart()
		{
			_targets = null;
		}

		protected override void Apply(float value)
		{
			if (_targets == null)
			{
				_targets = animateChildren ? GetComponentsInChildren<UIRect>(true) : GetComponents<UIRect>();
			}
			float alpha = Lerp(from, to, value);
			foreach (UIRect target in _targets)
			{
				if (target != null)
				{
					target.alpha = alpha;
				}
			}
		}
	}
}
