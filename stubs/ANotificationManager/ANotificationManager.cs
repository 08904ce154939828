// Stand-in for the maker's Android notification plugin, Zenmetor.Plugins.ANotificationManager (local notifications
// and Google Cloud Messaging push registration), and the event arguments of its Engine.Common base. There is no
// notification system and no push service here: nothing is shown, and registration never yields a token. Only the
// calls that the game makes.
using System;

namespace Engine.Common
{
	public class RegisteredEventArgs : EventArgs
	{
		public RegisteredEventArgs(string token)
		{
			Token = token;
		}

		/// <summary>The device's push token.</summary>
		public string Token { get; private set; }
	}
}

namespace Zenmetor.Plugins.ANotificationManager
{
	using Engine.Common;

	public static class ANotificationManager
	{
		static bool _enabled;

		/// <summary>Raised when the push service gives the device a token: never here.</summary>
		public static event EventHandler<RegisteredEventArgs> RegisteredWithGcm;

		public static void Init()
		{
		}

		public static bool IsEnabled()
		{
			return _enabled;
		}

		public static void SetEnabled(bool enabled)
		{
			_enabled = enabled;
		}

		public static void RegisterWithGcm()
		{
		}

		public static void ScheduleNotificationSecFromNow(int seconds, string message, string uri)
		{
		}

		public static void ScheduleNotificationMillisFromEpoch(long millis, string message, string uri)
		{
		}

		public static void ClearActiveNotifications()
		{
		}

		public static void ClearScheduledNotifications()
		{
		}
	}
}
