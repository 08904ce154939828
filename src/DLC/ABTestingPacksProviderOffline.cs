/*
 * Offline variant: builds one pack per PackRef known to Env.play.reference rather than per record,
 * pairing each with the record of the same id and using only the id plus ".version" as its URL,
 * then finishes after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace DLC
{
  public class ABTestingPacksProviderOffline : IAssetBundlePacksProvider
  {
    private List<IAssetBundlePack> _packs = new List<IAssetBundlePack>();

    public IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack)
    {
      return Zenmetor.AOps.UnityOperations.FromRoutine(
          GetAssetBundlePacksCoroutine(superPack),
          Env.coroutineStarter).ToFunc(op => _packs);
    }

    private IEnumerator GetAssetBundlePacksCoroutine(SuperPack superPack)
    {
      _packs = Env.play.reference.GetAll<PackRef>()
        .Select(p => new { Ref = p, Pack = superPack.Records.Count > 0 ? superPack.Records.Find(r => r.Id == p.id): new SuperPack.Record() })
                .Select(p => new AssetBundlePackData(p.Ref.id, p.Ref.id + ".version", p.Pack))
                .ToList().ConvertAll(data => new AssetBundlePack(data) as IAssetBundlePack);
      yield return null;
    }

  }
}
