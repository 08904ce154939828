/*
 * Rewards tab for PvP events. Init stores the scroll view and grid, and picks the rewards list and
 * plate state from the event type. Each OnEnable rebuilds the grid: rewards made of a single
 * weapon store item get a weapon plate, and all others get a generic rewards plate. The grid is
 * repositioned immediately and again after two frames, followed by a scroll view reset.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {
    public class RewardsPage: MonoBehaviour {
        private const string WEAPON_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventWeaponRewardPlate";
        private const string REWARDS_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardsPlate";

        public GameObject labelPlayerName;
		public LabelLocalization statusLabel;

        private List<PVPEventRewardRef> _rewards;
        private PVPEventPlaceRewardPlate.State _eventType;
        private UIScrollView _scrollView;
        private UIGrid _uiGrid;
    
        /// <summary>
        /// The second pass runs after two end-of-frame waits, once the newly created plates have
        /// existed for two frames, and then resets the scroll view.
        /// </summary>
        private IEnumerator Repos() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        private void OnEnable() {
            // Until Init assigns rewards, enabling leaves the grid untouched; an unhandled event
            // type also leaves rewards null.
            if (_rewards == null) {
                return;
            }
            
            _uiGrid.transform.DestroyChildren();
            foreach (var reward in _rewards) {
                // Only rewards with a score of zero or below are listed; positive-score entries
                // are skipped.
                if (0 >= reward.score) {
                    PlayerWeaponRef weapon = null;
                    StoreItemRef storeItem = null;
                    // A weapon plate needs exactly one store item whose item is a PlayerWeaponRef;
                    // several items or a non-weapon item fall back to the rewards plate.
                    if (1 == reward.store_item_ids.Count)
                    {
                        storeItem = (StoreItemRef)Env.play.reference.Get<StoreItemRef>(reward.store_item_ids[0]);
                        weapon = storeItem.item as PlayerWeaponRef;
                    }

                    if (weapon != null)
                    {
                        CreateWeaponPlate(weapon, storeItem, reward.place_from, reward.place_to);
                    }
                    else
                    {
                        CreateRewardsPlate(reward);
                    }
                }
            }
            _uiGrid.Reposition();
            StartCoroutine(Repos());
        }

        public void Init(string id, bool clan, UIScrollView scrollView, UIGrid uiGrid) {
            _scrollView = scrollView;
            _uiGrid = uiGrid;
			
			statusLabel.gameObject.SetActive(false);
			labelPlayerName.SetActive(true);
			
			PVPEventRef pvpEvent = Env.play.reference.Find<PVPEventRef>(id);
			// Bracket events use the player's current bracket rewards with BRACKET state, while
			// plain events choose CLAN or PLAYER from the clan flag. Other event types leave the
			// rewards and state unchanged.
			switch (pvpEvent.eventType) {
				case Model.EventType.PVPBracketEvent:
					_eventType = PVPEventPlaceRewardPlate.State.BRACKET;
					string refId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
					_rewards = Env.play.rules.GetRewardsForBracketEvent(refId);
					break;
				case Model.EventType.PVPEvent:
					_eventType = clan ? PVPEventPlaceRewardPlate.State.CLAN : PVPEventPlaceRewardPlate.State.PLAYER;
					_rewards = Env.play.rules.GetRewardsForEvent(id, clan);
					break;
			}
        }

        private void CreateWeaponPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo) {
            GameObject weaponPlate = Utils.LoadAndInstantiate(WEAPON_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(weaponPlate, _uiGrid.transform);
            PVPEventWeaponRewardPlate plate = weaponPlate.GetComponent<PVPEventWeaponRewardPlate>();
            plate.Init(weapon, storeItem, placeFrom, placeTo, _eventType, _scrollView);
        }

        private void CreateRewardsPlate(PVPEventRewardRef reward) {
            GameObject rewardsPlate = Utils.LoadAndInstantiate(REWARDS_PLATE_RESOURCE_PATH);
            Utils.PlaceUnderAndApplyLayer(rewardsPlate, _uiGrid.transform);
            PVPEventRewardsPlate plate = rewardsPlate.GetComponent<PVPEventRewardsPlate>();
            plate.Init(reward.store_item_ids, reward.place_from, reward.place_to, _eventType, _scrollView);
        }
    }
}
