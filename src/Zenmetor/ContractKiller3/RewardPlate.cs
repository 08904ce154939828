/*
 * Static helpers instantiate a reward plate prefab under the next position in a list. They advance
 * a caller-owned counter passed by ref. CreatePlate also writes the amount to the plate's label in
 * short form.
 */
using System.Collections.Generic;
using Zenmetor.Localization;

using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class RewardPlate: MonoBehaviour {
		public LabelLocalization rewardAmountLabel;
		
		public static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, 
			string prefabID, long amount) {
			
			GameObject platePrefab = LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);
			platePrefab.GetComponent<RewardPlate>().rewardAmountLabel.nonLocalizedText = amount.ToShortString();
			return platePrefab;
		}
		
		public static GameObject LoadPlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID) {
			GameObject platePrefab = Utils.LoadAndInstantiate(prefabID);
			// The counter picks the slot and is then incremented for the next call. More plates
			// than positions throws ArgumentOutOfRangeException.
			Utils.PlaceUnder(platePrefab, rewardPlatesPositions[rewardPlates]);
			rewardPlates++;
			return platePrefab;
		}
	}
}
