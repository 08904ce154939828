using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.AOps.MainThreadCallbackPump;
using Zenmetor.AOps.OperationBase;

namespace Zenmetor.DownloadableFiles.HttpWebRequestImplementation
{
    /// <summary>
    /// Downloads a URL into the stream that the factory opens, through a web request made by the
    /// request factory. The request may report from any thread: the operation finishes on the main
    /// thread, through the pump. The stream is closed when the request has ended.
    /// </summary>
    public class WebRequestDownloadToStream : FuncBase<IDownloadToStreamResult>, IFunc<IDownloadProgress, IDownloadToStreamResult>
    {
        private readonly IMainThreadCallbackPump _pump;
        private Stream _stream;

        public WebRequestDownloadToStream(string url, Func<Stream> streamFactory,
            Func<string, Stream, Action<IWebRequestDownload>, IWebRequestDownload> webRequestFactory,
            IMainThreadCallbackPump pump)
        {
            _pump = pump;
            try
            {
                _stream = streamFactory();
                webRequestFactory(url, _stream, OnWebRequestFinished);
            }
            catch (Exception ex)
            {
                CloseStream();
                FinishWithException(ex);
            }
        }

        /// <summary>
        /// No progress is reported.
        /// </summary>
        public IDownloadProgress progress { get { return null; } }

        protected override void CancelImplementation()
        {
            CloseStream();
            FinishWithException(new OperationCanceledException());
        }

        private void OnWebRequestFinished(IWebRequestDownload request)
        {
            _pump.CallOnMainThread(() =>
            {
                CloseStream();
                if (request.exception != null)
                {
                    FinishWithException(request.exception);
                }
                else
                {
                    FinishWithResult(new Result());
                }
            });
        }

        private void CloseStream()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }

        private class Result : IDownloadToStreamResult
        {
        }
    }
}
