/*
 * Lowers a shared volume ratio while ducking senders play and raises it again once they finish.
 * Each sender added while ducking is enabled restarts the fade-out countdown, and the first one
 * starts a fade down to volumeRatio and subscribes a per-tick handler. Every tick drops senders no
 * longer in use, and after fadeOutDelay of real game time with none left it fades back to 1 and
 * unsubscribes. Listeners hear through OnVolumeEffectRatioChanged only when the ratio really
 * changes.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.SoundManager.Internals
{
	public class DuckingVolumeEffectImplementation : IDuckingVolumeEffect
	{
		GlobalDuckingSettings _config;
		bool _isActive;
		List<AudioSourceWrapper> _sourseList;
		IFadeValue _fadeValue;
		float _fadeOutDelay;
		float _lastUpdateTime;

		float _volumeEffectRatio = 1f;
		public event Action OnVolumeEffectRatioChanged;
		public float volumeEffectRatio
		{
			get
			{
				return _volumeEffectRatio;
			}
			private set
			{
				if (_volumeEffectRatio != value)
				{
					_volumeEffectRatio = value;
					if (OnVolumeEffectRatioChanged != null)
					{
						OnVolumeEffectRatioChanged();
					}
				}
			}
		}

		public DuckingVolumeEffectImplementation(GlobalDuckingSettings config)
		{
			_config = config;
			_sourseList = new List<AudioSourceWrapper>();
		}

		public void AddSender(AudioSourceWrapper sourse)
		{
			if (_config.enabled)
			{
				_sourseList.Add(sourse);
				DoDucking();
			}
		}

		void DoDucking()
		{
			_fadeOutDelay = _config.fadeOutDelay;

			if (!_isActive)
			{
				_isActive = true;

				DoFadeIn();

				UpdatePump.Instance.updateEvent.AddHandler(DuckingUpdate);
			}
		}

		void DoFadeIn()
		{
			// The fade helper is created lazily, starting from the current ratio, and then reused
			// for every later fade.
			if (_fadeValue == null)
				_fadeValue = new FadeValue(volumeEffectRatio);

			// Fade time scales with the distance still to travel: with fadeInTime 1, volumeRatio
			// 0.2 and the ratio at 0.6, the fade takes 1 × 0.4 / 0.8 = 0.5.
			float fadeTime = _config.fadeInTime * (volumeEffectRatio - _config.volumeRatio) / (1 - _config.volumeRatio);

			_fadeValue.Fade(_config.volumeRatio, fadeTime, value =>
			{
				volumeEffectRatio = value;
			});
		}

		void DoFadeOut()
		{
			if (_fadeValue == null)
				_fadeValue = new FadeValue(volumeEffectRatio);

			// Likewise, going from 0.6 back to 1 with fadeOutTime 2 and volumeRatio 0.2 takes 2 ×
			// 0.4 / 0.8 = 1.
			float fadeTime = _config.fadeOutTime * (1 - volumeEffectRatio) / (1 - _config.volumeRatio);

			_fadeValue.Fade(1, fadeTime, value =>
			{
				volumeEffectRatio = value;
			});
		}


		void DuckingUpdate()
		{
			_sourseList = _sourseList.FindAll(source => source.isUsed);

			if (_sourseList.Count == 0)
			{
				// The countdown only runs while no sender remains; a new sender resets it through
				// DoDucking.
				_fadeOutDelay -= UpdatePump.Instance.realGameTime - _lastUpdateTime;

				if (_fadeOutDelay < 0)
				{
					FinalizeDucking();
				}
			}

			// This is stamped every tick, even while senders remain, so each subtraction covers
			// only the time since the previous tick.
			_lastUpdateTime = UpdatePump.Instance.realGameTime;
		}

		void FinalizeDucking()
		{
			DoFadeOut();
			UpdatePump.Instance.updateEvent.RemoveHandler(DuckingUpdate);
			_isActive = false;
		}
	}
}
