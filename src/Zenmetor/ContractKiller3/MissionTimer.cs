/*
 * Counts a mission's time limit down in whole seconds against the device UTC clock or the server
 * clock chosen at StartCountdown, and broadcasts each new remaining value through
 * MessageMissionTimeRemaining, which Awake must have cached before any countdown call. Update
 * subtracts the time elapsed since _lastSavedTime while the timer is active and unpaused. An
 * objective result stops the countdown, and pause messages freeze it only in device-time mode.
 */
using UnityEngine;

using Message = Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Used for setting the countdown timer to win/ fail a mission
	/// </summary>
	public class MissionTimer : MonoBehaviour,
		Message.ISubscriber,
		MessageObjectiveResult.ISubscriber,
		MessagePauseFinished.ISubscriber,
		MessagePauseStarted.ISubscriber
	{
		/// <summary>
		/// Cleared by OnObjectiveResult; while false, Update keeps moving _lastSavedTime to now, so
		/// time spent inactive is never charged after Activate.
		/// </summary>
		bool _active;
		bool _paused;
		bool _useServerTime;

		/// <summary>
		/// Set by PlayTimerUpdated; the update message goes out on the next active, unpaused frame,
		/// then the flag clears.
		/// </summary>
		bool _timerUpdated = false;

		int _seconds;
		System.DateTime _lastSavedTime;

		MessageMissionTimeRemaining _messageTimeRemaining;

		public MissionTimer()
		{
		}

		public void StartCountdown(int duration, bool useServerTime)
		{
			_useServerTime = useServerTime;
			_active = true;
			_paused = false;
			_lastSavedTime = GetCurrentTime();
			_seconds = Mathf.FloorToInt(duration);
			_messageTimeRemaining.Send(_seconds);
		}

		public void PlayTimerUpdated()
		{
			_timerUpdated = true;
		}

		/// <summary>
		/// Adjusts the timer by the provided amount of seconds.
		/// </summary>
		public void UpdateTimeBy(int seconds)
		{
			_seconds += seconds;
			_messageTimeRemaining.Send(_seconds);
		}

		public int TimeLeft()
		{
			return _seconds;
		}

		public void Awake()
		{
			_messageTimeRemaining = GameMessenger.Get<MessageMissionTimeRemaining>();

			GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
			GameMessenger.Get<MessagePauseStarted>().Subscribe(this);
			GameMessenger.Get<MessagePauseFinished>().Subscribe(this);
		}

		public void OnDestroy()
		{
			GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);
			GameMessenger.Get<MessagePauseStarted>().Unsubscribe(this);
			GameMessenger.Get<MessagePauseFinished>().Unsubscribe(this);
		}

		void Update()
		{
			if (_active)
			{
				if (!_paused)
				{
					System.DateTime currentTime = GetCurrentTime();

					// Whole seconds only: with 0.7 s elapsed deltaTime is 0 and the reference time
					// is kept, so time accumulates; at 1.4 s, 1 is subtracted and the reference
					// moves to now.
					int deltaTime = Mathf.FloorToInt((float)(currentTime - _lastSavedTime).TotalSeconds);

					if (TutorialProps.DisableMissionTimer || TutorialProps.IgnoreMissionTimer)
					{
						// In tutorial mode a step that would bring _seconds to zero or below is
						// dropped, so with 3 left and 5 elapsed the value stays at 3.
						if (_seconds - deltaTime <= 0)
						{
							deltaTime = 0;
						}
					}
					if (deltaTime > 0)
					{
						_seconds -= deltaTime;

						_lastSavedTime = currentTime;

						_messageTimeRemaining.Send(_seconds);
					}
					else if (deltaTime < 0)
					{
						// Time changed (moved back) on "Mobile Device"
						_lastSavedTime = currentTime;
					}

					if (_timerUpdated)
					{
						GameMessenger.Get<MessageMissionTimeUpdated>().Send();
						_timerUpdated = false;
					}
				}
			}
			else
			{
				_lastSavedTime = GetCurrentTime();
			}
		}

		System.DateTime GetCurrentTime()
		{
			return _useServerTime ? Env.serverTime.UtcNow : System.DateTime.UtcNow;
		}

		public void OnObjectiveResult(ObjectiveResult result)
		{
			_active = false;
		}

		public void OnPauseStarted()
		{
			// In server-time mode pause messages are ignored and the countdown keeps running.
			if (!_useServerTime)
			{
				Pause();
			}
		}

		public void OnPauseFinished()
		{
			if (!_useServerTime)
			{
				Resume();
			
				// Fixed: sometimes after resume the timer takes delta between the last frame of pause and current frame (can be couple of seconds)
				_lastSavedTime = GetCurrentTime();
			}
		}

		public void Activate()
		{
			_active = true;
		}

		public void Deactivate()
		{
			_active = false;
		}

		public void Pause()
		{
			_paused = true;
		}

		public void Resume()
		{
			_paused = false;
		}

		public bool IsPaused()
		{
			return _paused;
		}
	}
}
