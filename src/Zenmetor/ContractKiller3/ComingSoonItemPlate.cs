/*
 * Placeholder plate for an item that is not yet available: it loads from its store prefab and,
 * after the base initialization, fills its icon from the store item.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ComingSoonItemPlate : BaseItemPlate
    {
        public StoreItemIcon Icon;


        public static ComingSoonItemPlate Create()
        {
            return Create<ComingSoonItemPlate>("GUI/Menu/Prefabs/Store/ComingSoonItemPlate");
        }

        public override void Init(StoreItemRef itemRef, int level)
        {
            base.Init(itemRef, level);
            UIUtil.InitItemIconWithStoreItem(Icon, itemRef);
        }
    }
}
