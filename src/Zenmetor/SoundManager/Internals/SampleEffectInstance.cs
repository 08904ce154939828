/*
 * Controllable playback handle. It holds a counted reference on its configuration and fetches a
 * source lazily through the source property, fetching again whenever the pool has given the last
 * one to another owner. Play may trigger ducking, at once or after DuckingDelay, then starts the
 * source at the stored position. Stop and OnDestroy cancel any pending ducking. Dispose releases
 * the reference and queues the instance so the configuration calls OnDestroy later.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class SampleEffectInstance : ISoundEffectInstance, IAudioSourceOwner
	{
		protected SampleEffectConfiguration _configuration;
		IAudioSourceWrapper _audioSrc;
		protected Vector3 _position;
		private bool _disposed;

		ScheduledAction _shedulerForDucking = new ScheduledAction();

		protected IAudioSourceWrapper source
		{
			get
			{
				// A source whose owner changed has gone to another effect, so a new one is
				// requested, again through the interval and probability checks; the result may be
				// null.
				if (_audioSrc == null || _audioSrc.owner != this)
					_audioSrc = _configuration.GetSource(this);
				return _audioSrc;
			}
		}

		public SampleEffectInstance(SampleEffectConfiguration configuration)
		{
			_configuration = configuration;
			_configuration.AddEffectReference();
		}

		public virtual void Play()
		{
			if (source == null)
				return;

			if (_configuration.duckingSettings.duckingEffect == DuckingType.Ducking)
			{
				InvokeDucking();
			}

			PlayImplementation(null);
		}

		protected void InvokeDucking()
		{
			if (_configuration.duckingSettings.DuckingDelay == 0)
			{
				source.InvokeDucking();
			}
			else
			{
				_shedulerForDucking.Schedule(_configuration.duckingSettings.DuckingDelay, obj =>
				{
					source.InvokeDucking();
				}, null);
			}
		}

		protected void PlayImplementation(object[] args)
		{
			source.position = _position;
			if (!source.isPlaying)
			{
				source.Play(_configuration.timingSettings.fadeInTime);
				_configuration.OnPlay();
			}
		}

		public virtual void Stop()
		{
			// This is the same zero-delay, null-action schedule that OnDestroy uses to cancel
			// pending ducking.
			_shedulerForDucking.Schedule(0, null, null);
			// Only a source this instance still owns is stopped, with the configured fade-out.
			if (_audioSrc != null && _audioSrc.owner == this)
			{
				_audioSrc.Stop(_configuration.timingSettings.fadeOutTime);
			}
		}

		public virtual AudioType type { get { return _configuration.type; } }
		public virtual DuckingType duckingType { get { return _configuration.duckingSettings.duckingEffect; } }

		public virtual Vector3 position
		{
			set
			{
				// The position is always stored but is pushed to the source only while this
				// instance owns it; PlayImplementation applies the stored value on the next start.
				if (_audioSrc != null && _audioSrc.owner == this)
				{
					_audioSrc.position = value;
				}

				_position = value;
			}
			get
			{
				return _position;
			}
		}

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				_configuration.ReleaseEffectReference(this);
			}
		}

		public virtual void OnDestroy()
		{
			// No matter if effect was started or not
			// We must cancel any ducking actions
			// because SampleEffectInstance accociated with this action was destroyed
			_shedulerForDucking.Schedule(0, null, null);
		}

		public virtual void OnAudioSourceRevoked()
		{
		}
	}
}
