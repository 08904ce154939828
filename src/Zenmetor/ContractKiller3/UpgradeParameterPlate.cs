/*
 * Adds an optional change indicator and selection marker to a parameter plate. Select shows the
 * signed change and activates the marker, while Unselect clears both.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class UpgradeParameterPlate : ParameterPlate {
        public LabelLocalization AdditionalValue;

        public GameObject Selected;

        public void Select(double additionalValue) {
            if (AdditionalValue != null) {
                // Zero shows nothing, negatives keep their own minus sign, and positives get a
                // plus: -3 gives "-3" and 2.5 gives "+2.5".
                if (additionalValue == 0) {
                    AdditionalValue.nonLocalizedText = string.Empty;
                }
                else if (additionalValue < 0) {
                    AdditionalValue.nonLocalizedText = additionalValue.ToString();
                }
                else {
                    AdditionalValue.nonLocalizedText = string.Format("+{0}", additionalValue);
                }
            }

            if (Selected != null) {
                Selected.SetActive(true);
            }
        }

        public void Unselect() {
            if (AdditionalValue != null) {
                AdditionalValue.nonLocalizedText = string.Empty;
            }
            
            if (Selected != null) {
                Selected.SetActive(false);
            }
        }

        void Awake() {
            
        }
    }
}
