using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Distorts the look of its label through the shader of the distortion texture drawn with it:
	/// the strength goes from `from` to `to` (a blink starts distorted and settles).
	/// </summary>
	public class UIAnimationShaderDistortionTextureLabel : UIAnimation
	{
		public string parameter = "_Distortion";
		public float from = 1f;
		public float to;

		/// <summary>
		/// The distortion shown last.
		/// </summary>
		public float strength { get; private set; }

		public UIAnimationShaderDistortionTextureLabel Setup(float startDelay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			SetupTiming(startDelay, duration, easingType);
			return this;
		}

		protected override void Apply(float value)
		{
			strength = Lerp(from, to, value);
			UITexture texture = GetComponentInChildren<UITexture>();
			if (texture != null && texture.material != null)
			{
				texture.material.SetFloat(parameter, strength);
			}
		}
	}
}
