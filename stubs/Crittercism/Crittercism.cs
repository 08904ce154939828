// Stand-in for the maker's Crittercism (Apteligent) crash-reporting plugin, Zenmetor.Crittercism. There is no crash
// service here: nothing is sent; handled exceptions go to the engine's log. Only the calls that the game makes.
using System;
using UnityEngine;

namespace Zenmetor.Crittercism
{
	public static class Crittercism
	{
		/// <summary>Switches crash reporting on for the app: here only said in the log.</summary>
		public static void Init(string appId)
		{
			Debug.Log("Crittercism: crash reporting on for app " + appId);
		}

		public static void SetValue(string value, string key)
		{
		}

		public static void SetUsername(string username)
		{
		}

		public static void LeaveBreadcrumb(string breadcrumb)
		{
		}

		public static void LogHandledException(Exception e)
		{
			Debug.LogWarning("Crittercism: handled exception: " + e);
		}
	}
}
