/*
 * A modal dialog that announces a weapon given to the player. Create builds it from a prefab and
 * fills the name from the weapon's localization id. It fills the icon from the first store item
 * whose item id matches the weapon, then calls Init. Accepting invokes the OnAccept subscribers
 * before the dialog is destroyed. OnDestroy clears the subscribers so the dialog keeps no
 * references to them afterwards.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;


namespace Zenmetor.ContractKiller3 {

    public class WeaponGivenDialog : ModalDialogContent {

        const string PREFAB_PATH = "GUI/Menu/Prefabs/WeaponGivenDialog";
        const int BG_DEPTH = 5;

        public LabelLocalization WeaponName;
        public StoreItemIcon WeaponIcon;

        public event Action OnAccept;

        public static WeaponGivenDialog Create(string playerWeaponId) {
            WeaponGivenDialog dialog = ModalDialog.CreateFrom(PREFAB_PATH) as WeaponGivenDialog;
            dialog.SetupWeaponName(playerWeaponId);
            dialog.SetupWeaponImage(playerWeaponId);
            dialog.Init();

            return dialog;
        }

        void OnDestroy() {
            this.OnAccept = null;
        }

        public void OnAcceptButtonPressed() {
            if (this.OnAccept != null) {
                this.OnAccept();
            }
            this.Destroy();
        }

        private void SetupWeaponName(string playerWeaponId) {
            PlayerWeaponRef weaponRef = Env.play.reference.Get<PlayerWeaponRef>(playerWeaponId);
            WeaponName.nonLocalizedText = Zenmetor.Localization.Strings.GetString(weaponRef.lid);
        }

        private void SetupWeaponImage(string playerWeaponId) {
            // Takes the first store item in the reference list whose item id equals the weapon id.
            StoreItemRef storeItem = Env.play.reference.GetAll<StoreItemRef>().Find(
                delegate(StoreItemRef sItem) { return sItem.item.id == playerWeaponId; });
            UIUtil.InitItemIconWithStoreItem(WeaponIcon, storeItem);
        }
    }
}
