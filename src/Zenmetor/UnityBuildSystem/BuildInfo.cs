namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// The version of this build, as the build system stamps it.
	/// </summary>
	public static class BuildInfo
	{
		public const string bundleShortVersionString = "5.0.2";
		public const string bundleVersion = "5.0.2";
		public const string buildTag = "development";
	}
}
