/*
 * Reward plates with staggered animations. Each plate's child UIAnimation delays are pushed back
 * in proportion to its slot index. The label is then animated either counting up to an amount or
 * revealing a text.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class RewardPlateAnimated: RewardPlate {
		public float AnimationDelayPerReward;
		
		/// <summary>
		/// Declared with new, so it hides rather than overrides the base method; a call through
		/// RewardPlate gets the non-animated version.
		/// </summary>
		public new static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, 
			string prefabID, long amount) {
			
			float delay;
			RewardPlateAnimated animatedPlate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
			
			// Counting values are truncated to long before short formatting.
			UIAnimationPresets.SetCountAndAnimate(animatedPlate.rewardAmountLabel, amount, delay, (f) => {
				return ((long)f).ToShortString();
			});
			return animatedPlate.gameObject;
		}
		
		public static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, 
			string prefabID, string text) {
			
			float delay;
			RewardPlateAnimated animatedPlate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
			
			UIAnimationPresets.SetTextAndAnimate(animatedPlate.rewardAmountLabel, text, 0.5f, delay, 0.5f);
			return animatedPlate.gameObject;
		}
		
		private static RewardPlateAnimated CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, 
			string prefabID, out float delay) {
			
			GameObject platePrefab = LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);
			RewardPlateAnimated animatedPlate = platePrefab.GetComponent<RewardPlateAnimated>();
			var animations = animatedPlate.GetComponentsInChildren<UIAnimation.UIAnimation>();
			delay = 0;
			foreach (var animation in animations) {
				// LoadPlate has already incremented the counter, so rewardPlates - 1 is this
				// plate's slot. Example: slot 2, per-reward delay 0.3 and own delay 0.1 give 0.7.
				// The out delay is the last animation's, or 0 when there are none.
				delay = animation.delayAfterStart + (rewardPlates - 1) * animatedPlate.AnimationDelayPerReward;
				animation.delayAfterStart = delay;
			}
			return animatedPlate;
		}
	}
}
