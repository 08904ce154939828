// Part of the NGUI stand-in: time that ignores the time scale (seconds since start and this frame's step).
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }

	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
