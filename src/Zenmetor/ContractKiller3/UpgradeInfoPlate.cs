/*
 * Shows the details panel for a chosen upgrade node, with a copied icon, the parameter name and
 * value, a tip line and the buy buttons. Init must be called first to give the buy buttons their
 * receiver. ShowItemInfo moves the buttons away from the node, copies the node's visuals and fills
 * the tip and buttons based on the node's state. Hide only hides the buy buttons.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

    [RequireComponent(typeof (PanelBuyButtons))]
    public class UpgradeInfoPlate : MonoBehaviour {
        public Transform IconOffset;
        public LabelLocalization ParamLabel;
        public LabelLocalization ValueLabel;
        public GameObject ItemInfo;
        public LabelLocalization UpgradeTipLabel;
        public Color TipColorRed;
        public Color TipColorGreen;
        public bool ShiftOnSelection = true;

        public PanelBuyButtons BuyButtons;
        private GameObject _icon;
        protected IParameterInfoProvider _infoProvider;

        public void Init(ButtonBuy.IReceiver receiver) {
            BuyButtons.Init(receiver);
        }

        public void ShowItemInfo(StoreItemRef itemRef, UpgradeNodePlate plate, IUpgradableParameterInfoProvider infoProvider) {
            ItemInfo.SetActive(true);
            // Compares the node's world height with the buttons' original position converted to
            // world space. A node above that point shifts the buttons down by 170, and a node at
            // or below it shifts them up by 170.
            bool isDown = (plate.cachedTransform.position.y > BuyButtons.transform.parent.TransformPoint(BuyButtons.OriginalPosition).y);
            if (ShiftOnSelection) {
                BuyButtons.ShiftPos = new Vector3(0, isDown ? -170 : 170);
            }

            BuyButtons.Show();
            SetIcon(plate.Icon.gameObject);
            ParamLabel.nonLocalizedText = infoProvider.GetLocalizedName(((UpgradeRef) (plate.Ref)).parameter_id);
            ValueLabel.nonLocalizedText = plate.ValueLabel.nonLocalizedText;

            // Locked nodes show a red hint and earned nodes the green purchased label; both clear
            // the buy buttons' item. Only available nodes get a store item and watchdog id.
            if (plate.State == TreeNodePlateState.LOCKED) {
                UpgradeTipLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_UPGRADE_PREVIOUS_FIRST");
                UpgradeTipLabel.label.color = TipColorRed;
                BuyButtons.UpdateItem(null, string.Empty);
            }
            else if (plate.State == TreeNodePlateState.EARNED) {
                ShowUpgradePurchasedLabel();
            }
            else if (plate.State == TreeNodePlateState.AVAILABLE) {
                UpgradeTipLabel.nonLocalizedText = string.Empty;
                BuyButtons.UpdateItem(itemRef, infoProvider.GetWatchdogItemId(itemRef, (UpgradeRef)(plate.Ref)));
            }
        }

        public void Hide() {
            BuyButtons.Hide();
        }

        /// <summary>
        /// Also called on its own, so a purchase can be shown without rebuilding the whole panel.
        /// </summary>
        public void ShowUpgradePurchasedLabel()
        {
            Debug.Log("ShowUpgradePurchasedLabel");
            UpgradeTipLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_UPGRADE_PURCHASED");
            UpgradeTipLabel.label.color = TipColorGreen;
            BuyButtons.UpdateItem(null, string.Empty);
        }

        private void SetIcon(GameObject sourceIconToCopy) {
            if (_icon != null) {
                Destroy(_icon);
            }

            // The copy is instantiated at the origin and then moved under IconOffset. The previous
            // copy is destroyed first, so only one is kept.
            _icon = Instantiate(sourceIconToCopy, Vector3.zero, Quaternion.identity) as GameObject;

            Utils.PlaceUnder(_icon, IconOffset);
        }

    }

}
