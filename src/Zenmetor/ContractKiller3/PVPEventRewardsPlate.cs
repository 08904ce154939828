/*
 * Shows a place-range reward row with its list of reward items, tinted by event state. The row
 * prefab is loaded from a fixed resource path on every Init.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRewardsPlate : PVPEventPlaceRewardPlate
	{
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlate";
	
		public EventRewards PVPEventRewards;
        public List<Color> RewardColors;

		public void Init(List<string> itemIds, long placeFrom, long placeTo, State eventState, UIScrollView scrollView)
		{
			// Sets the place label, scroll link and decoration colours before the rewards are
			// filled in.
			Init(placeFrom, placeTo, eventState, scrollView);
            var index = (int)eventState;

            // Falls back to the overload without a colour when RewardColors has no entry for this
            // state's index.
            if (RewardColors != null && RewardColors.Count >= index + 1)
            {
                PVPEventRewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject, RewardColors[index]);
            }
            else
            {
                PVPEventRewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            }
		}
	}
}
