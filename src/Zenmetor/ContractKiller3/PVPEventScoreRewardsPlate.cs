/*
 * Shows a reward row for a score threshold. It sets the obtained, regular and grand looks and the
 * point label for the event type, and lists the reward items. A rules button appears only when the
 * reward is a single league item. The event type is kept so that a tap on the rules button can
 * open the rules of the current event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UIWidget))]
	[RequireComponent(typeof(UIDragScrollView))]

    public class PVPEventScoreRewardsPlate : MonoBehaviour
    {
        public UIWidget Plate;
        public GameObject Obtained;
        public GameObject Regular;
        public GameObject Grand;
        public LabelLocalization Ap;
        public EventRewards Rewards;
        public GameObject PlatePrefab;
		public GameObject RulesButton;
		
		EventType _eventType; 

        public void Init(IList<string> itemIds, bool obtained, bool grand, long ap, UIScrollView scrollView, EventType evtType)
        {
            Obtained.SetActive(obtained);
            if (obtained)
            {
                // Claimed rewards are drawn at half opacity. Unclaimed ones keep whatever alpha
                // the widget already has.
                Plate.alpha = 0.5f;
            }

            Regular.SetActive(!grand);
            Grand.SetActive(grand);

            _eventType = evtType;
            
            // Only the global and bracket events set the label. Other types leave its text
            // unchanged.
            switch (evtType)
            {
                case EventType.PVPEvent:
                    Ap.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_AP_DIGIT", ap.ToString("n0"));
                    break;

                case EventType.PVPBracketEvent:
                    Ap.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_BRACKETPOINTS_DIGIT", ap.ToString("n0"));
                    break;
            }
            

            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;

            Rewards.Init(itemIds, grand, PlatePrefab);
			
			var isBracketPointEventAward = false;	
			// The rules button is shown only for exactly one item id whose store item wraps a
			// PVPEventLeagueRef.
			if (itemIds != null && itemIds.Count == 1) 
			{
				var item = Env.play.reference.Find<StoreItemRef>(itemIds[0]);
				if (item != null) 
				{
					isBracketPointEventAward = item.item is PVPEventLeagueRef;
				}
			}
			
			if (RulesButton != null)
			{
				RulesButton.SetActive(isBracketPointEventAward);
			}
        }

		/// <summary>
		/// Looks up the current event of the stored type and does nothing when none is running.
		/// </summary>
		public void OnRulesButtonTap()
		{
			Zenmetor.ContractKiller3.Model.PVPEventRef evt = Env.leaderboards.GetCurrentEventRef<Zenmetor.ContractKiller3.Model.PVPEventRef>(_eventType);
			if (evt != null)
			{
				PVPEventRulesDialog.Create(evt, false);
			}
		}
    }
}
