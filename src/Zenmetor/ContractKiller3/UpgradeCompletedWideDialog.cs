/*
 * A modal dialog listing upgraded parameters, one row per entry with name, old value, a > sign and
 * new value. Create stores the list before calling Init, which builds the rows from the
 * pairNameValue template: the first row fills the template itself, later rows fill clones, and all
 * rows are stacked and centred vertically under the template's parent. Labels in a row are found
 * by substrings of their object names.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UpgradeCompletedWideDialog : ModalDialogContent
    {
        public class UpgradedParameter
        {
            public string p_name;
            public long p_val_last;
            public long p_val_curr; 
        }

        private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedWideDialog";

        public GameObject pairNameValue;

        private List<UpgradedParameter> _upgradedParameters;

        public static UpgradeCompletedWideDialog Create(List<UpgradedParameter> parameters)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedWideDialog;
            dialog._upgradedParameters = parameters;
            dialog.Init();
            return dialog;
        }

        public override void Init()
        {
            base.Init();
            if (pairNameValue != null && _upgradedParameters != null && _upgradedParameters.Count > 0)
            {
                // Each row is 100 units tall with a 10-unit gap, so three rows span 320.
                float yOffset = _upgradedParameters.Count*100 + (_upgradedParameters.Count - 1)*10;

                foreach(UpgradedParameter upgradedParameter in _upgradedParameters)
                {
                    // IndexOf returns the first match, so an entry listed twice is placed in its
                    // first slot both times.
                    int index = _upgradedParameters.IndexOf(upgradedParameter);
                    GameObject propertyGO = index == 0 ? pairNameValue : Utils.Instantiate(pairNameValue);
                    LabelLocalization[] labels = propertyGO.GetComponentsInChildren<LabelLocalization>();
                    foreach (LabelLocalization label in labels)
                    {
                        // Names are compared in lower case and checked in this order, so a label
                        // whose name contains name is always treated as the name label.
                        if (label.name.ToLower().Contains("name"))
                        {
                            label.nonLocalizedText = upgradedParameter.p_name;
                        }
                        else if(label.name.ToLower().Contains("valueleft"))
                        {
                            label.nonLocalizedText = upgradedParameter.p_val_last.ToShortString();
                        }
                        else if (label.name.ToLower().Contains("valueright"))
                        {
                            label.nonLocalizedText = upgradedParameter.p_val_curr.ToShortString();
                        }
                        else if (label.name.ToLower().Contains("sign"))
                        {
                            label.nonLocalizedText = ">";
                        }
                    }
                    propertyGO.PlaceUnder(pairNameValue.transform.parent);
                    // Centres the stack on y = 0: with three rows and yOffset 320, rows land at
                    // 110, 0 and -110.
                    propertyGO.transform.localPosition = new Vector3(0, yOffset/2.0f - 100 * (index + 0.5f) - index * 10, 0);
                }
            }
        }

        public void OnContinueTapped()
        {
            Destroy();
        }
    }
}
