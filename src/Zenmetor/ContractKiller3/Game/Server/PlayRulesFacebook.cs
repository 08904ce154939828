/*
 * Decides whether a Facebook login earns a reward and grants it, and tracks which Facebook IDs the
 * game state has already seen. The reward items are resolved from the reference through PlayRules
 * by common ref id. The expected order is to check ShouldGiveRewardForFBLogin, grant through
 * GiveFacebookReward, then record the ID with StoreFacebookID so that the same ID fails the check
 * next time.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesFacebook
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("GlobalLogger.PlayRulesFacebook"); }
		}

		public static bool IsRewardDefined(PlayRules rules)
		{
			// Only checks that the key holds a non-empty string. It does not check whether that
			// string resolves to a store item, which GetLoginReward does.
			return !string.IsNullOrEmpty(rules.reference.GetString("facebook_login_reward"));
		}

		/// <summary>
		/// Returns false for an empty ID, a missing game state, an ID already stored or a login
		/// reward that does not resolve. Only when all four pass does it return true.
		/// </summary>
		public static bool ShouldGiveRewardForFBLogin(PlayRules rules, string fbID)
		{
			if(string.IsNullOrEmpty(fbID))
				return false;

			if (rules.gameState == null)
				return false;

			if (rules.gameState.facebookIDs.Contains(fbID))
				return false;

			if(GetLoginReward(rules)==null)
				return false;

			return true;
		}

		public static bool CanInviteFriends(PlayRules rules)
		{
			return GetInviteReward(rules) != null;

		}

		public static StoreItemRef GetLoginReward(PlayRules rules)
		{
			return rules.FindStoreItemRefByCommonRefId("facebook_login_reward");
		}

		public static StoreItemRef GetInviteReward(PlayRules rules)
		{
			return rules.FindStoreItemRefByCommonRefId("facebook_invite_reward");
		}

		/// <summary>
		/// Passes false and true as the two flags of AddStoreItemGenericEvent. The result tells the
		/// caller whether anything was added.
		/// </summary>
		public static bool GiveFacebookReward(StoreRules rules, StoreItemRef fbRewardItem, EventSource eSource)
		{
			if(fbRewardItem!=null)
			{
				rules.AddStoreItemGeneric(fbRewardItem, false, true, eSource);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs a non-null game state, because there is no guard here. The IndexOf check keeps
		/// each ID in the list once.
		/// </summary>
		public static void StoreFacebookID(PlayRules rules, string fbID)
		{
			bool isExists = (rules.gameState.facebookIDs.IndexOf(fbID) >= 0);
			if(!isExists)
				rules.gameState.facebookIDs.Add(fbID);
		}

		public static void ResetFacebook(PlayRules rules)
		{
			rules.gameState.facebookIDs.Clear();
		}
	}
}
