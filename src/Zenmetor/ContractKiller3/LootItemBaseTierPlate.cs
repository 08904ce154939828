/*
 * A UI plate for one base tier that shows that tier's upgrade icon and labels and tells whether
 * the tier matches the equipped base. It also prepares the list of store items that can drop for
 * that tier. Create loads the prefab. Init must run before GetDrop, which otherwise returns null.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LootItemBaseTierPlate : UIElement
    {
        public Transform BaseIconOffset;
        public LabelLocalization MyBaseTierLabel;
        public LabelLocalization NotMyBaseTierLabel;
        public LabelLocalization NotMyBaseToGetThisLabel;
        public GameObject MyBaseTier;
        public GameObject NotMyBaseTier;

        private IEnumerable<StoreItemRef> _currentDrop;

        public override bool IsCached()
        {
            return false;
        }

        public static LootItemBaseTierPlate Create()
        {
            return Create<LootItemBaseTierPlate>("GUI/Common/Prefabs/LootItemBaseTierPlate");
        }

        public void Init(float tier)
        {
			if (BaseIconOffset != null)
			{
				var iconTransform = BaseIconOffset.childCount > 0 ? BaseIconOffset.GetChild(0) : null;
				// The icon child is named "tier" plus the tier, for example "tier2" for 2f.
				// Calling Init again with the same tier keeps the existing icon instead of
				// reloading it.
				if (iconTransform == null || iconTransform.name != "tier" + tier)
				{
					if (iconTransform != null) Destroy(iconTransform.gameObject);
				
					var currentBaseInfo = Env.play.reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);	
					// If no BaseInfoRef has this tier, the old icon is still removed and no new
					// one is added.
					if (currentBaseInfo != null)
					{
						iconTransform = Utils.LoadAndInstantiate(currentBaseInfo.upgradeIconPath).transform;
						iconTransform.parent = BaseIconOffset;
						iconTransform.localPosition = Vector3.zero;
						iconTransform.localRotation = Quaternion.identity;
						iconTransform.localScale = Vector3.one;
						iconTransform.name = "tier" + tier;
					}
				}
			}

            var isMyBaseTier = Env.play.GetEquippedBaseDescriptor().Tier == tier;

            MyBaseTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_BASE_TIER", tier);
            NotMyBaseTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_UPGRADE_TO_TIER", tier);
            NotMyBaseToGetThisLabel.nonLocalizedText = Strings.GetStringFormat("LID_TO GET_THESE", tier);

            MyBaseTier.SetActive(isMyBaseTier);
            NotMyBaseTier.SetActive(!isMyBaseTier);

            // Drops are sorted by descending priority, then grouped by item, so duplicates
            // collapse to their first, highest-priority entry. GroupBy keeps first-appearance
            // order, so the result stays sorted. The query is deferred and runs again each time
            // GetDrop's result is enumerated.
            var itemPool = Env.play.GetPossibleDrop(Env.play.rules.GetPVPDropGroup(tier));
            _currentDrop = itemPool
                .OrderByDescending(i => GetItemPriority(i))
                .Select(i => i.storeItem)
                .GroupBy(i => i.item)
                .Select(g => g.First());
        }

        public IEnumerable<StoreItemRef> GetDrop()
        {
            return _currentDrop;
        }

        private static float GetItemPriority(DropRef item)
        {
            return item.Get_priority();
        }

    }
}
