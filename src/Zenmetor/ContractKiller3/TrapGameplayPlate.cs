/*
 * Shows a trap's state during play by activating exactly one of four state plates. The chosen
 * plate is filled with the trap's description, its level, the value of its first gameplay effect
 * and its icon.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
	public class TrapGameplayPlate : MonoBehaviour {
		public enum State {
			DISABLED = 0,
			DEACTIVATED = 1,
			AVOIDED = 2,
			ACTIVATED = 3,
		}

		public TrapStatePlate disabledState;
		public TrapStatePlate deactivateState;
		public TrapStatePlate avoidedState;
		public TrapStatePlate activatedState;

		public void SetState(State state, StoreItemRef trapStoreItemRef, TrapRef trapRef, int level) {
			disabledState.gameObject.SetActive(false);
			deactivateState.gameObject.SetActive(false);
			avoidedState.gameObject.SetActive(false);
			activatedState.gameObject.SetActive(false);

			TrapStatePlate plate = disabledState;
			switch (state) {
				case State.ACTIVATED: plate = activatedState; break;
				case State.AVOIDED: plate = avoidedState; break;
				case State.DEACTIVATED: plate = deactivateState; break;
				// Any state value not listed above falls back to the disabled plate.
				default: plate = disabledState; break;
			}
			plate.gameObject.SetActive(true);
			UpdatePlate(plate, trapStoreItemRef, trapRef, level);
		}

		void UpdatePlate(TrapStatePlate statePlate, StoreItemRef trapStoreItemRef, TrapRef trapRef, int level) {
			statePlate.descriptionLabel.nonLocalizedText = Strings.GetString(trapRef.lid_description_for_enemy);
			statePlate.levelLabel.nonLocalizedText = string.Format("{0} {1}", Strings.GetString("LID_LEVEL"), level);
			// Only the first entry of gameplayEffects is shown.
			statePlate.effectLabel.nonLocalizedText = GetEffectValueByString(trapRef.gameplayEffects[0], level);
			statePlate.itemIcon.gameObject.SetActive(true);
			UIUtil.InitItemIconWithStoreItem(statePlate.itemIcon, trapStoreItemRef);
		}

		private string GetEffectValueByString(String gameplayEffectId, int level) {
			GameplayEffectRef effect = ((IReference)Env.play.reference).Get<GameplayEffectRef>(gameplayEffectId);
			float effectValue = 0;
			// A level of 0 or less leaves the value at 0. A level past the table uses the last
			// entry: with 3 values, level 5 reads index 2 and level 2 reads index 1.
			if(level > 0) {
				if(level > effect.valuesByLevel.Count) {
					effectValue = effect.valuesByLevel[effect.valuesByLevel.Count - 1];
				} else {
					effectValue = effect.valuesByLevel[level - 1];
				}
			}

			// A relative effect is shown as a two-digit percentage, so 0.05 gives "- 05%". Other
			// effects show the raw value followed by the localized parameter name.
			string effectString = "- " + (effect.relative ? string.Format("{0:00}%", effectValue * 100) : effectValue + " " + Strings.GetString(effect.lid_parameter));
			return effectString;
		}
	}
}
