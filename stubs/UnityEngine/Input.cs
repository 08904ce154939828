// Part of the engine stand-in (UnityEngine): input. Nothing is touched; a key is pressed only by a call to PressKey, as a
// device would press it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// the frame in which each pressed key went down
		static readonly Dictionary<KeyCode, int> _downFrames = new Dictionary<KeyCode, int>();

		/// <summary>
		/// Not an engine member: presses the key for one frame, as a device would. GetKeyDown and GetKey answer true in
		/// the frame that runs now (or next, between frames), GetKeyUp in the frame after it, when the key is released.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			_downFrames[key] = Time.frameCount;
		}

		public static bool GetKey(KeyCode key) { return IsInFrameOfPress(key, 0); }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return IsInFrameOfPress(key, 0); }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return IsInFrameOfPress(key, 1); }
		public static bool GetKeyUp(string name) { return false; }

		// a press is dropped once its two frames are over, or when the engine's frames began again (a reset)
		static bool IsInFrameOfPress(KeyCode key, int framesAfterDown)
		{
			int down;
			if (!_downFrames.TryGetValue(key, out down))
			{
				return false;
			}
			int frames = Time.frameCount - down;
			if (frames < 0 || frames > 1)
			{
				_downFrames.Remove(key);
				return false;
			}
			return frames == framesAfterDown;
		}

		static bool AnyKeyDown()
		{
			foreach (KeyCode key in new List<KeyCode>(_downFrames.Keys))
			{
				if (IsInFrameOfPress(key, 0))
				{
					return true;
				}
			}
			return false;
		}

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }

		public static bool anyKey { get { return AnyKeyDown(); } }
		public static bool anyKeyDown { get { return AnyKeyDown(); } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentOutOfRangeException("index", "No touches.");
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
