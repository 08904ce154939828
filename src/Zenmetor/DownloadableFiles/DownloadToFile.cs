/*
 * Passes the download factory a stream opener for a temporary path, listens for the inner download
 * to finish, then removes the temporary file on failure or moves it over the target path and
 * reports its size on success. The operation's finish always comes from the constructor or the
 * finished handler, and cancelling goes to the inner download.
 */
using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.AOps.OperationBase;

namespace Zenmetor.DownloadableFiles
{
    /// <summary>
    /// Downloads into a temporary file and moves it to its place once the download succeeded, so a
    /// failed or cancelled download never leaves a partial file at the target path.
    /// </summary>
    public class DownloadToFile : FuncBase<IDownloadToFileResult>, IFunc<IDownloadProgress, IDownloadToFileResult>
    {
        private readonly string _toPath;
        private readonly string _tempPath;
        private IFunc<IDownloadProgress, IDownloadToStreamResult> _download;

        /// <param name="downloadFactory">Starts the download of a URL into the stream that the given factory opens.</param>
        public static IFunc<IDownloadProgress, IDownloadToFileResult> Create(string url, string toPath, string tempPath,
            Func<string, Func<Stream>, IFunc<IDownloadProgress, IDownloadToStreamResult>> downloadFactory)
        {
            return new DownloadToFile(url, toPath, tempPath, downloadFactory);
        }

        private DownloadToFile(string url, string toPath, string tempPath,
            Func<string, Func<Stream>, IFunc<IDownloadProgress, IDownloadToStreamResult>> downloadFactory)
        {
            _toPath = toPath;
            _tempPath = tempPath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_tempPath));
                // The lambda defers File.Create, so the temporary file is created (or truncated)
                // only when the download opens its stream.
                _download = downloadFactory(url, () => File.Create(_tempPath));
            }
            catch (Exception ex)
            {
                // A failure to create the folder or start the download finishes this operation at
                // once, and no finished handler is attached.
                FinishWithException(ex);
                return;
            }
            _download.finished += OnDownloadFinished;
        }

        public IDownloadProgress progress
        {
            // Null when the constructor could not start the download.
            get { return _download != null ? _download.progress : null; }
        }

        protected override void CancelImplementation()
        {
            _download.Cancel();
        }

        private void OnDownloadFinished()
        {
            try
            {
                if (_download.exception != null)
                {
                    // A failed download deletes its partial temporary file before reporting the
                    // same exception.
                    if (File.Exists(_tempPath))
                    {
                        File.Delete(_tempPath);
                    }
                    FinishWithException(_download.exception);
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(_toPath));
                // File.Move throws if the destination exists, so the old target is deleted first.
                // Between the two steps neither the old file nor the new one is at the target
                // path.
                if (File.Exists(_toPath))
                {
                    File.Delete(_toPath);
                }
                File.Move(_tempPath, _toPath);
                FinishWithResult(new Result(new FileInfo(_toPath).Length));
            }
            catch (Exception ex)
            {
                // An IO error here finishes with that exception; the temporary file can stay
                // behind.
                FinishWithException(ex);
            }
        }

        private class Result : IDownloadToFileResult
        {
            public Result(long? size)
            {
                this.size = size;
            }

            public long? size { get; private set; }
        }
    }
}
