/*
 * Creates a singleton that holds a game-services manager. On Amazon builds, Init also signs in and
 * starts Adjust. Facebook is started at most once, guarded by the shared Env.facebookInit flag.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;
using zenmetor.Gluon;

using Engine.Common;

public class ASocial_Wrapper {

	private static ASocial_Wrapper _instance;
	private AndroidGameServicesManager mAgsManager;

	public ASocial_Wrapper () {
	}

	// public properties ----------------------
	public static ASocial_Wrapper Instance {
		get { return _instance; }
	}

	public AndroidGameServicesManager AndroidGameServices {
		get { return mAgsManager; }
	}

	public static void Init () {
		ADebug.Log ("DDD: ASocial_Wrapper.Init()");
		if (_instance == null) {
			_instance = new ASocial_Wrapper();
			
			_instance.mAgsManager = new AndroidGameServicesManager ();
			
			if (AJavaTools.Properties.IsBuildAmazon())
			{
				// _instance is already assigned by this point, so DoSignIn can reach mAgsManager
				// through it.
				Instance.DoSignIn();
				Zenmetor.Plugins.AStats.Adjust.Init();
			}
			
			if(!Env.facebookInit)
			{
				Zenmetor.Plugins.ASocial.Facebook.Init();
				Env.facebookInit = true;
			}
		}
	}
	
	public void DoSignIn()
	{
		_instance.mAgsManager.SignIn();
		
	}
}
