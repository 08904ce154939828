using System;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation
{
    /// <summary>
    /// One web request that writes the response body to a stream.
    /// </summary>
    public interface IWebRequestDownload
    {
        /// <summary>
        /// Why the request failed; null when it succeeded.
        /// </summary>
        Exception exception { get; }
    }
}
