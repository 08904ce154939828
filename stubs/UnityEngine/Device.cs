// Part of the engine stand-in (UnityEngine): screen, device, quality and render settings; values are kept, nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 1280;
		const int DefaultHeight = 720;

		public static int width { get; private set; }
		public static int height { get; private set; }
		/// <summary>
		/// Fixed at 320 in this stub; Unity reports the device's real value.
		/// </summary>
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }

		static Screen()
		{
			ResetState();
		}

		/// <summary>
		/// Takes effect at once in this stub. In Unity the switch happens when the current frame
		/// ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void ResetState()
		{
			width = DefaultWidth;
			height = DefaultHeight;
			fullScreen = true;
			sleepTimeout = SleepTimeout.SystemSetting;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		const string DeviceIdFile = "device-id.txt";

		/// <summary>The device's model: $GAME_DEVICE_MODEL, else a model of no device table.</summary>
		public static string deviceModel
		{
			get
			{
				string model = Environment.GetEnvironmentVariable("GAME_DEVICE_MODEL");
				return !string.IsNullOrEmpty(model) ? model : "Stand-in Android Device";
			}
		}
		public static string deviceName { get { return "stand-in"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int processorCount { get { return 4; } }
		public static string processorType { get { return "ARMv7"; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsRenderTextures { get { return true; } }

		/// <summary>A GUID kept in the persistent data folder, so it stays the same for that folder.</summary>
		public static string deviceUniqueIdentifier
		{
			// Unity derives this identifier from the device. Here it depends only on the
			// persistent data folder: a missing or blank device-id.txt gives a fresh GUID, which
			// is written back to the file.
			get
			{
				string path = Path.Combine(Application.persistentDataPath, DeviceIdFile);
				if (File.Exists(path))
				{
					string id = File.ReadAllText(path).Trim();
					if (id.Length > 0) return id;
				}
				string created = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, created);
				return created;
			}
		}
	}

	public static class QualitySettings
	{
		static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		const int DefaultLevel = 3;
		static int _level = DefaultLevel;

		public static string[] names { get { return (string[])_names.Clone(); } }
		public static float lodBias { get; set; }
		public static int masterTextureLimit { get; set; }
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		public static int pixelLightCount { get; set; }

		static QualitySettings()
		{
			ResetState();
		}

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		/// <summary>
		/// applyExpensiveChanges is ignored in this stub, while Unity uses it to decide on costly
		/// changes such as antialiasing. The index is clamped, so 9 gives level 5 and -2 gives
		/// level 0.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			_level = Mathf.Clamp(index, 0, _names.Length - 1);
		}

		internal static void ResetState()
		{
			_level = DefaultLevel;
			lodBias = 1f;
			masterTextureLimit = 0;
			antiAliasing = 0;
			vSyncCount = 0;
			pixelLightCount = 1;
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; }
		public static Material skybox { get; set; }

		static RenderSettings()
		{
			ResetState();
		}

		internal static void ResetState()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			fog = false;
			fogColor = Color.gray;
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			fogMode = FogMode.ExponentialSquared;
			skybox = null;
		}
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// Both overloads do nothing in this stub; Unity merges the meshes under the root for
		/// static batching.
		/// </summary>
		public static void Combine(GameObject staticBatchRoot)
		{
		}

		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}
}
