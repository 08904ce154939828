/*
 * Settings asset for build and environment choices, fetched through Load. GetStartupUrl chooses
 * the startup address from EnvironmentSelection, using the SKU URL settings and the bundle
 * version; in the plain submission mode, text read from a file on device storage takes precedence.
 * The offline config properties load from the SKU export folder in the editor, and from the
 * serialized fields in a player build.
 */
using Zenmetor.AOps.Coroutines;
using System;
using UnityEngine;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.UnityBuildSystem;

namespace Zenmetor.ContractKiller3
{
    public class GameProperties : ScriptableObject 
	{
		/// <summary>
		/// Load passes this path to Resources.Load, so the asset must be a GameProperties stored at
		/// Config/GameProperties inside a Resources folder.
		/// </summary>
		private const string ASSET_PATH = "Config/GameProperties";
		public SKUSettings SKU;
		public bool Online;
		public EnvironmentSelectionMode EnvironmentSelection;
		public int ManuallySelectedEnvIndex;
        public bool SauronsEye;
        public bool UseAssetBundles = true;
		public bool AvoidMaintenance;
		public string UDID;
		public string Overrided_CGS_ID;

		public bool UseOfflineConfigsOnClient;

		/// <summary>
		/// The offline build keeps the player's state between starts.
		/// </summary>
		public bool SaveProgressionInOfflineBuild;

		public float ServerTimeHourOffset = 0;

		/// <summary>
		/// When Online is false the literal "undefined" is returned, not null. An
		/// EnvironmentSelection value with no case below leaves url null.
		/// </summary>
		public string GetStartupUrl()
		{
			if (!Online)
				return "undefined";

			string url = null;
			var version = BuildInfo.bundleShortVersionString;



			switch (EnvironmentSelection)
			{
			case EnvironmentSelectionMode.FOR_SUBMISSION:
				version = BuildInfo.bundleShortVersionString;

				if (!string.IsNullOrEmpty(SwitchToOverrideUrl))
				{
					Debug.Log("DDD: not null");
					url = SwitchToOverrideUrl;
				}
				else
				{
					// Path.Combine adds a separator only if the base lacks one, so a base of
					// "base/" with version "1.2" gives "base/1.2".
					url = Path.Combine(SKU.URLs.SubmissionStartupBaseUrl, version);
				}
				break;
			case EnvironmentSelectionMode.FOR_SUBMISSION_GOOGLE:
				url = Path.Combine(SKU.URLs.SubmissionGoogleStartupBaseUrl, version);
				break;
			case EnvironmentSelectionMode.FOR_SUBMISSION_AMAZON:
				url = Path.Combine(SKU.URLs.SubmissionAmazonStartupBaseUrl, version);
				break;
			case EnvironmentSelectionMode.FOR_DEV_CLIENT:
				url = "http://configs.example/contractkiller3-stage/contractkiller3/google/environments/test4";
				break;
			case EnvironmentSelectionMode.FOR_EDITOR:
				// An index outside the list is written back as 0 before use. For example, with 3
				// URLs and an index of 5, the field becomes 0 and the first URL is returned.
				if (SKU.URLs.EditorStartupUrlsPerEnv.Count > 0)
				{
					if (ManuallySelectedEnvIndex < 0 || ManuallySelectedEnvIndex >= SKU.URLs.EditorStartupUrlsPerEnv.Count)
						ManuallySelectedEnvIndex = 0;

					url = SKU.URLs.EditorStartupUrlsPerEnv[ManuallySelectedEnvIndex];
				}
				else
				{
					url = "undefined";
				}
				break;
			}
			
			return url; 
		}

        /// <summary>
        /// Reads the platform property TEST_REDIRECT_FILE, strips the app-specific subfolder from
        /// the external files path, and appends the property value. If a file exists there, its
        /// whole text, untrimmed, is the URL. Returns null when the property is unset or the file
        /// is absent.
        /// </summary>
        static string SwitchToOverrideUrl
        {
            get {
				string updateBaseUrl = AJavaTools.Properties.GetProperty ("TEST_REDIRECT_FILE", null);
                if (string.IsNullOrEmpty(updateBaseUrl))
                {
                    Debug.Log ("DDD: null 1");
                    return null;
                }
					

				string path = AJavaTools.GameInfo.GetExternalFilesPath().Replace ("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + updateBaseUrl;

                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    Debug.Log ("DDD: null 2");
                    return null;
                }

                string ret = File.ReadAllText (path);

                Debug.Log ("DDD: null 3" + ret);
                return ret;
            }
        }

        /// <summary>
        /// True when a ".TEST" file or directory exists under the same stripped storage root.
        /// </summary>
        static bool SwitchToTest
        {
            get
            {
                var path = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".TEST";

                bool flagSwitchToDevelopment = File.Exists(path) || Directory.Exists(path);

                ADebug.Log("DDD: switchFlag to DEV = " + flagSwitchToDevelopment);
                return flagSwitchToDevelopment;
            }
        }
		/// <summary>
		/// Carries no extension; callers append ".xml" or ".bin".
		/// </summary>
		public string DefaultOfflineConfigPath 
		{
			get 
			{
				return Path.Combine(SKU.ConfigExport.OutputFolder, "reference");
			}
		}

        [SerializeField]
        TextAsset _defaultOfflineConfig;
		/// <summary>
		/// In the editor the getter loads the asset from the export folder and ignores the
		/// serialized field. A value assigned through the setter is therefore only returned in a
		/// player build.
		/// </summary>
		public TextAsset DefaultOfflineConfig
		{
			get 
			{
				if (Application.isEditor)
				{
					var path = DefaultOfflineConfigPath + ".xml";
					return Resources.LoadAssetAtPath<TextAsset>(path);
				}
				else
				{
                    return _defaultOfflineConfig;
				}
			}
		    set
		    {
		        _defaultOfflineConfig = value;
		    }
		}

        [SerializeField]
		TextAsset _defaultOfflineOverride;
        public TextAsset DefaultOfflineOverride
		{
			get 
			{
				if (Application.isEditor)
				{
					// The editor always looks for the fixed file name reference_override.xml in
					// the export folder.
					var path = Path.Combine(SKU.ConfigExport.OutputFolder, "reference_override.xml");
					return Resources.LoadAssetAtPath<TextAsset>(path);
				}
				else
				{
                    return _defaultOfflineOverride;
				}
			}
		    set
		    {
		        _defaultOfflineOverride = value;
		    }
		}

		/// <summary>
		/// Uses the first record whose From equals locale exactly (case-sensitive). With a record
		/// mapping "a" to "b", "a" returns "b", and "c" comes back unchanged.
		/// </summary>
		public string GetConvertedLocale(string locale)
		{
			var result = locale;

			var record = SKU.LocaleConversions.Records.Find(r => r.From == locale);

			if (record != null)
			{
				result = record.To;
			}

			return result;
		}

		/// <summary>
		/// Returns null if no asset exists at the path or it is not a GameProperties.
		/// </summary>
		public static GameProperties Load()
		{
			var gameProperties = Resources.Load(ASSET_PATH) as GameProperties;
			return gameProperties;
		}
    }
}
