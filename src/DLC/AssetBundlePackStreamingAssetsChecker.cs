/*
 * Checks whether the file named at the end of the pack URL exists under
 * StreamingAssets/AssetBundles, ignoring the rest of the URL.
 */
using System.IO;
using UnityEngine;

namespace DLC
{
  public static class AssetBundlePackStreamingAssetsChecker
  {
    public static bool AssetPackPresentInStreamingAssets(IAssetBundlePackData data)
    {
      string sourceFileName = Path.GetFileName(data.url);
      string sourceFilePath = Application.streamingAssetsPath + "/AssetBundles/" + sourceFileName;
      return File.Exists(sourceFilePath);
    }
  }
}
