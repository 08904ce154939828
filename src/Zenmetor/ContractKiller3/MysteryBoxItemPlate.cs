/*
 * A store plate for a mystery box, created from its prefab path and not cached. Init lets the base
 * plate set up first, then fills the localized name, info text and icon. Refresh adds nothing to
 * the base behavior.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class MysteryBoxItemPlate : BaseItemPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization InfoLabel;
        public StoreItemIcon Icon;

        public static MysteryBoxItemPlate Create()
        {
            return Create<MysteryBoxItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxItemPlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public override void Init(StoreItemRef itemRef, int level)
        {
            base.Init(itemRef, level);

            NameLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid());
            // The info text uses the store item's separate info lid, not its name lid.
            InfoLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid_info());
            UIUtil.InitItemIconWithStoreItem(Icon, itemRef, null);
        }

        public override void Refresh()
        {
            base.Refresh();
        }
    }
}
