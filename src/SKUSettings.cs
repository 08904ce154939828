using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings of one SKU (a build of the game for one market): its server URLs, where the exported configs lie,
/// the locale conversions and the run-time scene and resource names. GameProperties refers to it.
/// </summary>
public class SKUSettings : ScriptableObject
{
	public enum UISpecialLocalizationMode
	{
		NONE,
		CHINA
	}

	[Serializable]
	public class URLSettings
	{
		public string SubmissionStartupBaseUrl;
		public string SubmissionGoogleStartupBaseUrl;
		public string SubmissionAmazonStartupBaseUrl;
		public List<string> EditorStartupUrlsPerEnv = new List<string>();
	}

	[Serializable]
	public class ConfigExportSettings
	{
		/// <summary>The Resources folder of the exported reference files.</summary>
		public string OutputFolder;
	}

	[Serializable]
	public class LocaleConversion
	{
		public string From;
		public string To;
	}

	[Serializable]
	public class LocaleConversionSettings
	{
		public List<LocaleConversion> Records = new List<LocaleConversion>();
	}

	[Serializable]
	public class RuntimeSettings
	{
		public string LOADER_SceneName;
		public string MENU_SceneName;
		public string HUD_SceneName;
		public string ResourcePrefix;
		public UISpecialLocalizationMode UISpecialLocalizationMode;
	}

	public URLSettings URLs = new URLSettings();
	public ConfigExportSettings ConfigExport = new ConfigExportSettings();
	public LocaleConversionSettings LocaleConversions = new LocaleConversionSettings();
	public RuntimeSettings Runtime = new RuntimeSettings();
}
