using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// One pooled source on an object of its own under the pool's object. It keeps the engine
	/// source's settings and its play state itself: a play runs for the clip's length (forever when
	/// looping), and a source without a clip does not start, as an engine source without a clip.
	/// The volume it would give the engine is the sound's volume times the fade, the global volume
	/// of the owner's type and, for music, the ducking ratio.
	/// </summary>
	public class AudioSourceWrapper : IAudioSourceWrapper
	{
		private SoundManagerImplementation _soundManager;
		private GameObject _gameObject;
		private List<ISoundFilter> _filters = new List<ISoundFilter>();
		private IAudioSourceOwner _owner;
		private bool _isUsed;
		private bool _isPlaying;
		private bool _isPaused;
		private bool _subscribed;
		private float _playStartTime;
		private float _playedBeforePause;
		private float _fadeRatio = 1f;
		private float _fadeFrom;
		private float _fadeTo = 1f;
		private float _fadeStartTime;
		private float _fadeTime;
		private float _outputVolume;
		private ScheduledAction _scheduledEnd = new ScheduledAction();

		public AudioSourceWrapper(SoundManagerImplementation soundManager, Transform parent, string name)
		{
			_soundManager = soundManager;
			_gameObject = new GameObject(name);
			_gameObject.transform.parent = parent;

			pitch = 1f;
			volume = 1f;
			dopplerLevel = 1f;
			rolloffMode = AudioRolloffMode.Logarithmic;
			minDistance = 1f;
			maxDistance = 500f;
			panLevel = 1f;
		}

		#region Settings

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; }
		public float volume { get; set; }
		public bool bypassEffects { get; set; }
		public float dopplerLevel { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public float panLevel { get; set; }
		public float spread { get; set; }

		public Vector3 position
		{
			get { return _gameObject.transform.position; }
			set { _gameObject.transform.position = value; }
		}

		#endregion

		/// <summary>
		/// Setting a new owner takes the source from the old one: it is told, and the source stops.
		/// </summary>
		public IAudioSourceOwner owner
		{
			get { return _owner; }
			set
			{
				if (_owner != null && _owner != value && _isUsed)
				{
					IAudioSourceOwner previous = _owner;
					StopNow();
					previous.OnAudioSourceRevoked();
				}
				_owner = value;
			}
		}

		/// <summary>
		/// From the moment the pool hands the source out until it stops.
		/// </summary>
		public bool isUsed
		{
			get { return _isUsed; }
		}

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		/// <summary>
		/// The volume the engine source would have now.
		/// </summary>
		public float outputVolume
		{
			get { return _outputVolume; }
		}

		/// <summary>
		/// Called by the pool when it hands the source to an owner.
		/// </summary>
		public void Take(IAudioSourceOwner newOwner)
		{
			owner = newOwner;
			_isUsed = true;
		}

		public void Play(float fadeInTime)
		{
			if (clip == null)
			{
				StopNow();
				return;
			}

			_scheduledEnd.Schedule(0f, null, null);
			float now = UpdatePump.Instance.realGameTime;
			if (_isPaused)
			{
				_playStartTime = now - _playedBeforePause;
				_isPaused = false;
			}
			else if (!_isPlaying)
			{
				_playStartTime = now;
				_fadeRatio = 0f;
			}
			_isPlaying = true;
			_isUsed = true;

			FadeTo(1f, fadeInTime);
			foreach (ISoundFilter filter in _filters)
			{
				filter.OnSourcePlay();
			}
			_soundManager.OnPlay(this);
			UpdateSourceVolume();
			Subscribe();
		}

		public void Stop(float fadeOutTime)
		{
			if (!_isPlaying || fadeOutTime <= 0f)
			{
				StopNow();
				return;
			}
			FadeTo(0f, fadeOutTime);
			_scheduledEnd.Schedule(fadeOutTime, args => StopNow(), null);
		}

		public void Pause(float fadeOutTime)
		{
			if (!_isPlaying)
			{
				return;
			}
			if (fadeOutTime <= 0f)
			{
				PauseNow();
				return;
			}
			FadeTo(0f, fadeOutTime);
			_scheduledEnd.Schedule(fadeOutTime, args => PauseNow(), null);
		}

		public void InvokeDucking()
		{
			_soundManager.OnInvokeDucking(this);
		}

		public void AttachFilter(ISoundFilter filter)
		{
			filter.Attach(_gameObject);
			_filters.Add(filter);
		}

		public void ClearFilters()
		{
			foreach (ISoundFilter filter in _filters)
			{
				filter.Dispose();
			}
			_filters.Clear();
		}

		public void UpdateSourceVolume()
		{
			float ratio = 1f;
			if (_owner != null)
			{
				ratio = _soundManager.GetGlobalVolume(_owner.type) * _soundManager.GetDuckingVolumeEffectRatio(_owner.duckingType);
			}
			_outputVolume = volume * _fadeRatio * ratio;
		}

		/// <summary>
		/// Stops at once and destroys the source's object.
		/// </summary>
		public void Destroy()
		{
			StopNow();
			ClearFilters();
			GameObject.DestroyImmediate(_gameObject);
		}

		private void PauseNow()
		{
			_playedBeforePause = UpdatePump.Instance.realGameTime - _playStartTime;
			_isPlaying = false;
			_isPaused = true;
			Unsubscribe();
			foreach (ISoundFilter filter in _filters)
			{
				filter.OnSourcePause();
			}
			_soundManager.OnPause(this);
		}

		private void StopNow()
		{
			_scheduledEnd.Schedule(0f, null, null);
			bool wasActive = _isPlaying || _isPaused;
			_isPlaying = false;
			_isPaused = false;
			_isUsed = false;
			Unsubscribe();
			if (wasActive)
			{
				foreach (ISoundFilter filter in _filters)
				{
					filter.OnSourceStop();
				}
			}
			_soundManager.OnStop(this);
		}

		/// <summary>
		/// Starts a linear fade of the fade ratio from where it is now; a time of 0 sets it at once.
		/// </summary>
		private void FadeTo(float target, float time)
		{
			_fadeFrom = _fadeRatio;
			_fadeTo = target;
			_fadeStartTime = UpdatePump.Instance.realGameTime;
			_fadeTime = time;
			if (time <= 0f)
			{
				_fadeRatio = target;
			}
			UpdateSourceVolume();
			Subscribe();
		}

		/// <summary>
		/// Every frame while the source plays or fades: moves the fade on, and ends a play that is
		/// not looping once the clip has run its length at the source's pitch.
		/// </summary>
		private void OnUpdate()
		{
			float now = UpdatePump.Instance.realGameTime;
			if (_fadeRatio != _fadeTo)
			{
				float t = _fadeTime > 0f ? Mathf.Clamp01((now - _fadeStartTime) / _fadeTime) : 1f;
				_fadeRatio = Mathf.Lerp(_fadeFrom, _fadeTo, t);
				UpdateSourceVolume();
			}
			if (_isPlaying && !loop && clip != null && (now - _playStartTime) * Mathf.Abs(pitch) >= clip.length)
			{
				StopNow();
			}
			else if (!_isPlaying && _fadeRatio == _fadeTo)
			{
				Unsubscribe();
			}
		}

		private void Subscribe()
		{
			if (!_subscribed)
			{
				_subscribed = true;
				UpdatePump.Instance.updateEvent.AddHandler(OnUpdate);
			}
		}

		private void Unsubscribe()
		{
			if (_subscribed)
			{
				_subscribed = false;
				UpdatePump.Instance.updateEvent.RemoveHandler(OnUpdate);
			}
		}
	}
}
