namespace Zenmetor.DownloadableFiles
{
    /// <summary>
    /// The progress of a download.
    /// </summary>
    public interface IDownloadProgress
    {
    }
}
