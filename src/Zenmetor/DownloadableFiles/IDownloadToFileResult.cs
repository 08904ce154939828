namespace Zenmetor.DownloadableFiles
{
    /// <summary>
    /// The result of a download written to a file.
    /// </summary>
    public interface IDownloadToFileResult
    {
        /// <summary>
        /// The size of the file in bytes; null when it is not known.
        /// </summary>
        long? size { get; }
    }
}
