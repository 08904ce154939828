/*
 * Builds one asset-bundle pack per super-pack record, pointing each at the record's base URL, a
 * slash, the pack id and ".version" (base "b", id "p" gives "b/p.version"). GetAssetBundlePacks
 * runs the building coroutine as an operation on Env.coroutineStarter and yields the _packs field
 * as its result.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace DLC
{
  public class ABTestingPacksProvider : IAssetBundlePacksProvider
  {
    public class Logger : LoggerSingleton<Logger>
    {
      public Logger()
      {
        SetLoggerName("DLC.ABTestingPacksProvider");
      }
    }

    private List<IAssetBundlePack> _packs = new List<IAssetBundlePack>();


    public IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack)
    {
      // The lambda reads the field when it runs, so it returns whichever list the coroutine last
      // assigned.
      return Zenmetor.AOps.UnityOperations.FromRoutine(GetAssetBundlePacksCoroutine(superPack)
        , Env.coroutineStarter).ToFunc(_ => _packs);
    }


    private IEnumerator GetAssetBundlePacksCoroutine(SuperPack superPack)
    {
      _packs = new List<IAssetBundlePack>();

      var ind = 0;

      foreach (var recordPack in superPack.Records)
      {
        var packId = recordPack.Id;

        const string packExtension = ".version";
        var path = recordPack.BaseUrl + "/" + packId + packExtension;

        CustomAndroidUtils.Instance.AboutScreenBundleTag(recordPack.BaseUrl);
        var packData = new AssetBundlePackData(packId, path, recordPack);

        _packs.Add(new AssetBundlePack(packData));

        ind++;
        // Yields a frame after every 30th record (30, 60, ...), spreading large super packs over
        // several frames.
        if (ind%30 == 0)
        {
          yield return null;
        }
      }
    }
  }
}
