/*
 * A social screen page whose name is the name of its chosen PageType member, for example
 * ClanLeaderboard.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class SocialScreenPage : ScreenPage
	{
		public enum PageType
		{
			BattleLog,
			Leaderboard,
			ClanLeaderboard,
			ChallengeLog,
			ClanWarLog
		}
		public PageType TypeOfPage;
		
		public override String GetPageName ()
		{
			return TypeOfPage.ToString();
		}
	}
}
