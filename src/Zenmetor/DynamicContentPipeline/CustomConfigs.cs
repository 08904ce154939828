using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Files that the pipeline downloads when the A/B testing resolution gives their URL. This build
	/// fetches nothing: a registered file is only remembered, so what is on disk stays as it is.
	/// </summary>
	public static class CustomConfigs
	{
		private static Dictionary<string, string> _localFiles = new Dictionary<string, string>();

		/// <summary>
		/// The file at the URL the resolution gives for the key (with the platform placeholder
		/// replaced by this platform's folder) is to be kept at localFilename. Registering a key
		/// again replaces its file.
		/// </summary>
		public static void RegisterABTestedDownloadableFileByPlatform(string key, string localFilename, string platformPlaceholder)
		{
			_localFiles[key] = localFilename;
		}
	}
}
