/*
 * Fire-and-forget playback of a sample configuration. Each Play asks the configuration for a
 * source, moves it, and starts it if it is idle, recording the start for the minimum-interval
 * check. Construction takes one reference count on the configuration, and Dispose gives it back
 * only once.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class SampleEffect : ISoundEffect, IAudioSourceOwner
	{
		protected SampleEffectConfiguration _configuration;
		private bool _disposed;

		public SampleEffect(SampleEffectConfiguration configuration)
		{
			_configuration = configuration;
			_configuration.AddEffectReference();
		}

		public void Play()
		{
			Play(Vector3.zero);
		}

		public virtual void Play(Vector3 position)
		{
			IAudioSourceWrapper source = _configuration.GetSource(this);
			// Null means the interval or probability check refused the play, or the pool gave no
			// source.
			if (source == null)
				return;

			source.position = position;
			// A source that is already playing is only moved, not restarted.
			if (!source.isPlaying)
			{
				source.Play(_configuration.timingSettings.fadeInTime);
				_configuration.OnPlay();
			}
		}

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				_configuration.ReleaseEffectReference();
			}
		}

		public virtual ISoundEffectInstance SpawnInstance()
		{
			return new SampleEffectInstance(_configuration);
		}

		public virtual AudioType type { get { return _configuration.type; } }
		public virtual DuckingType duckingType { get { return _configuration.duckingSettings.duckingEffect; } }

		public virtual void OnAudioSourceRevoked()
		{
		}
	}
}
