/*
 * A VIP reward row that sets up the base plate first and then lists its reward items.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventRewardsPlate : VIPEventRewardPlate
    {
        public EventRewards VIPEventRewards;
        public GameObject PlatePrefab;

        public void Init(IList<string> itemIds, bool obtained, string badgeLid, long hc, UIScrollView scrollView)
        {
            Init(obtained, badgeLid, hc, scrollView);

            // The items are always shown in the non-grand style, even when the base plate shows
            // the grand badge look.
            VIPEventRewards.Init(itemIds, false, PlatePrefab);
        }
    }
}
