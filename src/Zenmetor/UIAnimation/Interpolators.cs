/*
 * Easing curves for UI animation: GetInterpolator maps an easing type to one of the static
 * functions, each taking time t, start b, change c and duration d. UIAnimation calls them with b =
 * 0, c = 1, d = 1, so progress in 0..1 maps to an eased position. Bounce in-out is built from
 * bounceOut and its mirror, bounceIn.
 */
using System;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Easing curves in the (t, b, c, d) form: time t of duration d, from b by a change of c. At
	/// t = 0 each gives b and at t = d it gives b + c.
	/// </summary>
	public static class Interpolators
	{
		public enum EasingType
		{
			Linear,
			CircularIn,
			CircularOut,
			ExponentialOut,
			SinusoidalInOut,
			BackIn,
			BounceInOut,
		}

		public delegate float Interpolator(float t, float b, float c, float d);

		private const float BACK_OVERSHOOT = 1.70158f;

		public static Interpolator GetInterpolator(EasingType easingType)
		{
			switch (easingType)
			{
				case EasingType.Linear:
					return linear;
				case EasingType.CircularIn:
					return circIn;
				case EasingType.CircularOut:
					return circOut;
				case EasingType.ExponentialOut:
					return expoOut;
				case EasingType.SinusoidalInOut:
					return sineInOut;
				case EasingType.BackIn:
					return backIn;
				case EasingType.BounceInOut:
					return bounceInOut;
				default:
					// Reached only by a value outside the enum's members, such as a cast integer.
					throw new ArgumentOutOfRangeException("easingType", easingType, null);
			}
		}

		public static float linear(float t, float b, float c, float d)
		{
			return c * t / d + b;
		}

		public static float circIn(float t, float b, float c, float d)
		{
			t /= d;
			// t must stay within 0..d. Otherwise 1 - t*t goes negative and the square root gives
			// NaN.
			return -c * ((float)Math.Sqrt(1f - t * t) - 1f) + b;
		}

		public static float circOut(float t, float b, float c, float d)
		{
			t = t / d - 1f;
			return c * (float)Math.Sqrt(1f - t * t) + b;
		}

		public static float expoOut(float t, float b, float c, float d)
		{
			// The exponential alone ends short of c (1 - 2^-10 ≈ 0.999 at t = d), so t >= d
			// returns b + c exactly.
			return t >= d ? b + c : c * (1f - (float)Math.Pow(2.0, -10.0 * t / d)) + b;
		}

		public static float sineInOut(float t, float b, float c, float d)
		{
			return -c / 2f * ((float)Math.Cos(Math.PI * t / d) - 1f) + b;
		}

		public static float backIn(float t, float b, float c, float d)
		{
			t /= d;
			// The curve first dips below b: at t = 0.5 it gives 0.25 * (1.35079 - 1.70158) ≈
			// -0.088 of c.
			return c * t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT) + b;
		}

		public static float bounceInOut(float t, float b, float c, float d)
		{
			if (t < d / 2f)
			{
				// Doubling t maps the first half onto 0..d, and halving the result fits bounceIn
				// into b..b + c/2.
				return bounceIn(t * 2f, 0f, c, d) * 0.5f + b;
			}
			return bounceOut(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
		}

		private static float bounceIn(float t, float b, float c, float d)
		{
			return c - bounceOut(d - t, 0f, c, d) + b;
		}

		private static float bounceOut(float t, float b, float c, float d)
		{
			t /= d;
			// The constant 7.5625 is 2.75 squared, so the first arc reaches exactly c at t =
			// 1/2.75. The last arc ends at 0.984375 + 0.015625 = 1.
			if (t < 1f / 2.75f)
			{
				return c * (7.5625f * t * t) + b;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return c * (7.5625f * t * t + 0.75f) + b;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return c * (7.5625f * t * t + 0.9375f) + b;
			}
			t -= 2.625f / 2.75f;
			return c * (7.5625f * t * t + 0.984375f) + b;
		}
	}
}
