/*
 * Fills a rules content prefab: it moves itself under the scroll view, builds a league-to-score
 * map from the event's rewards, and replaces placeholders in every label with those scores and the
 * bracket size.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRulesDialogContent : MonoBehaviour
	{
		public void Init(string eventId, UIScrollView scrollView)
		{
			transform.parent = scrollView.transform;

			Dictionary<PVPEventLeagueRef, long> leagueRewards = new Dictionary<PVPEventLeagueRef, long>();

			PVPEventRef pvpEvent = Env.play.reference.Find<PVPEventRef>(eventId);
			if (pvpEvent != null)
			{
				List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();

				// Bracket events take rewards from the player's current bracket; other event types
				// leave the list empty, so league placeholders become blank.
				switch (pvpEvent.eventType)
				{
				    case EventType.PVPBracketEvent:
				    {
						var bracketId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
						rewards = Env.play.rules.GetRewardsForBracketEvent(bracketId);
						break;
				    }
				    case EventType.PVPEvent:
				    {
				        rewards = Env.play.rules.GetRewardsForEvent(eventId);
				        break;
				    }
				}

				foreach(var reward in rewards)
				{
					if (reward.score > 0 && reward.store_item_ids != null && reward.store_item_ids.Count > 0)
					{
						foreach (string itemId in reward.store_item_ids)
						{
							StoreItemRef item = Env.play.reference.Find<StoreItemRef>(itemId);
							if (item != null && item.item is PVPEventLeagueRef)
							{
								// If several rewards name the same league, the last one wins.
								leagueRewards[item.item as PVPEventLeagueRef] = reward.score;
							}
						}
					}
				}
			}

			LabelLocalization[] labels = this.GetComponentsInChildren<LabelLocalization>(true);
			foreach (LabelLocalization label in labels)
			{
				label.fontProvider = ScreensManager.Instance.FontProvider;
				// The label is refreshed with its new font provider before its current text is
				// read for substitution.
				label.HandleLocaleChanged(string.Empty);

				SetStringFormatForLabel(label, leagueRewards);
			} 

			scrollView.panel.widgetsAreStatic = true;
			scrollView.panel.Refresh();
			scrollView.ResetPosition();
		}

		private void SetStringFormatForLabel(LabelLocalization label, Dictionary<PVPEventLeagueRef, long> leagueRewards)
		{
			string str = label.currentText;

			// {0} is always the bracket size and is replaced before league tokens; a league of
			// priority 2 with score 1500 turns "{2}" into "1500", and a league without a score
			// into an empty string.
			str = str.Replace("{0}", RefUtils.GetString(Env.play.reference, "max_players_in_pvp_event_bracket"));

			List<PVPEventLeagueRef> leagueRefs = Env.play.reference.GetAll<PVPEventLeagueRef>();
			for(int i = 0; i < leagueRefs.Count; i++)
			{
				string value = string.Empty;
				if (leagueRewards != null && leagueRewards.ContainsKey(leagueRefs[i]))
				{
					value = leagueRewards[leagueRefs[i]].ToString();
				}
				str = str.Replace("{" + leagueRefs[i].priority + "}", value);
			}

			label.nonLocalizedText = str;
		}
	}
}
