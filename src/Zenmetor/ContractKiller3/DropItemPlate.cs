/*
 * Fills one row plate of a drop list. It sets the icon, stars and name, an info line chosen by
 * item kind, an optional power badge, the icon scale and widget overflow. Two prefab variants can
 * be created, and Init adapts to whether the loaded one has a Power object.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DropItemPlate: UIElement
    {
        public StoreItemIcon Icon;
        public LabelLocalization NameLabel;
        public LabelLocalization InfoLabel;
        public ItemStarsPlate Stars;
        public UIWidgetOverflow WidjetOverflow;
        public UIWidgetOverflow CraftPartWidjetOverflow;

        public LabelLocalization PowerLabel;
        public GameObject Power;

        public override bool IsCached() => false;
    
        public static DropItemPlate Create()
        {
            return Create<DropItemPlate>("GUI/Common/Prefabs/DropItemPlate");
        }
        
        public static DropItemPlate CreatePVP()
        {
            return Create<DropItemPlate>("GUI/Common/Prefabs/PVPDropItemPlate");
        }

        public void Init(StoreItemRef item, bool showCount)
        {
            UIUtil.InitItemIconWithStoreItem(Icon, item, null);
            Stars.SetCount(item);
            
            NameLabel.nonLocalizedText = Strings.GetString(item.Get_lid());
            
            // Info text is chosen in this order: the weapon part label, then weapon or drone
            // power, then "X amount" when counts are requested, otherwise empty.
            if (item.item as CraftPartRef != null && (item.item as CraftPartRef).IsWeaponPart())
            {
                InfoLabel.nonLocalizedText = Strings.GetString("LID_WEAPON_PART");
            }  
            else if ((item.item as PlayerWeaponRef != null || item.item as SupportDroneWeaponRef != null))
            {
                // When a Power badge exists, the power is shown there instead, so the info line is
                // blanked rather than showing the value twice.
                if (Power != null)
                {
                    InfoLabel.nonLocalizedText = string.Empty;
                }
                else
                {
                    InfoLabel.nonLocalizedText = Strings.GetStringFormat("LID_POWER_DIGIT",
                        UIUtil.ToShortString(Env.play.GetShownPower(item.item)));
                }
            }
            else if (showCount)
            {
                // For example, an amount of 5 gives "X 5".
                InfoLabel.nonLocalizedText = "X " + item.Get_amount();
            }
            else
            {
                InfoLabel.nonLocalizedText = string.Empty;
            }

            // Only prefabs with a Power object have the badge. It is shown for player and drone
            // weapons, and hidden with empty text for anything else.
            if (Power != null)
            {
                if (item.item as PlayerWeaponRef != null || item.item as SupportDroneWeaponRef != null)
                {
                    Power.SetActive(true);
                    PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(item.item));
                }
                else
                {
                    Power.SetActive(false);
                    PowerLabel.nonLocalizedText = string.Empty;
                }
            }

            // Items that have a related weapon are drawn at 80% size.
            float scale = Env.play.GetRelatedWeapon(item) == null ? 1f : 0.8f;
            Icon.transform.SetLocalScale(scale, scale, scale);

            // Overflow targets the icon's first child. Craft parts use CraftPartWidjetOverflow
            // when it is assigned and otherwise fall back to WidjetOverflow. Nothing happens when
            // the icon has no children.
            if (Icon.transform.childCount > 0)
            {
                if (item.item is CraftPartRef && CraftPartWidjetOverflow != null)
                {
                    CraftPartWidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                    CraftPartWidjetOverflow.Overflow();
                }
                else if (WidjetOverflow != null)
                {
                    WidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                    WidjetOverflow.Overflow();
                }
            }
        }
    }
}
