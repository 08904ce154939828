// Part of the engine stand-in (UnityEngine): game time, advanced by EngineHost.RunFrame in fixed steps of 1/30 s.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;

		static float _timeScale = 1f;
		static float _time;
		static float _unscaledTime;
		static float _levelLoadTime;
		static int _frameCount;

		public static float deltaTime { get { return Step * _timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return _time; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
		public static int frameCount { get { return _frameCount; } }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		static Time()
		{
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}

		internal static void Advance()
		{
			_time += deltaTime;
			_unscaledTime += Step;
			_frameCount++;
		}

		internal static void OnLevelLoaded()
		{
			_levelLoadTime = _time;
		}

		internal static void ResetState()
		{
			_timeScale = 1f;
			_time = 0f;
			_unscaledTime = 0f;
			_levelLoadTime = 0f;
			_frameCount = 0;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
