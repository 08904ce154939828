/*
 * A modal dialog announcing a new VIP level. Create loads the prefab and calls Init with the event
 * and level; Init starts the timer from the event's watchdog item, takes the top reward for the
 * level for the title and congratulation text, and shows the reward's first store item as an icon.
 * Weapon rewards fill the weapon block and hide the amount, other rewards hide the weapon block
 * instead. The base Init runs last, after all fields are filled.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventNewLevelDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventNewLevelDialog";

        public LabelLocalization Title;
        public WatchdogTimerPlate Timer;
        public LabelLocalization Congrats;
        public StoreItemIcon Icon;
        public GameObject WeaponBlock;
        public BaseWeaponPlate IconSelector;
        public ItemStarsPlate StarsPlate;
        public LabelLocalization Name;
        public LabelLocalization Power;
        public LabelLocalization Amount;
        public GameObject Exclusive;

        public static VIPEventNewLevelDialog Create(Model.VIPEventRef eventRef, int level)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventNewLevelDialog;
            dialog.Init(eventRef, level);
            return dialog;
        }

        public void OnViewEventTapped()
        {
            Destroy();
            ScreensManager.Instance.SwitchTo<VIPEventScreen>();
        }

        protected void Init(Model.VIPEventRef eventRef, int level)
        {
            // With no event or no watchdog item for it, the timer is left uninitialized.
            var item = eventRef == null ? null : Env.watchdog.GetItem(eventRef.id);
            if (item != null)
            {
                Timer.Init(item);
            }

            var rewardRef = Env.play.GetTopVIPRewardForLevel(level);
            Title.nonLocalizedText = rewardRef.lid_level.GetString();

            if (Congrats != null)
            {
                Congrats.nonLocalizedText = Strings.GetStringFormat("LID_NEW_VIP_LEVEL", rewardRef.lid_level.GetString());
            }
            
            // Only the first store item id of the reward is shown, so the reward needs at least
            // one.
            var storeItem = Env.play.reference.Get<Model.StoreItemRef>(rewardRef.store_item_ids[0]);
            var weapon = storeItem.item as Model.PlayerWeaponRef;

            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);

            if (weapon != null)
            {
                Amount.gameObject.SetActive(false);
                IconSelector.Init(weapon.Get_type());
                StarsPlate.SetCount(weapon);
                Name.nonLocalizedText = weapon.lid.GetString();
                Power.nonLocalizedText = weapon.power.ToShortString();
            }
            else
            {
                // The amount label appears only above 1: an amount of 3 shows X3, an amount of 1
                // hides it.
                Amount.gameObject.SetActive(storeItem.Get_amount() > 1);
                if (storeItem.Get_amount() > 1)
                {
                    Amount.nonLocalizedText = string.Format("X{0}", storeItem.Get_amount());
                }
                WeaponBlock.SetActive(false);
            }

            Exclusive.SetActive(rewardRef.exclusive);

            Init();
        }
    }
}
