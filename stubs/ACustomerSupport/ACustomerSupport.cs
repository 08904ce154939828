// Stand-in for the maker's Android customer-support plugin, Zenmetor.Plugins.ACustomerSupport (the support desk's
// in-app conversations). The support desk can't be reached here: there are no notifications and the conversation
// screen does not open. Only the calls that the game makes.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.ACustomerSupport
{
	public class NotificationReceivedEventArgs : EventArgs
	{
		public NotificationReceivedEventArgs(int notificationCount)
		{
			NotificationCount = notificationCount;
		}

		/// <summary>The number of unread support messages now (not the number of new ones).</summary>
		public int NotificationCount { get; private set; }
	}

	public static class CustomerSupport
	{
		public static event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

		public static int NotificationCount
		{
			get { return 0; }
		}

		public static void Init()
		{
		}

		public static void Launch()
		{
		}

		/// <summary>Asks the desk for the unread count; the answer comes through NotificationReceived.</summary>
		public static void QueryNotifications()
		{
			EventHandler<NotificationReceivedEventArgs> handler = NotificationReceived;
			if (handler != null)
			{
				handler(null, new NotificationReceivedEventArgs(NotificationCount));
			}
		}

		public static void SetUserId(string userId)
		{
		}

		public static void SetUserData(Dictionary<string, string> userData)
		{
		}
	}
}
