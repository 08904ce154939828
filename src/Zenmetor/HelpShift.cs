using System;
using System.Collections.Generic;
using Helpshift;

namespace Zenmetor
{
	/// <summary>
	/// The game's entry to the Helpshift support desk, over the Helpshift Android bridge: install,
	/// the player's identity, the conversation screen and the unread message count.
	/// </summary>
	public static class HelpShift
	{
		private const string REVENUE_META_KEY = "revenue_usd";

		private static HelpshiftAndroid _helpshift;
		private static double _revenueUSD;

		/// <summary>
		/// Receives the unread count when the desk reports it.
		/// </summary>
		public static Action<int> onNotificationCountReceived;

		public static void Init(string apiKey, string domainName, string appId)
		{
			Desk.install(apiKey, domainName, appId);
		}

		public static void SetUserIdentifier(string identifier)
		{
			Desk.setUserIdentifier(identifier);
		}

		/// <summary>
		/// Opens the conversation with support.
		/// </summary>
		public static void Launch()
		{
			Desk.showConversation();
		}

		/// <summary>
		/// The unread count the device knows now; the desk's own count arrives through
		/// onNotificationCountReceived.
		/// </summary>
		public static int NotificationCount
		{
			get { return Desk.getNotificationCount(false); }
		}

		/// <summary>
		/// Adds the purchase to the player's total spending, which support sees with the player's
		/// conversations.
		/// </summary>
		public static void TrackRevenueInUSD(double usd)
		{
			_revenueUSD += usd;
			Desk.updateMetaData(new Dictionary<string, object> { { REVENUE_META_KEY, _revenueUSD } });
		}

		public static void PauseDispayOfInAppNotification(bool pause)
		{
			Desk.pauseDisplayOfInAppNotification(pause);
		}

		/// <summary>
		/// The bridge, created on first use.
		/// </summary>
		private static HelpshiftAndroid Desk
		{
			get
			{
				if (_helpshift == null)
				{
					_helpshift = new HelpshiftAndroid();
				}
				return _helpshift;
			}
		}
	}
}
