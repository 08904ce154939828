/*
 * Wraps a notification plugin in a singleton that Init creates once: it starts the plugin, hooks
 * the GCM registration event, asks for registration and then applies the enable flag, which
 * defaults to true. When a token arrives, the static handler passes it to Gluon with a 20f
 * argument and an empty callback. Scheduling and clearing calls go straight to the plugin.
 */
using UnityEngine;
using Zenmetor.Plugins.ANotificationManager;
using zenmetor.Gluon;
using Engine.Common;

public class ANM_Wrapper {
	private static ANM_Wrapper _instance;

	public ANM_Wrapper () {
	}

	// public properties ----------------------
	public static ANM_Wrapper Instance {
		get { return _instance; }
	}

	/// <summary>
	/// Nothing is cached here, so the plugin's state is read and written on every access.
	/// </summary>
	public bool Enable {
		get { return ANotificationManager.IsEnabled (); }
		set { ANotificationManager.SetEnabled (value); }
	}

	// common stuff ---------------------------
	public static void Init (bool enable = true) {

		if (_instance == null) {
			_instance = new ANM_Wrapper ();
			
			// Register with ANotificationManager
			ANotificationManager.Init ();
			// The handler is attached before RegisterWithGcm, so a token raised during that call
			// still reaches it.
			ANotificationManager.RegisteredWithGcm += OnRegisteredWithGcm;
			ANotificationManager.RegisterWithGcm ();

			_instance.Enable = enable;
		}
	}

	private static void OnRegisteredWithGcm (object sender, RegisteredEventArgs e) {
		string token = e.Token;
		Debug.Log("DDD: OnRegisteredWithGcm " + token);
		Gluon.Instance.RegisterPushNotification(token, null, (message) => {
		}, 20f);
	}

	// API ------------------------------------
	public void SendNotificationSecsFromNow(int seconds, string msg, string uri) {
		ANotificationManager.ScheduleNotificationSecFromNow(seconds, msg, uri);
	}

	public void SendNotificationMillisFromEpoch(long time, string msg, string uri) {
		ANotificationManager.ScheduleNotificationMillisFromEpoch (time, msg, uri);
	}

	public void ClearActive () {ANotificationManager.ClearActiveNotifications ();}
	public void ClearScheduled () {ANotificationManager.ClearScheduledNotifications ();}

}
