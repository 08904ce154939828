// Part of the engine stand-in (UnityEngine): the running application (an Android build without network).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string _loadedLevelName = string.Empty;
		static int _loadedLevel;

		public static string persistentDataPath
		{
			get { return EnsureFolder(EngineHost.PersistentDataPath); }
		}

		public static string temporaryCachePath
		{
			get { return EnsureFolder(Path.Combine(EngineHost.PersistentDataPath, "cache")); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		/// <summary>
		/// Fixed values here: Android, no network, English and version 1.0 whatever the machine.
		/// Unity reports the real platform, network state, device language and bundle version.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }

		public static string loadedLevelName { get { return _loadedLevelName; } }
		public static int loadedLevel { get { return _loadedLevel; } }

		/// <summary>Scenes don't exist here: the load destroys the objects not kept with DontDestroyOnLoad at the
		/// end of the frame and sends OnLevelWasLoaded, as the engine does.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLevel(name, -1, false);
		}

		public static void LoadLevel(int index)
		{
			EngineHost.RequestLevel(string.Empty, index, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			EngineHost.RequestLevel(name, -1, true);
		}

		public static void LoadLevelAdditive(int index)
		{
			EngineHost.RequestLevel(string.Empty, index, true);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// Opens nothing here; Unity passes the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
		}

		internal static void SetLoadedLevel(string name, int index)
		{
			_loadedLevelName = name ?? string.Empty;
			_loadedLevel = index;
		}

		internal static void ResetState()
		{
			_loadedLevelName = string.Empty;
			_loadedLevel = 0;
			targetFrameRate = 0;
			runInBackground = false;
		}

		static string EnsureFolder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}
}
