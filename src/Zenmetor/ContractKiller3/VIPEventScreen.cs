/*
 * Rebuilds the VIP event view each time the screen activates and removes its plates when it
 * deactivates. Refresh first destroys the old plates, then fetches the current event and fills the
 * labels. For each reward goal, in order, it adds a reward plate to RewardsGrid and a score plate
 * to ScoresGrid. Each plate made through AddPlate is recorded in _plates, and that list is what
 * ClearPlates destroys.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The running VIP event: its name, time left, the hard currency spent so far and one plate per
	/// reward goal (a weapon plate for a single weapon reward, a rewards plate otherwise) with a
	/// score marker each. Goals already reached are shown obtained.
	/// </summary>
	public class VIPEventScreen : BaseScreen
	{
		public LabelLocalization EventName;
		public WatchdogTimerPlate Timer;
		public LabelLocalization HCSpent;
		public LabelLocalization HCToNextReward;
		public LabelLocalization VIPLevel;

		public UIScrollView ScrollView;
		public UIGrid RewardsGrid;
		public UIGrid ScoresGrid;
		public GameObject WeaponRewardPlatePrefab;
		public GameObject RewardsPlatePrefab;
		public GameObject ScorePlatePrefab;

		/// <summary>
		/// Holds every instance that AddPlate creates, so ClearPlates can remove them before a
		/// rebuild or on deactivation.
		/// </summary>
		private readonly List<GameObject> _plates = new List<GameObject>();

		public override string TopPanelTitle
		{
			get { return "LID_VIP_EVENT_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.None; }
		}

		protected override void OnActivate()
		{
			Refresh();
		}

		protected override void OnDeactivate()
		{
			ClearPlates();
		}

		public void OnDetailsTapped()
		{
			VIPEventDetailsDialog.Create();
		}

		private void Refresh()
		{
			// Clearing first keeps a repeated activation from stacking new plates on top of the
			// old ones.
			ClearPlates();

			VIPEventRef vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();
			if (vipEvent == null)
			{
				// The event is over: nothing is left to show.
				EventName.nonLocalizedText = string.Empty;
				return;
			}

			EventName.nonLocalizedText = Strings.GetString(vipEvent.Get_lid());
			WatchdogItem item = Env.watchdog.GetItem(vipEvent.id);
			// The timer is set up only when the watchdog has an item for the event id and the
			// screen has a Timer.
			if (item != null && Timer != null)
			{
				Timer.Init(item);
			}

			long hcSpent = Env.play.GetCurrentVIPEventHCSpent();
			HCSpent.nonLocalizedText = hcSpent.ToShortString();
			HCToNextReward.nonLocalizedText = Env.play.GetHCToVIPReward().ToShortString();
			VIPLevel.nonLocalizedText = Env.play.GetCurrentVIPLevel().ToString();

			for (int i = 0; i < vipEvent.rewards.Count; i++)
			{
				VIPEventRewardRef reward = vipEvent.rewards[i];
				// A goal counts as reached once the spent amount meets it: with 500 spent, goals
				// of 500 or less are obtained and a goal of 600 is not.
				bool obtained = reward.hc_goal <= hcSpent;
				AddRewardPlate(reward, obtained);

				VIPEventScorePlate score = AddPlate<VIPEventScorePlate>(ScorePlatePrefab, ScoresGrid);
				if (score != null)
				{
					// The second argument is true only for the last goal, e.g. i == 2 of three
					// rewards.
					score.Init(reward.hc_goal, i == vipEvent.rewards.Count - 1);
				}
			}

			// The grids lay out their new children when repositioned, and only after that is the
			// scroll view reset.
			RewardsGrid.Reposition();
			if (ScoresGrid != null)
			{
				ScoresGrid.Reposition();
			}
			ScrollView.ResetPosition();
		}

		private void AddRewardPlate(VIPEventRewardRef reward, bool obtained)
		{
			// A weapon plate is used only when the reward has exactly one store item and that item
			// is a PlayerWeaponRef; otherwise the rewards plate gets the store item ids.
			StoreItemRef single = reward.store_items.Count == 1 ? reward.store_items[0] : null;
			PlayerWeaponRef weapon = single != null ? single.item as PlayerWeaponRef : null;

			if (weapon != null)
			{
				VIPEventWeaponRewardPlate plate = AddPlate<VIPEventWeaponRewardPlate>(WeaponRewardPlatePrefab, RewardsGrid);
				if (plate != null)
				{
					plate.Init(weapon, single, reward.exclusive, obtained, reward.lid_badge, reward.hc_goal, ScrollView);
				}
			}
			else
			{
				VIPEventRewardsPlate plate = AddPlate<VIPEventRewardsPlate>(RewardsPlatePrefab, RewardsGrid);
				if (plate != null)
				{
					plate.Init(reward.store_item_ids, obtained, reward.lid_badge, reward.hc_goal, ScrollView);
				}
			}
		}

		private T AddPlate<T>(GameObject prefab, UIGrid grid) where T : Component
		{
			// A missing prefab or grid gives null, so the caller skips Init and nothing is
			// tracked.
			if (prefab == null || grid == null)
			{
				return null;
			}

			GameObject go = Utils.Instantiate(prefab);
			go.PlaceUnderAndApplyLayer(grid.transform);
			_plates.Add(go);
			return go.GetComponent<T>();
		}

		private void ClearPlates()
		{
			foreach (GameObject plate in _plates)
			{
				// Plates already destroyed elsewhere compare equal to null in Unity and are
				// skipped.
				if (plate != null)
				{
					Destroy(plate);
				}
			}
			_plates.Clear();
		}
	}
}
