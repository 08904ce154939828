/*
 * Small perk plate. Create instantiates its prefab, and Init fills the icon, multiplier label and
 * shadow from a gameplay effect ref. The hint helper registered in Awake shows the effect's hint
 * lid when invoked.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class PerkItemShortPage: UIElement {
		public Transform icon;
		public LabelLocalization level;
		public GameObject shadow;
		
		private UIWidget _colliderWidget;
		private string _hintLid;
		
		private void Awake() {
			_colliderWidget = AddHintHelper("OnHint");
		}
		
		public static PerkItemShortPage Create() {
			return Create<PerkItemShortPage>("GUI/Menu/Prefabs/PerksPlateShort");
		}
		
		public void Init(GameplayEffectRef effectRef, float value, bool inClan) {
            _hintLid = effectRef.lid_hint;
			// Old icon children are cleared so a re-Init does not stack icons. When the prefab
			// path is empty, the icon stays blank.
			icon.DestroyChildren();
			if (!string.IsNullOrEmpty(effectRef.prefab)) {
				GameObject icon3dInstance = Utils.LoadAndInstantiate(effectRef.prefab);
				Utils.PlaceUnder(icon3dInstance, icon);
			}

            // Example: value 1.5 in a clan shows "x1.5" with no shadow; value 1 hides the label
            // and shadows the plate; value 2 outside a clan shows the label but stays shadowed.
            level.gameObject.SetActive(value > 1f);
			level.nonLocalizedText = Strings.GetStringFormat("x{0}", value.ToString());
		    shadow.SetActive(value <= 1f || !inClan);
		}
		
		private void OnHint() {
			HintForUIElement.ShowHint(_colliderWidget, _hintLid);
		}
	}
}
