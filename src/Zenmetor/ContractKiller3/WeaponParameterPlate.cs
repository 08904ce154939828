/*
 * A weapon parameter plate that adds a progress bar showing the value as a fraction of the weapon
 * type's maximum. Awake empties the bar. The overload of Init sets the maximum and then calls the
 * base Init, which leads to the bar being updated.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class WeaponParameterPlate : ParameterPlate {
        public UISlider ProgressBar;

        protected double _maxValue;

        void Awake() {
            ProgressBar.value = 0;
        }

        public void Init(PlayerWeaponDescriptor descriptor, UpgradeType parameter_type, bool shortView) {
            // Must be set before base.Init, which calls UpdateValue, and UpdateValue divides by
            // this value.
            _maxValue = PlayerWeaponDescriptor.GetMaxValueForType(parameter_type, descriptor.type);
            base.Init(descriptor, parameter_type, shortView);
        }

        public override void UpdateValue() {
            base.UpdateValue();
            if (_infoProvider.IsInfinityParameter(Type)) {
                UIAnimationPresets.SetValueAndAnimate(ProgressBar, 1f);
            }
            else {
                // A value of 30 with a maximum of 120 fills the bar to 0.25; infinite parameters
                // fill it completely.
                UIAnimationPresets.SetValueAndAnimate(ProgressBar, (float)(_infoProvider.GetValue(Type) / _maxValue));
            }
        }
    }
}
