/*
 * A store plate for a countable item in a pack, showing its icon and an X-prefixed amount, so
 * amount 5 reads "X5". Create loads it from its prefab path. The owning pack plate sets its width
 * through the widget that Awake caches.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ItemPackContentCountablePlate : UIElement
    {
        public LabelLocalization CountLabel;
        public StoreItemIcon Icon;

        private UIWidget _widget;

        public static ItemPackContentCountablePlate Create()
        {
            return Create<ItemPackContentCountablePlate>("GUI/Menu/Prefabs/Store/ItemPackContentCountablePlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public void Init(StoreItemRef storeItem)
        {
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem, null);
            
            CountLabel.nonLocalizedText = "X" + storeItem.Get_amount();
        }

        public void SetWidth(int width)
        {
            _widget.width = width;
        }

        private void Awake()
        {
            _widget = GetComponent<UIWidget>();
        }
    }
}
