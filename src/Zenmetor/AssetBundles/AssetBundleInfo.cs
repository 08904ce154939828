namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// One bundle of an index: its size in bytes and its download state.
	/// </summary>
	public class AssetBundleInfo
	{
		public long Size;
		public DownloadManager.Info downloadInfo = new DownloadManager.Info();
	}
}
