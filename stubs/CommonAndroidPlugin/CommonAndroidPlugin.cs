// Stand-in for the maker's common Android plugin (ADebugUtils.CommonAndroidPlugin), which reads device facts through
// Java. Here the device id is the engine's unique id for this machine. Only the calls that the game makes.
using UnityEngine;

namespace ADebugUtils
{
	public static class CommonAndroidPlugin
	{
		/// <summary>The device's ANDROID_ID.</summary>
		public static string GetAndroidId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
