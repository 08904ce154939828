/*
 * Downloads a URL to a file under a Unity data folder and reports the outcome as success or
 * failure. The static factories choose the destination and a staging path. Start builds a two-step
 * asynchronous chain: it deletes any existing destination file, then downloads through
 * DownloadFactory, which builds a web-request downloader from WebRequestFactory and a shared
 * coroutine callback pump. A Finally handler turns the chain's outcome into Success or Fail, and
 * Terminate cancels the chain.
 */
using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.DownloadableFiles;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;
using Zenmetor.AOps.MainThreadCallbackPump;
using UnityEngine;

public class DownloadToFileAction:SuccessableAction
{
    private IFunc<IDownloadProgress, IDownloadToFileResult> _asyncFunc;
    private string _downloadUrl;
    private string _toPath;
    private string _tempPath;

    public Exception failException
    {
        get;
        private set;
    }

    /// <summary>
    /// For path "maps/a.bin" the file ends at persistentDataPath/maps/a.bin, with
    /// temporaryCachePath/tempDownloadPath/maps/a.bin passed as the staging path.
    /// </summary>
    public static DownloadToFileAction DownloadToPeristentPath(string downloadUrl,string path)
    {
        var toPath = System.IO.Path.Combine(Application.persistentDataPath, path);
	string tempPath = Path.Combine(Application.temporaryCachePath, "tempDownloadPath");
	tempPath = Path.Combine(tempPath, path);
        DownloadToFileAction action = new DownloadToFileAction(downloadUrl, toPath, tempPath);

        return action;
    }

    public static DownloadToFileAction DownloadToTempCachePath(string downloadUrl, string path)
    {
        var toPath = System.IO.Path.Combine(Application.temporaryCachePath, path);
        string tempPath = Path.Combine(Application.temporaryCachePath, "tempDownloadPath");
        tempPath = Path.Combine(tempPath, path);

        DownloadToFileAction action = new DownloadToFileAction(downloadUrl, toPath, tempPath);

        return action;
    }

    private DownloadToFileAction(string downloadUrl, string toPath,string tempPath)
    {
        _downloadUrl = downloadUrl;
        _toPath = toPath;
        _tempPath = tempPath;
    }

    public override void Start()
    {
	base.Start();
 
	_asyncFunc = Chaining.ChainWithResult<IDownloadProgress, IDownloadToFileResult, IOperation>(
	Operation.FromAction(() =>
	{
		if (File.Exists(_toPath))
				{
					File.Delete(_toPath);
				}
	}),
	op => DownloadToFile.Create(_downloadUrl, _toPath, _tempPath, DownloadFactory))
	.WithProgress<IDownloadProgress>((op1, op2) => op2.progress);

	Transformation.Finally(_asyncFunc, op =>
	{
		// When the chain is not finished, neither Success nor Fail is called.
		if (op.isFinished)
		{
		    if (op.exception == null)
		    {
				
				// A download that ends without an exception still fails when the result size is
				// missing or zero, with a generic exception stored in failException.
				if (op.result.size != null && op.result.size.Value > 0)
			   {
					Success();
			   }
		       else
		       {
			       failException = new Exception("Bad file result");
			       Fail();
		       }
		    }
		    else
		    {
				failException = op.exception;
				Fail();
		    }
		}
	});
    }

    public override void Terminate ()
    {
		base.Terminate ();
		_asyncFunc.Cancel();
    }

    private IFunc<IDownloadProgress, IDownloadToStreamResult> DownloadFactory(string url, Func<Stream> streamFactory)
    {
        return new WebRequestDownloadToStream(url, streamFactory, WebRequestFactory, _pump);
    }

    private IWebRequestDownload WebRequestFactory(string url, Stream writeToStream, Action<IWebRequestDownload> onWebRequestDownloadFinished)
    {
        return new WebRequestDownload(url, writeToStream, onWebRequestDownloadFinished);
    }

    /// <summary>
    /// Static, so every download shares one pump built on a single CoroutineStarter.
    /// </summary>
    private static CoroutineCallbackPump _pump = new CoroutineCallbackPump(new CoroutineStarter());
}
