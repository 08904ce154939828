using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Types the text of its label in, letter by letter: the text the label has when the play
	/// starts is shown from empty to whole.
	/// </summary>
	public class UIAnimationTypingText : UIAnimation
	{
		private UILabel _label;
		private string _text;

		protected UILabel label
		{
			get
			{
				if (_label == null)
				{
					_label = GetComponent<UILabel>();
				}
				return _label;
			}
		}

		public UIAnimationTypingText Setup(float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void OnPlayStart()
		{
			_text = null;
		}

		protected override void Apply(float value)
		{
			if (label == null)
			{
				return;
			}
			ShowTyped(Mathf.Clamp01(value), string.Empty);
		}

		/// <summary>
		/// Shows the given share of the text, followed by the tail (e.g. a cursor).
		/// </summary>
		protected void ShowTyped(float share, string tail)
		{
			if (_text == null)
			{
				LabelLocalization localization = GetComponent<LabelLocalization>();
				_text = localization != null ? localization.currentText : label.text;
			}
			int count = Mathf.RoundToInt(_text.Length * share);
			label.text = _text.Substring(0, count) + tail;
		}
	}
}
