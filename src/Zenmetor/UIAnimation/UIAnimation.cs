using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Base of the UI animations: each kind changes one thing on its object (alpha, position,
	/// scale, text...) from its first to its last value, along an easing curve, frame by frame.
	/// A play runs: delayBeforeStart (the object is not touched), then the start (the first frame is
	/// shown and onAfterStart raised), then skipFramesAfterStart frames and delayAfterStart seconds
	/// on the first frame, then duration seconds to the last frame. A play that ends raises onFinish
	/// and then onComplete; Stop raises only onFinish.
	/// </summary>
	public abstract class UIAnimation : MonoBehaviour
	{
		/// <summary>
		/// Animations with a lod above this jump straight to their last frame (the graphics quality
		/// sets it: 0 on the weakest devices).
		/// </summary>
		public static int maximumLod = 3;

		private const float TIME_EPSILON = 0.0001f;

		/// <summary>
		/// A name to find the animation by among others on the same objects (e.g. "appear").
		/// </summary>
		public string id;
		public int lod;
		public float delayBeforeStart;
		public float delayAfterStart;
		public int skipFramesAfterStart;
		public float duration = 0.3f;
		public Interpolators.EasingType easingType = Interpolators.EasingType.Linear;
		public bool looped;
		/// <summary>
		/// A looped animation that goes back and forth instead of starting over.
		/// </summary>
		public bool pingPong;
		public bool ignoreTimeScale;
		/// <summary>
		/// Removes this animation component from its object once it has finished.
		/// </summary>
		public bool destroyOnFinish;
		/// <summary>
		/// How fast the animation's time runs: 2 plays it in half the time.
		/// </summary>
		public float speed = 1f;

		public Action onAfterStart;
		public Action onFinish;
		public Action onComplete;

		private Transform _cachedTransform;
		private bool _isPlaying;
		private bool _paused;
		private bool _started;
		private bool _backwards;
		private bool _returning;
		private float _delayLeft;
		private int _framesToSkip;
		private float _time;
		private float _factor;

		public Transform cachedTransform
		{
			get
			{
				if (_cachedTransform == null)
				{
					_cachedTransform = transform;
				}
				return _cachedTransform;
			}
		}

		public bool isPlaying
		{
			get { return _isPlaying; }
		}

		/// <summary>
		/// How far the current play has got, from 0 to 1, before easing.
		/// </summary>
		public float factor
		{
			get { return _factor; }
		}

		#region Playing

		/// <summary>
		/// Starts the animation from its beginning; an animation already running goes on.
		/// </summary>
		public UIAnimation Play()
		{
			if (_isPlaying && !_paused)
			{
				return this;
			}
			_backwards = false;
			Begin();
			return this;
		}

		/// <summary>
		/// Stops the animation if it runs (raising its onFinish), makes onFinish the given callback
		/// (none when null) and starts it over.
		/// </summary>
		public UIAnimation ForcePlay(Action onFinish = null)
		{
			Stop();
			this.onFinish = onFinish;
			_backwards = false;
			Begin();
			return this;
		}

		/// <summary>
		/// Plays from the last frame back to the first.
		/// </summary>
		public UIAnimation PlayBackwards()
		{
			_backwards = true;
			Begin();
			return this;
		}

		/// <summary>
		/// Ends a running animation where it is and raises onFinish.
		/// </summary>
		public UIAnimation Stop()
		{
			if (!_isPlaying)
			{
				return this;
			}
			_isPlaying = false;
			_paused = false;
			onFinish.InvokeEvent();
			AfterFinish();
			return this;
		}

		/// <summary>
		/// Holds a running animation on its current frame until Resume. Play after Pause starts it
		/// over.
		/// </summary>
		public UIAnimation Pause()
		{
			if (_isPlaying)
			{
				_paused = true;
			}
			return this;
		}

		public UIAnimation Resume()
		{
			_paused = false;
			return this;
		}

		public UIAnimation SetFirstFrame()
		{
			_factor = 0f;
			Apply(0f);
			return this;
		}

		public UIAnimation SetLastFrame()
		{
			_factor = 1f;
			Apply(1f);
			return this;
		}

		#endregion

		#region Settings

		public UIAnimation SetSkipFrame(int frames)
		{
			skipFramesAfterStart = frames;
			return this;
		}

		public UIAnimation SetDelayBeforeStart(float delay)
		{
			delayBeforeStart = delay;
			return this;
		}

		public UIAnimation SetOnFinish(Action action)
		{
			onFinish = action;
			return this;
		}

		public UIAnimation SetLoopParameters(bool looped, bool pingPong)
		{
			this.looped = looped;
			this.pingPong = pingPong;
			return this;
		}

		/// <summary>
		/// The whole time of one play, in seconds of the animation's own speed.
		/// </summary>
		internal float GetTotalTime()
		{
			float total = delayBeforeStart + delayAfterStart + duration;
			return speed > 0f ? total / speed : total;
		}

		protected void SetupTiming(float startDelay, float duration, Interpolators.EasingType easingType)
		{
			delayAfterStart = startDelay;
			this.duration = duration;
			this.easingType = easingType;
		}

		#endregion

		/// <summary>
		/// Called when a play starts, before its first frame is shown.
		/// </summary>
		protected virtual void OnPlayStart()
		{
		}

		/// <summary>
		/// Shows the frame at the eased position: 0 is the first frame, 1 the last (curves such as
		/// BackIn go a little outside).
		/// </summary>
		protected abstract void Apply(float value);

		private void Update()
		{
			if (!_isPlaying || _paused)
			{
				return;
			}

			float delta = (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			if (!_started)
			{
				_delayLeft -= delta;
				if (_delayLeft <= TIME_EPSILON)
				{
					StartNow();
				}
				return;
			}
			if (_framesToSkip > 0)
			{
				_framesToSkip--;
				return;
			}

			_time += delta;
			float t = _time - delayAfterStart;
			if (t < 0f)
			{
				return;
			}
			if (duration > TIME_EPSILON && t < duration - TIME_EPSILON)
			{
				Show(t / duration);
				return;
			}

			if (!looped)
			{
				Show(1f);
				Complete();
				return;
			}

			// The next round starts at once, without the delay, carrying the time over.
			float over = duration > TIME_EPSILON ? Mathf.Max(0f, t - duration) % duration : 0f;
			_time = delayAfterStart + over;
			if (pingPong)
			{
				_returning = !_returning;
			}
			OnPlayStart();
			Show(duration > TIME_EPSILON ? over / duration : 0f);
		}

		private void Begin()
		{
			_isPlaying = true;
			_paused = false;
			_started = false;
			_returning = false;
			_delayLeft = delayBeforeStart;
			if (_delayLeft <= TIME_EPSILON)
			{
				StartNow();
			}
		}

		private void StartNow()
		{
			_started = true;
			_time = 0f;
			_framesToSkip = skipFramesAfterStart;
			OnPlayStart();

			if (lod > maximumLod)
			{
				Show(1f);
				onAfterStart.InvokeEvent();
				Complete();
				return;
			}

			Show(0f);
			onAfterStart.InvokeEvent();
		}

		private void Show(float progress)
		{
			_factor = progress;
			float position = progress;
			if (_returning)
			{
				position = 1f - position;
			}
			if (_backwards)
			{
				position = 1f - position;
			}
			Apply(Interpolators.GetInterpolator(easingType)(position, 0f, 1f, 1f));
		}

		private void Complete()
		{
			_isPlaying = false;
			_paused = false;
			onFinish.InvokeEvent();
			onComplete.InvokeEvent();
			AfterFinish();
		}

		private void AfterFinish()
		{
			// A callback may have started the animation again.
			if (destroyOnFinish && !_isPlaying)
			{
				Destroy(this);
			}
		}

		protected static float Lerp(float from, float to, float value)
		{
			return from + (to - from) * value;
		}
	}
}
