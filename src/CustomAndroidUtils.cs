/*
 * Holds Android-side setup and helpers in a lazily created singleton. Init builds it once, then in
 * order sets up logging, locale and analytics plugins and the four wrappers, turns off screen
 * sleep, and creates the BackKeyManager. HandleUpdates passes each update to the back-key check,
 * which uses ExitPrompt as its fallback. The other members are separate hooks: resume and
 * teardown, credit and about-text builders, UI position tweaks, a game-services popup, and
 * pass-throughs to the apteligent object made during InitPlugins. Static flags record one-time
 * work shared across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AJavaTools;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Zenmetor.Plugins.AStats;
using Zenmetor.Plugins.Apteligent;
using UnityEngine;

public class CustomAndroidUtils
{
	/// <summary>
	/// Read by OnResume; reward queries and button checks run only once this is true.
	/// </summary>
	public static bool isGameLoaded;

	public static bool networkSignInErrorPopupShowing;

	public static bool isMysteryBoxActive;

	public static bool inMainMenu;

	/// <summary>
	/// Set by PostIntroInit only after Adjust.Init returns without throwing.
	/// </summary>
	public static bool isADXinit;

	public static bool isGCButtonRemoved;

	/// <summary>
	/// Set by ButtonOverlapFix even when its target was not found.
	/// </summary>
	public static bool isButtonOverlapFixed;

	/// <summary>
	/// Set to true by drawPopUp; nothing in this class clears it.
	/// </summary>
	public static bool onClickFlag;

	/// <summary>
	/// Per-instance guards for AboutScreenBundleTag; each turns true once its category is appended,
	/// so each category is added at most once.
	/// </summary>
	public bool Base;

	public bool BodySkin;

	public bool Initial;

	public bool Localization;

	public bool Weapons;

	public bool Clan;

	/// <summary>
	/// Assigned in InitApteligent; the Apteligent* methods need InitPlugins to have run first.
	/// </summary>
	private IApteligent apteligent;

	private static CustomAndroidUtils _instance;

	private bool _pingTools;

	public static CustomAndroidUtils Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Reads and writes the singleton's field rather than this object's, so Init must have run.
	/// </summary>
	public bool PingTools
	{
		get
		{
			return _instance._pingTools;
		}
		set
		{
			_instance._pingTools = value;
		}
	}

	public static void Init()
	{
		Debug.Log("DDD: CustomAndroidUtils.Init()");
		if (_instance == null)
		{
			_instance = new CustomAndroidUtils();
			_instance._pingTools = false;
			// ADebug.Init comes before InitPlugins and InitWrappers, which log through ADebug.
			// BackKeyManager is created last, so HandleUpdates starts checking keys only after
			// plugins are set up.
			ADebug.Init();
			Instance.InitPlugins();
			Instance.InitWrappers();
			// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
			Screen.sleepTimeout = -1;
			BackKeyManager.Init();
		}
	}

	private void InitPlugins()
	{
		ADebug.Log("DDD: CustomAndroidUtils.InitPlugins()");
		string deviceLocale = AJavaTools.DeviceInfo.GetDeviceLocale();
		Debug.Log("Boot::StartGame locale is " + deviceLocale);
		// zhtw and zhhk map to traditional Chinese and zhcn to simplified; any other locale leaves
		// Strings.Locale unchanged.
		if (deviceLocale == "zhtw" || deviceLocale == "zhhk")
		{
			Strings.Locale = "zh-Hant";
		}
		else if (deviceLocale == "zhcn")
		{
			Strings.Locale = "zh-Hans";
		}
		AJavaTools.Util.VerifySignature();
		AJavaTools.Util.LogEventOBB();
		AJavaTools.Util.LogEventDataRestored();
		KontagentProperties kontagentProperties = new KontagentProperties();
		kontagentProperties.DeviceTier = AndroidQualitySettings.Quality.Tier;
		Kontagent.Init(kontagentProperties);
		InitApteligent();
	}

	private void InitWrappers()
	{
		ADebug.Log("DDD: CustomAndroidUtils.InitWrappers()");
		AIAP_Wrapper.Init();
		AAds_Wrapper.Init();
		ASocial_Wrapper.Init();
		ACS_Wrapper.Init();
	}

	public void PostIntroInit()
	{
		ASocial_Wrapper.Instance.DoSignIn();
		// Sign-in runs on every call, but Adjust.Init runs only until it succeeds. The flag is set
		// after the call, so an exception is logged, not rethrown, leaves the flag false, and the
		// next call retries.
		if (!isADXinit)
		{
			try
			{
				Adjust.Init();
				isADXinit = true;
			}
			catch (Exception ex)
			{
				ADebug.LogError("DDD: PostIntroInit -> AdX failed to initialize -> " + ex);
			}
		}
	}

	public void OnDestroy()
	{
		ADebug.Log("DDD: CustomAndroidUtil.OnDestroy()");
		ASocial_Wrapper.Instance.AndroidGameServices.OnDestroy();
		AAds_Wrapper.Instance.OnDestroy();
	}

	public void HandleUpdates()
	{
		if (BackKeyManager.Instance != null)
		{
			BackKeyManager.Instance.CheckBackKey();
		}
	}

	public void SendQueries()
	{
	}

	public string AddAndroidCredits(string credits_text)
	{
		string text = "Android:\nAlex Placeholder\nJamie Sample\nTaylor Example\nCasey Demo\nMorgan Tester\nRiley Mock\nJordan Stub\nQuinn Dummy\nAvery Fake\nDrew Model\n\n";
		// Inserts the block just before the first occurrence of the localized special-thanks text.
		// If that text is absent, IndexOf returns -1 and Insert throws
		// ArgumentOutOfRangeException.
		return credits_text.Insert(credits_text.IndexOf(Strings.GetString("special_thanks_credits")), text);
	}

	public string AddAndroidBuildTag(string about_text)
	{
		// Uses local when no build tag is set. For example, with no tag and envName test, the
		// second line reads "local : TEST", followed by the bundle and config tags and then the
		// wallet user id on their own lines.
		string text = ((!string.IsNullOrEmpty(Properties.GetBuildTag())) ? Properties.GetBuildTag() : "local");
		return about_text + "\n" + text + " : " + Env.ids.envName.ToString().ToUpper() + "\n" + Env.bundleTag + " " + Env.configTag + "\n" + GWallet.m_UserId;
	}

	public void RestartGame()
	{
		Debug.Log("DDD: Application.RestartGame()");
		Util.RelaunchGame(4000);
	}

	public IEnumerator QuitGame()
	{
		Debug.Log("DDD: QuitGame()");
		// Runs nothing unless started as a coroutine; the yield puts Application.Quit one frame
		// later.
		yield return null;
		Debug.Log("DDD: Application.Quit();");
		Application.Quit();
	}

	public void ExitPrompt()
	{
		// Exit calls EnvComponent.Instance.QuitGame, not the QuitGame above. Cancel maps to the
		// empty CancelExitPrompt, so it adds nothing beyond the dialog's own handling.
		StandardDialog.CreateTwoButton(UI.GetString("exit_prompt_title", "Exit Game"), UI.GetString("exit_prompt_message", "Would you like to exit?"), EnvComponent.Instance.QuitGame, CancelExitPrompt, UI.GetString("exit_prompt_button_exit", "Exit"), UI.GetString("exit_prompt_button_cancel", "Cancel"));
	}

	private void CancelExitPrompt()
	{
	}

	public void OnResume()
	{
		if (ANM_Wrapper.Instance != null)
		{
			ANM_Wrapper.Instance.ClearActive();
			ANM_Wrapper.Instance.ClearScheduled();
		}
		if (isGameLoaded)
		{
			AAds_Wrapper.Instance.QueryRewards();
			// This class is not a MonoBehaviour, so the coroutine is started on EnvComponent.
			EnvComponent.Instance.StartCoroutine(ASocial_Wrapper.Instance.AndroidGameServices.DelayedCheckASocialButtonStates());
		}
	}

	public string getFlurryKey()
	{
		// Uppercased env names containing TEST read FLURRY_KEY_STAGE and all others
		// FLURRY_KEY_LIVE; string.Empty is passed as the second argument.
		string text = ((!Env.ids.envName.ToString().ToUpper().Contains("TEST")) ? "_LIVE" : "_STAGE");
		ADebug.Log("DDD: Flurry Key property = FLURRY_KEY" + text);
		return Properties.GetProperty("FLURRY_KEY" + text, string.Empty);
	}

	public void PanelBuyButtonFix()
	{
		// Applies only when IsBuildAmazon is true and the panel exists: it scales x and y to 0.7
		// and shifts world x by 80. Each call applies the shift again.
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			GameObject gameObject = GameObject.Find("PanelBuyButtons");
			if (gameObject != null)
			{
				gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				gameObject.transform.position = new Vector3(gameObject.transform.position.x + 80f, gameObject.transform.position.y, gameObject.transform.position.z);
			}
		}
	}

	public void AllignFreeItemsDialogText(GameObject obj)
	{
		if (obj != null)
		{
			UILabel component = obj.GetComponent<UILabel>();
			// Moves the label 60 units left and 60 down from its current spot, so repeated calls
			// keep moving it. A non-null obj must carry a UILabel.
			float x = component.transform.localPosition.x;
			float y = component.transform.localPosition.y;
			component.transform.SetLocalX(x - 60f);
			component.transform.SetLocalY(y - 60f);
		}
		else
		{
			Debug.Log("Alex : GameObject Not found");
		}
	}

	public static void ButtonOverlapFix()
	{
		GameObject gameObject = GameObject.Find("LandingScreen(Clone)/AnchorTopLeft/GameCircle_Button(Clone)");
		if (null != gameObject)
		{
			Vector3 localPosition = gameObject.transform.localPosition;
			// Lowers the button by 300 units in local y. The flag below is set whether or not the
			// object was found.
			Vector3 localPosition2 = new Vector3(localPosition.x, gameObject.transform.localPosition.y - 300f, gameObject.transform.localPosition.z);
			gameObject.transform.localPosition = localPosition2;
		}
		else
		{
			Debug.Log("Alex : Object not found");
		}
		isButtonOverlapFixed = true;
	}

	public void ButtonRemoval(GameObject Button)
	{
		if (Button != null)
		{
			// GameObject.Find no longer returns deactivated objects, so the back-key checks stop
			// seeing this button.
			Button.SetActive(false);
		}
		else
		{
			Debug.Log("Alex : Couldn't find GC ");
		}
	}

	public void AboutScreenBundleTag(string path)
	{
		// Each call appends at most one category: the first whose name the path contains and whose
		// guard is still false. The value is the text after the last underscore, so a path ending
		// Base_12 appends "ba 12" and a newline. A path with no underscore gives LastIndexOf -1,
		// so the whole path is used.
		if (path.Contains("Base") && !Base)
		{
			string text = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "ba " + text + "\n";
			Base = true;
		}
		else if (path.Contains("Initial") && !Initial)
		{
			string text2 = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "i " + text2 + "\n";
			Initial = true;
		}
		else if (path.Contains("Bodyskins") && !BodySkin)
		{
			string text3 = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "b " + text3 + "\n";
			BodySkin = true;
		}
		else if (path.Contains("Clan") && !Clan)
		{
			string text4 = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "Cl " + text4 + "\n";
			Clan = true;
		}
		else if (path.Contains("Localization") && !Localization)
		{
			string text5 = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "l " + text5 + "\n";
			Localization = true;
		}
		else if (path.Contains("Weapons") && !Weapons)
		{
			string text6 = path.Substring(path.LastIndexOf('_') + 1);
			Env.bundleTag = Env.bundleTag + "w " + text6 + "\n";
			Weapons = true;
		}
	}

	public void drawPopUp()
	{
		// Reuses the RateMeDialog prefab as a chooser: the title depends on build type, and the
		// message and three button labels are replaced. BackKeyManager dismisses it through
		// ButtonDontRemind.
		onClickFlag = true;
		string dialogName = "GUI/Menu/Prefabs/RateMeDialog";
		((RateMeDialog)ModalDialog.CreateFrom(dialogName)).Init();
		GameObject gameObject = GameObject.Find("RateMeDialog(Clone)/Title");
		LabelLocalization component = gameObject.GetComponent<LabelLocalization>();
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			component.nonLocalizedText = "Amazon Game Circle";
		}
		else
		{
			component.nonLocalizedText = "Google Play Services";
		}
		GameObject gameObject2 = GameObject.Find("RateMeDialog(Clone)/Message");
		LabelLocalization component2 = gameObject2.GetComponent<LabelLocalization>();
		component2.nonLocalizedText = Strings.GetString("LID_XPlatform_Choose_One");
		GameObject gameObject3 = GameObject.Find("RateMeDialog(Clone)/Buttons/ButtonRate/Label");
		UILabel component3 = gameObject3.GetComponent<UILabel>();
		component3.text = Strings.GetString("LID_XPlatform_Leaderboard");
		GameObject gameObject4 = GameObject.Find("RateMeDialog(Clone)/Buttons/ButtonRemind/Label");
		UILabel component4 = gameObject4.GetComponent<UILabel>();
		component4.text = Strings.GetString("LID_XPlatform_Achievements");
		GameObject gameObject5 = GameObject.Find("RateMeDialog(Clone)/Buttons/ButtonDontRemind/Label");
		UILabel component5 = gameObject5.GetComponent<UILabel>();
		component5.text = Strings.GetString("LID_CANCEL");
		GameObject gameObject6 = GameObject.Find("RateMeDialog(Clone)/Buttons/ButtonRate");
		UIButton component6 = gameObject6.GetComponent<UIButton>();
		GameObject gameObject7 = GameObject.Find("RateMeDialog(Clone)/Buttons/ButtonRemind");
		UIButton component7 = gameObject7.GetComponent<UIButton>();
		// Add appends to ButtonRemind's onClick list, so any handlers already in that list also
		// still run.
		component7.onClick.Add(new EventDelegate(ASocial_Wrapper.Instance.AndroidGameServices.ShowAchievements));
	}

	private void InitApteligent()
	{
		IDictionary<string, object> dictionary = new Dictionary<string, object>();
		// Keeps every property, but strips .PROD from key ends in release builds or .DEV in debug
		// builds. In a release build X.PROD becomes X while X.DEV stays as is. If both X and
		// X.PROD exist, whichever is enumerated last sets the value.
		string text = ((!Debug.isDebugBuild) ? ".PROD" : ".DEV");
		foreach (KeyValuePair<string, string> property2 in AJavaTools.Properties.GetProperties())
		{
			string key = ((!property2.Key.EndsWith(text)) ? property2.Key : property2.Key.Substring(0, property2.Key.Length - text.Length));
			dictionary[key] = property2.Value;
		}
		ApteligentFactory apteligentFactory = new ApteligentFactory();
		apteligent = apteligentFactory.CreateApteligent(EnvComponent.Instance.gameObject, dictionary);
		if (Debug.isDebugBuild)
		{
			// Debug builds wrap the created instance, and the pass-through methods below then go
			// through the wrapper.
			apteligent = new LoggingApteligentWrapper(apteligent);
		}
	}

	public void ApteligentSetValue(string value, string key)
	{
		// Passes the value and key on in the same order they were received.
		apteligent.SetValue(value, key);
	}

	public void ApteligentLogHandledException(Exception e)
	{
		apteligent.LogHandledException(e);
	}

	public void ApteligentSetUserID(string id)
	{
		apteligent.SetUsername(id);
	}
}
