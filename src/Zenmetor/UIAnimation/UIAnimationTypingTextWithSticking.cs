using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Types the text in like UIAnimationTypingText, with a cursor that sticks to the end of the
	/// typed part: alone for a while before the typing, and for a while after it before it goes.
	/// </summary>
	public class UIAnimationTypingTextWithSticking : UIAnimationTypingText
	{
		private const string CURSOR = "_";

		public float stickingBefore;
		public float typingDuration;
		public float stickingAfter;

		/// <summary>
		/// The play lasts stickingBefore + typingDuration + stickingAfter seconds after its delay.
		/// </summary>
		public UIAnimationTypingTextWithSticking Setup(float startDelay, float stickingBefore, float typingDuration, float stickingAfter, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.stickingBefore = stickingBefore;
			this.typingDuration = typingDuration;
			this.stickingAfter = stickingAfter;
			SetupTiming(startDelay, stickingBefore + typingDuration + stickingAfter, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			if (label == null)
			{
				return;
			}
			float time = Mathf.Clamp01(value) * duration;
			if (value >= 1f || time >= stickingBefore + typingDuration + stickingAfter)
			{
				ShowTyped(1f, string.Empty);
			}
			else if (time <= stickingBefore)
			{
				ShowTyped(0f, CURSOR);
			}
			else if (time < stickingBefore + typingDuration)
			{
				ShowTyped((time - stickingBefore) / typingDuration, CURSOR);
			}
			else
			{
				ShowTyped(1f, CURSOR);
			}
		}
	}
}
