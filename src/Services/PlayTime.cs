/*
 * Tracks total real time spent in the game across sessions, ticks registered timers each frame and
 * keeps a stack of previous time scales. StartUp seeds the total from the value saved in
 * PlayerPrefs. Update then adds each frame's real-time delta and writes the total back only when a
 * save has been requested.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Расчет игрового времени
	/// </summary>
	public class PlayTime : Service
	{
		/// <summary>
		/// Seconds of play that must pass since the last save before a requested save is accepted.
		/// </summary>
		private const int SAVE_TIME_IN_GAME_PERIOD = 10;
		private float _lastRealtimeSinceStartup;
		private float _timeInGame;
		private float _timeInGameInSave;
		private float _startTimeInGameInSave;
		private bool _saveTimeInGame;
		private CachedList<Timer> _timers = new CachedList<Timer>();
		private Stack<float> _previousTimeScale = new Stack<float>();

		public int GetTimeInGame() // in seconds
		{
			// Session play time in seconds: the rounded total minus the rounded value loaded at
			// startup. For example, 100.4 loaded and 130.6 total give 131 - 100 = 31.
			return Mathf.RoundToInt(_timeInGame) - Mathf.RoundToInt(_startTimeInGameInSave);
		}

		public int GetTotalTimeInGame(bool save) // in seconds
		{
			// This only schedules the save; Update writes it on its next run.
			if (save && ((_timeInGame - _timeInGameInSave) > SAVE_TIME_IN_GAME_PERIOD))
			{
				_saveTimeInGame = true;
			}

			return Mathf.RoundToInt(_timeInGame);
		}

		public Timer CreateTimer(float periodMs)
		{
			var timer = new Timer(periodMs);
			_timers.Add(timer);
			return timer;
		}

		public void DestroyTimer(Timer timer)
		{
			_timers.Remove(timer);
		}

		public void PushTimeScale(float newTimeScale)
		{
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			// Pushes happen only after the game has started; PopTimeScale restores the saved
			// value.
			_previousTimeScale.Push(Time.timeScale);
			Time.timeScale = newTimeScale;
		}

		public void SetTimeScale(float newTimeScale)
		{
			if (!Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}
			Time.timeScale = newTimeScale;
		}

		public void PopTimeScale()
		{
			// Popping an empty stack falls back to a scale of 1.
			Time.timeScale = _previousTimeScale.Count == 0 ? 1 : _previousTimeScale.Pop();
		}

		public void ResetTimeScale()
		{
			_previousTimeScale.Clear();
			Time.timeScale = 1;
		}

		#region Service

		public override void StartUp()
		{
			base.StartUp();

			_lastRealtimeSinceStartup = Env.realTime.SinceStartup;

			_startTimeInGameInSave = PlayerPrefs.GetFloat("timeInGame", 0);
			// Real time since startup is added so that time before this service started also
			// counts.
			_timeInGame = _startTimeInGameInSave + _lastRealtimeSinceStartup;
		}

		public override void Update()
		{
			base.Update();

			// Timers receive the frame delta rounded to whole milliseconds; for example, 0.0167 s
			// becomes 17.
			var deltaMs = Mathf.RoundToInt(Env.realTime.Delta * 1000f);
			_timers.Lock();
			for (int i = 0; i < _timers.Count; i++)
			{
				_timers[i].Tick(deltaMs);
			}

			var now = Env.realTime.SinceStartup;
			var deltaS = (now - _lastRealtimeSinceStartup); // s
			_timeInGame += deltaS;
			_lastRealtimeSinceStartup = now;

			if (_saveTimeInGame)
			{
				PlayerPrefs.SetFloat("timeInGame", _timeInGame);
				_timeInGameInSave = _timeInGame;
				_saveTimeInGame = false;
			}
		}

		public override void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				// On resume the reference point moves to the current time, so the paused span is
				// not added to play time.
				_lastRealtimeSinceStartup = Env.realTime.SinceStartup;
			}
		}

		#endregion Service

		public class Logger : LoggerSingleton<PlayTime.Logger>
		{
			public Logger()
			{
				SetLoggerName("PlayTime");
			}
		}
	}
}
