/*
 * Shows one parameter as a localized name and a value, both taken from an IParameterInfoProvider.
 * Init stores the provider and parameter type, animates in the title, then calls UpdateValue.
 * Subclasses override UpdateValue to add visuals.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ParameterPlate : MonoBehaviour {
        public LabelLocalization Name;
        public LabelLocalization Value;
        protected IParameterInfoProvider _infoProvider;
        private bool _shortView;

        public string Id { get; private set; }
        public UpgradeType Type { get; private set; }

        public void Init(IParameterInfoProvider infoProvider, UpgradeType parameter_type, bool shortView) {
            _shortView = shortView;

            _infoProvider = infoProvider;
            // Id is the enum member's name, e.g. a type member named Damage gives "Damage".
            Id = parameter_type.ToString();
            Type = parameter_type;

            UIAnimationPresets.SetTextAndAnimate(Name, _infoProvider.GetTitleLocalizedName(Type));

            UpdateValue();
        }

        /// <summary>
        /// Infinite parameters show the ∞ symbol. All others animate a count up to the provider's
        /// value, using the short format when _shortView is set.
        /// </summary>
        public virtual void UpdateValue() {
            if (_infoProvider.IsInfinityParameter(Type))
            {
                Value.nonLocalizedText = "∞";
            }
            else
            {
                UIAnimationPresets
                    .SetCountAndAnimate(Value, (float)_infoProvider.GetValue(Type), _shortView);
            }
        }
    }
}
