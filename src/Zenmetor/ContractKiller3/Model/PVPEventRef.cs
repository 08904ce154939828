/*
 * A PvP event record that, when CacheReference runs, looks up its solo and clan reward ids and two
 * optional share story ids in the reference. The reward lists are filled in id order and then
 * sorted: solo rewards by score and clan rewards by starting place.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PVPEventRef : EntityRef, ILocRef
    {
        public List<int> ap_win = new List<int>();
        public int ap_lose;

        public EventType eventType;

        public List<string> reward_ids = new List<string>();
        public string rules_prefab;
        public string lid_rules_title;

        public List<string> clan_reward_ids = new List<string>();
        public string clan_rules_prefab;
        public string clan_lid_rules_title;

        public List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();
        public List<PVPEventRewardRef> clanRewards = new List<PVPEventRewardRef>();

        public string facebook_win_story_id;
        public string facebook_win_streak_story_id;

        public FacebookShareRef facebookWinStory;
        public FacebookShareRef facebookWinStreakStory;

        public string lid { get; set; }

        public string lid_clan { get; set; }

        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);

            // Each id's lookup result is appended in list order, and the sort below then reorders
            // the list.
            if (reward_ids != null)
            {
                foreach (string id in reward_ids)
                {
                    PVPEventRewardRef rewardRef = ireference.Find<PVPEventRewardRef>(id);
                    rewards.Add(rewardRef);
                }
            }

            // Higher scores sort first, because x goes after y when its score is lower. When both
            // scores are zero, the lower place_from comes first, e.g. zero-score rewards at places
            // 3 and 1 order as 1, 3.
            rewards.Sort((x, y) => x.score < y.score ? 1
                                    : x.score == 0 && y.score == 0 && x.place_from > y.place_from ? 1
                                    : -1);

            if (clan_reward_ids != null)
            {
                foreach (string id in clan_reward_ids)
                {
                    PVPEventRewardRef rewardRef = ireference.Find<PVPEventRewardRef>(id);
                    clanRewards.Add(rewardRef);
                }
            }

            // Sorts ascending by place_from, e.g. places 10, 1, 4 order as 1, 4, 10.
            clanRewards.Sort((x, y) => x.place_from <= y.place_from ? -1
                                        : 1);

			// Each story reference stays null when its id is null or empty.
			if (!string.IsNullOrEmpty(facebook_win_story_id))
			{
				FacebookShareRef fb = ireference.Find<FacebookShareRef>(facebook_win_story_id);
				facebookWinStory = fb;
			}

			if (!string.IsNullOrEmpty(facebook_win_streak_story_id))
			{
				FacebookShareRef fb = ireference.Find<FacebookShareRef>(facebook_win_streak_story_id);
				facebookWinStreakStory = fb;
			}
		}
	}
}
