/*
 * Fills a weapon slot the player has nothing for, showing the slot type's icon and name and a
 * store button. Init may run repeatedly: it replaces the previous icon, resets a tutorial delay
 * that Update counts down, and hides the store button while the store is locked. OnStore ignores
 * presses until the delay ends, then opens StoreScreen on the slot type's category.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class WeaponPlateEmpty : BaseWeaponPlate
    {
        public LabelLocalization TypeLabel;
        public Transform IconOffset;
        public GameObject StoreButton;

        private int _framesBeforeInit;
        private bool _initialized;
        private WeaponType _type;
        private GameObject _weaponTypeIcon;

        private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

        public override void Init(WeaponType type)
        {
            base.Init(type);

            _type = type;
            _initialized = false;
            _framesBeforeInit = 0;
            if (TutorialProps.InProgress)
            {
                _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
            }

            // Nothing here reactivates the button once it has been hidden.
            if (TutorialProps.StoreLocked && StoreButton != null)
            {
                StoreButton.SetActive(false);
            }

            // Destroying the earlier icon keeps a repeated Init from stacking icons under
            // IconOffset.
            if (_weaponTypeIcon != null)
            {
                Destroy(_weaponTypeIcon);
                _weaponTypeIcon = null;
            }
            // WeaponType.Null gets no icon and leaves TypeLabel's text unchanged.
            if (type != WeaponType.Null)
            {
                _weaponTypeIcon = Utils.LoadAndInstantiate(Env.play.GetWeaponTypeIconPath(type));
                Utils.PlaceUnder(_weaponTypeIcon, IconOffset);

                TypeLabel.nonLocalizedText = Strings.GetString(Env.play.GetWeaponTypeLid(type));
            }
        }

        public void SetEnabled()
        {
            foreach (var button in GetComponentsInChildren<UIButton>())
            {
                button.enabled = false;
                button.collider.enabled = true;
                button.enabled = true;
            }
        }

        #region Unity Lifecycle

        private void Update()
        {
            if (!_initialized)
            {
                if (--_framesBeforeInit <= 0)
                {
                    _initialized = true;
                }
            }
        }

        #endregion

        #region Interface

        public void OnStore()
        {
            if (!_initialized)
            {
                return;
            }

            var category = Env.play.GetStoreCategoryForWeaponType(_type);
            // The callback only sets the store's default category id; the screen object passed in
            // is not used.
            ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
            {
                StoreScreen.SetupAsDefault(category.id);
            });
        }

        #endregion
    }
}
