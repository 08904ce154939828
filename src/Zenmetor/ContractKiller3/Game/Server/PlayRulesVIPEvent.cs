/*
 * Runs VIP events: at most one is active at a time, tracked as a watchdog item that expires after
 * the event's duration. Autorun events start when their mission is finished, and dated events
 * start by RefreshVIPEvent within their time window. Both paths pick the best candidate and hand
 * it to TryRunVIPEvent, which may replace the current event. Hard currency spent during the event
 * accumulates in PlayerData, and each reward goal crossed is queued as pending until
 * CheckAndGiveReward pays it out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Game.Server
{
	using Model;

	public static class PlayRulesVIPEvent
	{
		/// <summary>
		/// Returns the first watchdog item that resolves to a VIPEventRef, or null when there is
		/// none.
		/// </summary>
		public static VIPEventRef GetCurrentVIPEvent(PlayRules rules)
		{
			VIPEventRef result = null;
			foreach (WatchdogItem watchdogItem in rules.gameState.WatchdogItems)
			{
				var watchedEntity = rules.reference.Find<EntityRef>(watchdogItem.Id);
				if (watchedEntity is VIPEventRef)
				{
					result = watchedEntity as VIPEventRef;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// The skip applies only on strictly higher priority, so when priorities are equal the
		/// later event in the list wins.
		/// </summary>
		public static void CheckForVIPEventsForMission(PlayRules rules, MissionRef mission, System.DateTime now)
		{
			VIPEventRef bestSuitableForWatchdog = null;
			foreach (var currEvent in rules.reference.GetAll<VIPEventRef>())
			{
				if (!currEvent.Get_autorun())
					continue;

				if (currEvent.Get_available_after_mission() != mission.id)
					continue;

				if (bestSuitableForWatchdog != null && bestSuitableForWatchdog.Get_priority() > currEvent.Get_priority())
					continue;

				bestSuitableForWatchdog = currEvent;
			}

			TryRunVIPEvent(rules, bestSuitableForWatchdog, now);
		}

		/// <summary>
		/// Picks among dated events. An event qualifies when now lies between begin and begin plus
		/// duration, both ends inclusive, and its mission prerequisite, if any, is completed.
		/// </summary>
		public static void RefreshVIPEvent(PlayRules rules)
		{
			System.DateTime now = Env.serverTime.UtcNow;

			VIPEventRef bestSuitableForWatchdog = null;
			foreach (var currEvent in rules.reference.GetAll<VIPEventRef>())
			{
				if (currEvent.Get_autorun())
					continue;

				if (currEvent.Get_begin_date_utc() > now || now > currEvent.Get_begin_date_utc().AddHours(currEvent.Get_duration_hours()))
					continue;

				string missionId = currEvent.Get_available_after_mission();
				if (!string.IsNullOrEmpty(missionId) && !rules.IsMissionCompleted(missionId))
					continue;

				if (bestSuitableForWatchdog != null && bestSuitableForWatchdog.Get_priority() > currEvent.Get_priority())
					continue;

				bestSuitableForWatchdog = currEvent;
			}

			TryRunVIPEvent(rules, bestSuitableForWatchdog, now);

			// Clears the analytics event name when, after the attempt, no event is being tracked.
			if (GetCurrentVIPEvent(rules) == null)
			{
				Analytics.Calculator.SetVIPEventName(null);
			}
		}

		/// <summary>
		/// Queues each reward whose goal this spend crosses. For example, with 80 already spent and
		/// 50 more, the total becomes 130: a goal of 100 is queued, while 50 (already passed) and
		/// 150 are not.
		/// </summary>
		public static void UpdateVIPEventState(PlayRules rules, long hcSpent)
		{
			VIPEventRef currentVIPEvent = rules.RefreshAndGetCurrentVIPEvent();
			if (currentVIPEvent != null)
			{
				long hcPrevious = rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
				rules.gameState.PlayerData.CurrentVIPEventHCSpent64 += hcSpent;
				long hcTotal = rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
				foreach (VIPEventRewardRef reward in currentVIPEvent.rewards)
				{
					if (hcPrevious < reward.hc_goal && reward.hc_goal <= hcTotal)
					{
						rules.gameState.PlayerData.PendingVIPEventRewards.Add(reward.id);
					}
				}
			}
		}

		/// <summary>
		/// The reward is removed from the pending list before it is given, so a second call with
		/// the same id returns false.
		/// </summary>
		public static bool CheckAndGiveReward(PlayRules rules, string rewardId)
		{
			if (rules.gameState.PlayerData.PendingVIPEventRewards.Contains(rewardId))
			{
				rules.gameState.PlayerData.PendingVIPEventRewards.Remove(rewardId);
				rules.GiveVIPEventReward(rewardId);
				return true;
			}

			return false;
		}

		public static void GiveReward(PlayRules rules, VIPEventRewardRef reward)
		{
			if(reward != null)
				rules.GiveReward(reward, Env.serverTime.UtcNow, EventSource.VIP);
		}

		/// <summary>
		/// Keeps the current event if its priority is equal or higher, or once any currency has
		/// been spent in it. Otherwise the current event's watchdog item is removed and replaced.
		/// </summary>
		private static void TryRunVIPEvent(PlayRules rules, VIPEventRef vipEvent, System.DateTime now)
		{
			if (vipEvent == null)
			{
				return;
			}

			VIPEventRef currentVIPEvent = GetCurrentVIPEvent(rules);
			if (currentVIPEvent != null)
			{
				if (currentVIPEvent.Get_priority() >= vipEvent.Get_priority() // current event is better
					|| rules.gameState.PlayerData.CurrentVIPEventHCSpent64 != 0) // does not refresh untill it is finished
				{
					return;
				}
				else
				{
					// event has taken a place of current event so remove current
					rules.RemoveWatchdogItems(currentVIPEvent.id);
				}
			}

			// Autorun events expire at now plus the duration, and dated events at their begin date
			// plus the duration. The spend counter is reset for the new event.
			var watchdogTime = vipEvent.autorun ? now : vipEvent.Get_begin_date_utc();
			rules.AddWatchdogItem(vipEvent.id, watchdogTime.AddHours(vipEvent.Get_duration_hours()));
			rules.gameState.PlayerData.CurrentVIPEventHCSpent64 = 0;
			Analytics.Calculator.SetVIPEventName(vipEvent.id);
		}
	}
}
