/*
 * Moves a float toward a target over real time, one step per tick of the shared update pump. Fade
 * stores the target and remaining time and hooks onFadeUpdate. Each tick moves the value by
 * elapsed time over the time that was left, so it reaches the target as time runs out.
 * FinalizeFade then snaps the value to the target and unhooks. The setter calls the callback only
 * when the value really changes.
 */
using System;

namespace Zenmetor.SoundManager.Internals
{
	public class FadeValue: IFadeValue
	{
		/// <summary>
		/// Each Fade call replaces this, so the empty lambda passed by the two-argument Fade
		/// silences a callback given to an earlier fade.
		/// </summary>
		private System.Action<float> _onChangedValue;

		private bool _isFade = false;
		private float _targetValue;
		private float _lastFadeTime;
		private float _startTime;
		private float _remainingTime;

		public FadeValue() : this(0f) {
		}

		public FadeValue(float value)
		{
			this.value = value;
			_remainingTime = 0f;
		}

		private float _value;
		public float value {
			get {
				return _value;
			}
			private set {
				if (_value != value) {
					_value = value;
					if (_onChangedValue != null) {
						_onChangedValue(_value);
					}
				}
			}
		}

		public void Fade(float value, float timeInSecond) {
			Fade (value, timeInSecond, (i) => {}); 
		}

		public void Fade(float targetValue, float timeInSecond, System.Action<float> onChangedValue) {
			this._lastFadeTime = UpdatePump.Instance.realGameTime;
			this._remainingTime = timeInSecond;
			this._onChangedValue = onChangedValue;
			this._targetValue = targetValue;
			// The flag stops a fade restarted midway from hooking its handler a second time; it
			// then just continues toward the new target over the new time.
			if (!this._isFade)
				UpdatePump.Instance.updateEvent.AddHandler(this.onFadeUpdate);
			this._isFade = true;
		}

		private void onFadeUpdate() {
			float snew = UpdatePump.Instance.realGameTime;
			float deltaTime = snew - _lastFadeTime;
			_remainingTime -= deltaTime;
			if (_remainingTime > 0) {
				// Example: value 0, target 1, and 0.5 s left after subtracting a 0.1 s frame gives
				// a step of 0.1 / 0.6, the share of the 0.6 s that was left before the frame.
				float deltaValue = (_targetValue - value) * (deltaTime / (_remainingTime + deltaTime));
				this.value += deltaValue;
			} else {
				this.FinalizeFade();
			}
			this._lastFadeTime = snew;
		}

		private void FinalizeFade() {
			this._remainingTime = 0f;
			this.value = this._targetValue;
			UpdatePump.Instance.updateEvent.RemoveHandler(this.onFadeUpdate);
			this._isFade = false;
		}

	}
}
