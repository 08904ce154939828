using System;
using System.IO;
using System.Net;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation
{
    /// <summary>
    /// The web request of a download. This build has no network: the request is never sent and
    /// fails at once, reporting the failure through the callback before the constructor returns.
    /// </summary>
    public class WebRequestDownload : IWebRequestDownload
    {
        public WebRequestDownload(string url, Stream writeToStream, Action<IWebRequestDownload> onWebRequestDownloadFinished)
        {
            exception = new WebException("No network: the download of " + url + " is not sent", WebExceptionStatus.ConnectFailure);
            onWebRequestDownloadFinished(this);
        }

        public Exception exception { get; private set; }
    }
}
