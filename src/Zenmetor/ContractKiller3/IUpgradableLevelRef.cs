/*
 * Extends a level entry with an item id and an xp_req amount.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3{
    public interface IUpgradableLevelRef : ILevelRef{
        string item_id { get; set; }
        long xp_req { get; set; }
    }
}
