using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Ready-made animations of the screens: numbers that count to a new value, bars that slide to
	/// a new value, texts that type in, the tutorial's blinking highlight.
	/// </summary>
	public static partial class UIAnimationPresets
	{
		private const float COUNT_DURATION = 0.5f;
		private const float VALUE_DURATION = 0.5f;
		private const float TEXT_STICKING = 0.2f;
		private const float TEXT_DURATION = 0.5f;
		private const string TUTORIAL_BLINKING_ID = "TutorialBlinking";
		private const float TUTORIAL_BLINKING_ALPHA = 0.3f;
		private const float TUTORIAL_BLINKING_PERIOD = 0.5f;
		private const float SMALL_BLINK_STRENGTH = 0.3f;
		private const float SMALL_BLINK_DURATION = 0.3f;

		#region Counting

		public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float value, Func<float, string> format)
		{
			return SetCountAndAnimate(label, value, 0f, COUNT_DURATION, format);
		}

		public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float value, float delay, Func<float, string> format)
		{
			return SetCountAndAnimate(label, value, delay, COUNT_DURATION, format);
		}

		/// <summary>
		/// Counts the label from the value it shows (0 the first time) up or down to the new value.
		/// </summary>
		public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float value, float delay, float duration, Func<float, string> format)
		{
			UIAnimationCountText count = label.GetComponent<UIAnimationCountText>();
			float from = 0f;
			if (count == null)
			{
				count = label.gameObject.AddComponent<UIAnimationCountText>();
			}
			else
			{
				from = count.value;
			}
			count.Setup(from, value, delay, duration, Interpolators.EasingType.Linear, format);
			count.ForcePlay();
			return count;
		}

		#endregion

		#region Bars

		public static UIAnimationCustomFieldFloat SetValueAndAnimate(UISlider slider, float value)
		{
			return SetValueAndAnimate(slider, value, 0f, VALUE_DURATION);
		}

		/// <summary>
		/// Slides the slider from its value to the new one.
		/// </summary>
		public static UIAnimationCustomFieldFloat SetValueAndAnimate(UISlider slider, float value, float delay, float duration)
		{
			return AnimateField(slider, "value", slider.value, value, delay, duration);
		}

		/// <summary>
		/// Slides the second bar of a two-value slider from its value to the new one.
		/// </summary>
		public static UIAnimationCustomFieldFloat SetValue2AndAnimate(UITwoValuesSlider slider, float value, float delay, float duration)
		{
			return AnimateField(slider, "value2", slider.value2, value, delay, duration);
		}

		private static UIAnimationCustomFieldFloat AnimateField(Component component, string field, float from, float to, float delay, float duration)
		{
			UIAnimationCustomFieldFloat animation = null;
			foreach (UIAnimationCustomFieldFloat existing in component.GetComponents<UIAnimationCustomFieldFloat>())
			{
				if (existing.component == component && existing.field == field)
				{
					animation = existing;
					break;
				}
			}
			if (animation == null)
			{
				animation = component.gameObject.AddComponent<UIAnimationCustomFieldFloat>();
				animation.component = component;
				animation.field = field;
			}
			animation.from = from;
			animation.to = to;
			animation.delayAfterStart = delay;
			animation.duration = duration;
			animation.easingType = Interpolators.EasingType.Linear;
			animation.ForcePlay();
			return animation;
		}

		#endregion

		#region Texts

		public static UIAnimationTypingTextWithSticking SetTextAndAnimate(LabelLocalization label, string text)
		{
			return SetTextAndAnimate(label, text, TEXT_STICKING, 0f, TEXT_DURATION);
		}

		/// <summary>
		/// Puts the text on the label and types it in: the cursor sticks for stickingDuration
		/// before and after typing that takes duration, all after delay.
		/// </summary>
		public static UIAnimationTypingTextWithSticking SetTextAndAnimate(LabelLocalization label, string text, float stickingDuration, float delay, float duration)
		{
			label.nonLocalizedText = text;
			UIAnimationTypingTextWithSticking typing = label.gameObject.GetComponent<UIAnimationTypingTextWithSticking>();
			if (typing == null)
			{
				typing = label.gameObject.AddComponent<UIAnimationTypingTextWithSticking>();
			}
			typing.Setup(delay, stickingDuration, duration, stickingDuration, Interpolators.EasingType.Linear);
			typing.ForcePlay();
			return typing;
		}

		#endregion

		#region Blinking

		/// <summary>
		/// Makes a widget pulse its alpha until StopTutorialBlinking, to point the player at it.
		/// </summary>
		public static void StartTutorialBlinking(UIWidget widget)
		{
			if (widget == null)
			{
				return;
			}
			UIAnimationAlpha blinking = FindTutorialBlinking(widget);
			if (blinking == null)
			{
				blinking = widget.gameObject.AddComponent<UIAnimationAlpha>();
				blinking.id = TUTORIAL_BLINKING_ID;
			}
			blinking.Setup(1f, TUTORIAL_BLINKING_ALPHA, 0f, TUTORIAL_BLINKING_PERIOD, Interpolators.EasingType.SinusoidalInOut)
				.SetLoopParameters(true, true)
				.Play();
		}

		/// <summary>
		/// Ends the blinking and leaves the widget fully visible.
		/// </summary>
		public static void StopTutorialBlinking(UIWidget widget)
		{
			if (widget == null)
			{
				return;
			}
			UIAnimationAlpha blinking = FindTutorialBlinking(widget);
			if (blinking != null)
			{
				blinking.Stop();
				blinking.SetFirstFrame();
			}
		}

		private static UIAnimationAlpha FindTutorialBlinking(UIWidget widget)
		{
			foreach (UIAnimationAlpha alpha in widget.GetComponents<UIAnimationAlpha>())
			{
				if (alpha.id == TUTORIAL_BLINKING_ID)
				{
					return alpha;
				}
			}
			return null;
		}

		/// <summary>
		/// A short flash of distortion that settles; Setup may change its timing afterwards.
		/// </summary>
		public static UIAnimationShaderDistortionTextureLabel SetupPresetSmallBlink(UIAnimationShaderDistortionTextureLabel animation)
		{
			animation.from = SMALL_BLINK_STRENGTH;
			animation.to = 0f;
			animation.Setup(0f, SMALL_BLINK_DURATION, Interpolators.EasingType.Linear);
			return animation;
		}

		#endregion
	}
}
