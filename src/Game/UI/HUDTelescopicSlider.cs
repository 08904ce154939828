using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Game.UI
{
	/// <summary>
	/// The zoom slider of a telescopic scope: it sets the field of view of the camera between the
	/// weapon's zoom limits and shows the zoom as the weapon's "x N" multiplier, e.g. x4 to x8.
	/// </summary>
	public class HUDTelescopicSlider : MonoBehaviour
	{
		public UISlider Slider;
		public LabelLocalization MultiplierLabel;

		private float _fovMin;
		private float _fovMax;
		private float _multiplierMin;
		private float _multiplierMax;
		private bool _initialized;

		/// <summary>
		/// fov is the field of view at the slider's start and fovMax at its end; the multipliers are
		/// the zoom shown at each end.
		/// </summary>
		public void Init(float fov, float fovMax, float multiplierMin, float multiplierMax)
		{
			_fovMin = fov;
			_fovMax = fovMax;
			_multiplierMin = multiplierMin;
			_multiplierMax = multiplierMax;
			_initialized = true;

			if (Slider != null)
			{
				EventDelegate.Set(Slider.onChange, OnSliderChanged);
				Slider.value = 0f;
			}
			Apply(0f);
		}

		private void OnSliderChanged()
		{
			if (_initialized)
			{
				Apply(Slider.value);
			}
		}

		private void Apply(float value)
		{
			Camera camera = Camera.main;
			if (camera != null)
			{
				camera.fieldOfView = Mathf.Lerp(_fovMin, _fovMax, value);
			}

			if (MultiplierLabel != null)
			{
				MultiplierLabel.nonLocalizedText = string.Format("x{0:0.#}", Mathf.Lerp(_multiplierMin, _multiplierMax, value));
			}
		}
	}
}
