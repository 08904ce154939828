namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// How downloadable content is laid out on the content server.
	/// </summary>
	public static class ContentLayout
	{
		/// <summary>
		/// The folder of this platform's builds of the content.
		/// </summary>
		public static string platformDirectory
		{
			get { return "Android"; }
		}
	}
}
