/*
 * A store plate for a weapon in a pack: icon, stars, localized name and short-form power, loaded
 * by Create from its prefab path. Init reads the store item's entity as a WeaponRef. SetWidth
 * resizes the widget cached in Awake.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ItemPackContentWeaponPlate : UIElement
    {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        private UIWidget _widget;

        public static ItemPackContentWeaponPlate Create()
        {
            return Create<ItemPackContentWeaponPlate>("GUI/Menu/Prefabs/Store/ItemPackContentWeaponPlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public void Init(StoreItemRef storeItem)
        {
            // The owning pack plate sends only PlayerWeaponRef entries here.
            WeaponRef weaponRef = storeItem.item as WeaponRef;

            UIUtil.InitItemIconWithStoreItem(Icon, storeItem, null);
            StarsPlate.SetCount(weaponRef);
            NameLabel.nonLocalizedText = Strings.GetString(storeItem.Get_lid());
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(weaponRef.power);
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
