using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Animates a float parameter of the material of its object's UITexture (e.g. the time of a
	/// shader effect).
	/// </summary>
	public class UIAnimationUITextureShaderFloat : UIAnimation
	{
		public string parameter;
		public float from;
		public float to = 1f;

		private UITexture _texture;

		protected override void Apply(float value)
		{
			if (_texture == null)
			{
				_texture = GetComponent<UITexture>();
			}
			if (_texture == null || _texture.material == null || string.IsNullOrEmpty(parameter))
			{
				return;
			}
			_texture.material.SetFloat(parameter, Lerp(from, to, value));
		}
	}
}
