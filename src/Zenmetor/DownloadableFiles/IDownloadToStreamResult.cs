namespace Zenmetor.DownloadableFiles
{
    /// <summary>
    /// The result of a download written to a stream.
    /// </summary>
    public interface IDownloadToStreamResult
    {
    }
}
