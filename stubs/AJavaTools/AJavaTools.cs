// Stand-in for the Android Java tools plugin: the Google Play build that the game ships as, this machine's locale,
// an external files folder under the game's data folder, the launch link from the environment, no network, and the
// signature check of a build that was not signed for a store, no Android string resources and no native progress
// indicator. Only the calls that the game makes.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace AJavaTools
{
	public static class Properties
	{
		public static bool IsBuildAmazon()
		{
			return false;
		}

		/// <summary>The Google Play build: the server's validation of a purchase decides whether it is given.</summary>
		public static bool IsBuildGoogle()
		{
			return true;
		}

		public static string GetBuildType()
		{
			return "development";
		}

		/// <summary>The build system's tag of this build: none, it was not made by the build system.</summary>
		public static string GetBuildTag()
		{
			return string.Empty;
		}

		/// <summary>The manifest's meta-data properties: none in this build.</summary>
		public static Dictionary<string, string> GetProperties()
		{
			return new Dictionary<string, string>();
		}

		public static string GetProperty(string key, string defaultValue)
		{
			string value;
			return GetProperties().TryGetValue(key, out value) ? value : defaultValue;
		}
	}

	public static class GameInfo
	{
		public static string GetExternalFilesPath()
		{
			return Path.Combine(Application.persistentDataPath, "Android/data/com.zenmetor.contractkiller3/files");
		}

		/// <summary>The data of the intent that launched the game (a deep link): $GAME_LAUNCH_LINK, else none.</summary>
		public static string GetIntentData()
		{
			return System.Environment.GetEnvironmentVariable("GAME_LAUNCH_LINK") ?? string.Empty;
		}
	}

	public static class DeviceInfo
	{
		/// <summary>Language and country without a separator, lower case ("enus"), as the device reports it.</summary>
		public static string GetDeviceLocale()
		{
			return CultureInfo.CurrentCulture.Name.Replace("-", string.Empty).ToLowerInvariant();
		}

		public static string GetAndroidID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	public static class Internet
	{
		public static NetworkReachability GetNetworkReachability()
		{
			return NetworkReachability.NotReachable;
		}
	}

	public static class Util
	{
		/// <summary>A build that no store signed: the check fails and says so.</summary>
		public static bool VerifySignature()
		{
			Debug.LogWarning("AJavaTools: the package signature is not a store signature");
			return false;
		}

		public static void LogEventOBB()
		{
		}

		public static void LogEventDataRestored()
		{
		}

		/// <summary>Android restarts the app after the delay; the process can't restart itself here, so the game quits.</summary>
		public static void RelaunchGame(int delayMillis)
		{
			Application.Quit();
		}
	}

	public static class UI
	{
		/// <summary>The Android string resource named key; there are none here, so defaultValue.</summary>
		public static string GetString(string key, string defaultValue)
		{
			return defaultValue;
		}

		public static void StartIndeterminateProgress(int style)
		{
		}

		public static void StopIndeterminateProgress()
		{
		}
	}
}
