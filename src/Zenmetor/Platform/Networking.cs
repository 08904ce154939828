/*
 * Maps the engine's reachability to the game's own status and tells onConnectionStatusChanged
 * listeners when a read of connectionStatus differs from the read before it. Nothing polls, so a
 * change is noticed only when the property is next read.
 */
using System;
using UnityEngine;

namespace Zenmetor.Platform
{
	/// <summary>
	/// The device's internet connection, as the engine reports it. Listeners hear of a change when
	/// the status is next read.
	/// </summary>
	public static class Networking
	{
		public enum InternetConnectionStatus
		{
			/// <summary>
			/// Only the starting value of _lastStatus; Read never returns it.
			/// </summary>
			NotChecked,
			Unknown,
			Offline,
			WWAN,
			WiFi
		}

		private static InternetConnectionStatus _lastStatus = InternetConnectionStatus.NotChecked;

		public static event Action<InternetConnectionStatus> onConnectionStatusChanged;

		public static InternetConnectionStatus connectionStatus
		{
			get
			{
				InternetConnectionStatus status = Read();
				if (status != _lastStatus)
				{
					// The first read moves off NotChecked to a real status, which is a start
					// rather than a change, so it is recorded without telling listeners.
					bool wasChecked = _lastStatus != InternetConnectionStatus.NotChecked;
					_lastStatus = status;
					Action<InternetConnectionStatus> handler = onConnectionStatusChanged;
					if (wasChecked && handler != null)
					{
						handler(status);
					}
				}
				return status;
			}
		}

		private static InternetConnectionStatus Read()
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.NotReachable:
					return InternetConnectionStatus.Offline;
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					return InternetConnectionStatus.WWAN;
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					return InternetConnectionStatus.WiFi;
				default:
					return InternetConnectionStatus.Unknown;
			}
		}
	}
}
