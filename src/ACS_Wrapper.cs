/*
 * Wraps a customer-support plugin in a singleton that is created only by Init, so Instance stays
 * null until Init runs. Init starts the plugin, subscribes to its notification event and seeds the
 * cached count; the event handler then keeps that count current, and the API methods forward to
 * the plugin.
 */
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Gluon;

using Engine.Common;
using Zenmetor.Plugins.ACustomerSupport;

public class ACS_Wrapper {
	private static ACS_Wrapper _instance;
	private int _notifCount;
	
	public ACS_Wrapper () {
	}

	// public properties ----------------------
	public static ACS_Wrapper Instance {
		get { return _instance; }
	}

	public int NotificationCount {
		get { return _instance._notifCount; }
		set { _notifCount = value; }
	}

	// common stuff ---------------------------
	public static void Init () {

		if (_instance == null) {
			_instance = new ACS_Wrapper();

			_instance._notifCount = 0;

			CustomerSupport.Init();
			// Subscribing before the count is read means later updates reach the handler.
			CustomerSupport.NotificationReceived += _instance.OnCustomerSupportNotificationReceived;

			_instance._notifCount = CustomerSupport.NotificationCount;
		}
	}

	private void OnCustomerSupportNotificationReceived(object sender, NotificationReceivedEventArgs e){
		int lastNotificationCount = e.NotificationCount;
		
		_instance._notifCount = lastNotificationCount;
	}

	// API ------------------------------------
	public void LaunchCustomerCare(){
		CustomerSupport.Launch();
	}
	
	public void QueryNotifications () {
		CustomerSupport.QueryNotifications();
	}

	public void SetUserID() {
		CustomerSupport.SetUserId(Gluon.Instance.playerInfo.playerId);
	}

	public void SetUserData(string key, string value) {
		// A new map is built on every call, so each call sends one key/value pair.
		Dictionary<string, string> userDataMap = new Dictionary<string, string> ();
		userDataMap.Add(key, value);
		CustomerSupport.SetUserData (userDataMap);
	}

}
