using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The HUD's full-screen cover: FadeIn brings it up to opaque and FadeOut takes it away, over
	/// the given real-time seconds (0 at once), in its BaseColor.
	/// </summary>
	public class FadeToBlack : MonoBehaviour
	{
		public UIWidget Cover;

		private float _from;
		private float _to;
		private float _startTime;
		private float _duration;
		private bool _fading;

		public Color BaseColor
		{
			get { return Cover.color; }
			set
			{
				// The colour is taken without its alpha, which the fade drives.
				Color color = value;
				color.a = Cover.alpha;
				Cover.color = color;
			}
		}

		public void FadeIn(float time)
		{
			StartFade(1f, time);
		}

		public void FadeOut(float time)
		{
			StartFade(0f, time);
		}

		private void StartFade(float to, float time)
		{
			_from = Cover.alpha;
			_to = to;
			_duration = time;
			_startTime = Env.realTime.SinceStartup;
			_fading = true;
			Cover.gameObject.SetActive(true);
			Apply();
		}

		private void Update()
		{
			if (_fading)
			{
				Apply();
			}
		}

		private void Apply()
		{
			float t = _duration <= 0 ? 1f : Mathf.Clamp01((Env.realTime.SinceStartup - _startTime) / _duration);
			Cover.alpha = Mathf.Lerp(_from, _to, t);

			if (t >= 1f)
			{
				_fading = false;
				// A cleared cover is switched off so it costs nothing to draw.
				if (_to <= 0f)
				{
					Cover.gameObject.SetActive(false);
				}
			}
		}
	}
}
