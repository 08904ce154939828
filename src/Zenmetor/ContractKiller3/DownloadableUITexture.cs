/*
 * Shows an image from a URL in an NGUI texture, caching the file under Unity's temporary cache
 * path. Start maps the URL path to a cache file and loads it at once if present; otherwise it
 * starts a download to that file and shows the loading indicator, and the completion handler loads
 * the texture on success and hides the indicator.
 */
using System;
using System.IO;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DownloadableUITexture : MonoBehaviour
    {
        public string url;
        public GameObject loadingIndicator;
        public UITexture targetTexture;
        public bool adjustSizeAfterLoad;
        
        DownloadToFileAction _download;
        private string _absoluteFilename;

        private void Start()
        {
            // The Uri constructor throws for a relative or malformed url.
            Uri httpUri = new Uri(url);
            // Dropping the leading slash turns "/img/a.png" into "img/a.png"; a rooted second
            // argument would make Path.Combine discard the cache directory.
            var relativePath = httpUri.LocalPath.Remove(0, 1);
            _absoluteFilename = Path.Combine(Application.temporaryCachePath, relativePath);

            if (File.Exists(_absoluteFilename))
            {
                LoadTexture();
            }
            else
            {
                _download = DownloadToFileAction.DownloadToTempCachePath(url, relativePath);
                _download.Complete += (action) => OnDownloadComplete();
            }

            // Hidden first so a cached image leaves the indicator off.
            if (loadingIndicator != null)
                loadingIndicator.SetActive(false);

            if (_download != null)
            {
                _download.Start();
                if (loadingIndicator != null)
                    loadingIndicator.SetActive(true);
            }
        }

        /// <summary>
        /// Terminates the download if one was started.
        /// </summary>
        private void Destroy()
        {
            if (_download != null)
                _download.Terminate();
        }

        private void LoadTexture()
        {
            if (targetTexture != null)
            {
                // The initial size comes from the widget; LoadImage resizes the texture to the
                // decoded image.
                Texture2D texture = new Texture2D(targetTexture.width, targetTexture.height, TextureFormat.ARGB32, false);
                texture.LoadImage(File.ReadAllBytes(_absoluteFilename));
                targetTexture.mainTexture = texture;

                // MakePixelPerfect resizes the widget to the loaded texture.
                if(adjustSizeAfterLoad)
                    targetTexture.MakePixelPerfect();
            }
        }

        private void OnDownloadComplete()
        {
            // A failed download leaves the current texture in place but still hides the indicator.
            if (_download.success)
            {
                LoadTexture();
            }

            if(loadingIndicator != null)
                loadingIndicator.SetActive(false);
        }
    }
}
