using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Fades the UIPanel of its object, and so everything drawn in it, from one alpha to another.
	/// </summary>
	public class UIAnimationAlphaPanel : UIAnimation
	{
		public float from;
		public float to = 1f;

		private UIPanel _panel;

		public UIPanel panel
		{
			get
			{
				if (_panel == null)
				{
					_panel = GetComponent<UIPanel>();
				}
				return _panel;
			}
		}

		public UIAnimationAlphaPanel Setup(float from, float to, float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.from = from;
			this.to = to;
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			if (panel != null)
			{
				panel.alpha = Lerp(from, to, value);
			}
		}
	}
}
