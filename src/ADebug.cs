using UnityEngine;

/// <summary>
/// The game's debug log of its Android plugin layer (the "DDD:" and "QZV:" lines). On the device
/// the plugin also copies these lines to the system log; here they go to the engine's log.
/// </summary>
public static class ADebug
{
	/// <summary>
	/// Called once by CustomAndroidUtils.Init before the plugins start. The engine's log needs no
	/// set-up, so there is nothing to do here.
	/// </summary>
	public static void Init()
	{
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
