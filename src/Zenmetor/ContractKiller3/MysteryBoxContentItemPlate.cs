/*
 * Shows one possible reward of a mystery box: icon, one or two name lines, stars, optional power
 * and an optional badge. Init picks the name text by item kind, sets stars and power from the
 * related weapon or drone weapon, and resets the name labels to full alpha and auto-rotation to
 * off. The owner can turn auto-rotation on with SetRotationState, after which every enable of the
 * plate plays a click sound. Awake sets up Widget and Label for the owner.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class MysteryBoxContentItemPlate : UIElement
    {
        public StoreItemIcon Icon;
        public LabelLocalization NameLabel;
        public LabelLocalization NameLabel2;
        public GameObject PowerGroup;
        public LabelLocalization PowerLabel;
        public ItemStarsPlate StarsPlate;
        public LabelLocalization BadgeLabel;
        public UIWidgetOverflow IconOverflow;

        public StoreItemRef Item { get; private set; }

        public UIWidget Widget { get; private set; }
        
        public UILabel Label { get; private set; }

        private bool _autoRotation;

        public static MysteryBoxContentItemPlate Create()
        {
            return Create<MysteryBoxContentItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxContentItemPlate");
        }

        public void Init(StoreItemRef storeItem, bool desired)
        {
            Item = storeItem;

            UIUtil.InitItemIconWithStoreItem(Icon, storeItem, null);

            // Craft parts are named after what they belong to: the related weapon first, then the
            // body skin, then the clan war field. A part with none of these falls through to the
            // later branches.
            bool toWeaponPart = storeItem.item is CraftPartRef;
            PlayerWeaponRef relatedWeapon = Env.play.GetRelatedWeapon(storeItem);
            PlayerBodySkinRef relatedSkin = Env.play.GetRelatedBodySkin(storeItem);
            ClanWarFieldRef relatedField = Env.play.GetRelatedClanWarField(storeItem);

            SupportDroneWeaponRef supportDroneWeapon = null;
            if (storeItem.item is SupportDroneWeaponRef)
            {
                supportDroneWeapon = storeItem.item as SupportDroneWeaponRef;

                // Drone weapon icons get the overflow fit, but only when IconOverflow is assigned
                // and the icon has a child.
                if (IconOverflow != null && Icon.transform.childCount > 0)
                {
                    IconOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                    IconOverflow.Overflow();
                }
            }

            if (toWeaponPart && relatedWeapon != null)
            {
                NameLabel.nonLocalizedText = Strings.GetString(relatedWeapon.lid);
                // The weapon name goes on the first line and the grouped part count on the second,
                // so 1200 shows as "1,200" under an English culture.
                NameLabel2.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
            }
            else if (toWeaponPart && relatedSkin != null)
            {
                NameLabel.nonLocalizedText = Strings.GetStringFormat("LID_SKIN_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
                NameLabel2.nonLocalizedText = string.Empty;
            }
            else if (toWeaponPart && relatedField != null)
            {
                NameLabel.nonLocalizedText = Strings.GetString(relatedField.lid);
                NameLabel2.nonLocalizedText = Strings.GetStringFormat("LID_MAP_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
            }
            else if (storeItem.item is CurrencyRef)
            {
                // For currency, the lid is a format string that receives the shortened amount.
                NameLabel.nonLocalizedText = Strings.GetStringFormat(storeItem.Get_lid(), UIUtil.ToShortString(storeItem.Get_amount()));
                NameLabel2.nonLocalizedText = string.Empty;
            }
            else if (supportDroneWeapon != null)
            {
				SupportDroneWeaponSlotRef slotRef = Env.play.reference.GetAll<SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == supportDroneWeapon.weapon_type);
                // Drone weapons use their store lid when it is set, otherwise the lid of the slot
                // whose weapon_type matches.
                NameLabel.nonLocalizedText = !string.IsNullOrEmpty(storeItem.Get_lid())
                    ? Strings.GetString(storeItem.Get_lid())
                    : Strings.GetString(slotRef.lid);
                                
                NameLabel2.nonLocalizedText = string.Empty;
            }
            else if (storeItem.item is TrapRef)
            {
                // For example, a trap with amount 3 shows its name followed by ": 3".
                NameLabel.nonLocalizedText = Strings.GetString(storeItem.Get_lid()) + ": " + storeItem.Get_amount();
                NameLabel2.nonLocalizedText = string.Empty;
            }
            else
            {
                // Fallback: the lid is a format string that receives the grouped amount.
                NameLabel.nonLocalizedText = Strings.GetStringFormat(storeItem.Get_lid(), storeItem.Get_amount().ToString("n0"));
                NameLabel2.nonLocalizedText = string.Empty;
            }

            // Stars come from the related weapon when there is one, so a weapon part shows its
            // weapon's stars.
            StarsPlate.SetCount(relatedWeapon == null ? storeItem.item : relatedWeapon);

            // Power shows for a related weapon only when the reward is not a part of it. Drone
            // weapons are measured with inventory index -1.
            if ((relatedWeapon != null) && !toWeaponPart)
            {
                PowerGroup.SetActive(true);
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(relatedWeapon.power);
            }
            else if (supportDroneWeapon != null)
            {
                PowerGroup.SetActive(true);
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(supportDroneWeapon, -1));
            }
            else
            {
                PowerGroup.SetActive(false);
            }

            string badgeText = storeItem.Get_lid_box_badge_text();

            // An empty badge lid hides the badge.
            if (!string.IsNullOrEmpty(badgeText))
            {
                BadgeLabel.gameObject.SetActive(true);
                BadgeLabel.nonLocalizedText = Strings.GetString(badgeText);
            }
            else
            {
                BadgeLabel.gameObject.SetActive(false);
            }

            // Alpha is forced back to 1 on each Init, undoing any earlier fade of the name labels.
            if (NameLabel != null)
            {
                UIWidget       nameWidget1 = NameLabel.GetComponent<UIWidget>();
                if (nameWidget1 != null)
                    nameWidget1.alpha = 1.0f;
            }
            if (NameLabel2 != null)
            {
                // strange thing, but calling of UIWidget.enabled is a bit expensive
                // so I'm using alpha instead
                UIWidget nameWidget2 = NameLabel2.GetComponent<UIWidget>();
                if (nameWidget2 != null)
                    nameWidget2.alpha = 1.0f;
            }

            // Init always turns auto-rotation off, so SetRotationState must be called after Init
            // to enable the sound.
            _autoRotation = false;
        }

        public void SetRotationState(bool autoRotation)
        {
            _autoRotation = autoRotation;
                
        }

        void Awake()
        {
            // Adds a UIWidget only if the prefab lacks one.
            Widget = NGUITools.AddMissingComponent<UIWidget>(gameObject);

            Label = NameLabel.gameObject.GetComponent<UILabel>();
            

        }

        //activates after the Awake()
        private void OnEnable()
        {
            if (_autoRotation)
            {
                using (SoundManager.ISoundEffect soundEffect = SoundManager.SoundManager.Instance.GetEffect("mystery_box_click"))
                {
                    soundEffect.Play();
                }
            }
        }
    }
}
