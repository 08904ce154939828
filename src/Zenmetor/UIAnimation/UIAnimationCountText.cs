using System;
using System.Globalization;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Counts the number on its label from one value to another, writing each value through
	/// formatFunc (whole numbers when there is none).
	/// </summary>
	public class UIAnimationCountText : UIAnimation
	{
		public float from;
		public float to;
		public Func<float, string> formatFunc;

		private LabelLocalization _localization;
		private UILabel _label;

		/// <summary>
		/// The value shown last.
		/// </summary>
		public float value { get; private set; }

		public UIAnimationCountText Setup(float from, float to, float startDelay, float duration, Interpolators.EasingType easingType, Func<float, string> formatFunc)
		{
			this.from = from;
			this.to = to;
			this.formatFunc = formatFunc;
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			this.value = Lerp(from, to, value);
			string text = formatFunc != null
				? formatFunc(this.value)
				: Mathf.RoundToInt(this.value).ToString(CultureInfo.InvariantCulture);

			if (_localization == null)
			{
				_localization = GetComponent<LabelLocalization>();
			}
			if (_localization != null)
			{
				_localization.nonLocalizedText = text;
				return;
			}
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
			}
			if (_label != null)
			{
				_label.text = text;
			}
		}
	}
}
