/*
 * Shows one owned weapon: its name, store icon, stars, power and an upgrade button. Init fills
 * these from a PlayerWeaponRef and restarts a short delay that Update counts down. OnUpgrade
 * ignores presses until that delay ends, then opens UpgradesScreen for the player's copy of the
 * weapon.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponPlate : BaseWeaponPlate
    {
        public LabelLocalization Name;
        public LabelLocalization PowerLabel;
        public LabelLocalization TypeLabel;
        public GameObject UpgradeButton;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;


        private int _framesBeforeInit;
        private bool _initialized;
        private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

        private PlayerWeaponRef _ref;

        public void Init(PlayerWeaponRef weaponRef)
        {
            _ref = weaponRef;

            base.Init(_ref.Get_type());

            Name.nonLocalizedText = Strings.GetString(_ref.lid);            
            UIUtil.InitItemIconWithStoreItem(Icon, Env.play.GetStoreItemFor(weaponRef), null);

            // Outside the tutorial the counter starts at 0, so the first Update after Init ends
            // the delay; in the tutorial the fifth Update brings 5 down to 0.
            _initialized = false;
            _framesBeforeInit = 0;
            if (TutorialProps.InProgress)
            {
                _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
            }

            if( StarsPlate != null )
                StarsPlate.SetCount(weaponRef);

            UpdateUpgradeButtonVisibility();
            UpdatePower(Env.play.GetPower(_ref));
        }

        public PlayerWeaponRef Ref { get { return _ref; } }

        public void SetEnabled()
        {
            // Turns each child UIButton off and back on, enabling its collider in between,
            // whatever state the button was in before.
            foreach (var button in GetComponentsInChildren<UIButton>())
            {
                button.enabled = false;
                button.collider.enabled = true;
                button.enabled = true;
            }
        }

        public UISprite GetUpgradeButtonSprite()
        {
            // Returns the first sprite under the first UIButton found among the children.
            return GetComponentInChildren<UIButton>().GetComponentInChildren<UISprite>();
        }

        public void UpdatePower(long power)
        {
            // Zero or negative power hides the label; the text is still rebuilt, with an NGUI
            // colour tag before the shortened number.
            PowerLabel.gameObject.SetActive(power > 0);
            PowerLabel.nonLocalizedText = Strings.GetStringFormat(
                "LID_POWER_DIGIT", "[5AFFA0]" + UIUtil.ToShortString(power));
        }

        #region Unity Lifecycle

        private void Start()
        {
        }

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

        public void OnUpgrade()
        {
            if (!_initialized)
            {
                return;
            }

            var weaponDescriptor = Env.player.GetWeapon(_ref.id);
            var screensManager = Utils.FindObjectOfType<ScreensManager>();
            screensManager.SwitchTo<UpgradesScreen>(s=>(s as UpgradesScreen).Init(weaponDescriptor));
        }

        private void UpdateUpgradeButtonVisibility()
        {
            if (UpgradeButton != null)
            {
                UpgradeButton.gameObject.SetActive(!TutorialProps.HideWeaponUpgrade);
            }
        }

        #endregion
    }
}
