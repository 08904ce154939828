#pragma warning disable 0618

namespace DLC
{
  /// <summary>
  /// Read-only holder of an id, a URL and a super-pack record. The offline provider can pass a null
  /// record.
  /// </summary>
  public class AssetBundlePackData : IAssetBundlePackData
  {
    private readonly string _id;
    private readonly string _url;
    private readonly SuperPack.Record _record;

    public AssetBundlePackData(string id, string url, SuperPack.Record record)
    {
      _id = id;
      _url = url;
      _record = record;
    }

    public string id
    {
      get
      {
        return _id;
      }
    }

    public string url
    {
      get
      {
        return _url;
      }
    }

    public SuperPack.Record superPackRecord
    {
      get
      {
        return _record;
      }
    }

    public override string ToString ()
    {
      // Multi-line format, for logging.
      return string.Format ("id = {0}\nurl = {1}\nsuperPackRecord = {2}", id, url, _record);
    }

  }
}
