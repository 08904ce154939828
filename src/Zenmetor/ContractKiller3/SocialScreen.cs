using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The social screen: battle log, challenge log, clan war log and the leaderboards, one tab page
	/// each (SocialScreenPage). The tab badges count the unread logs, and it opens on the battle
	/// log when there are new attacks, on the challenge log when there are new challenges, or on
	/// the first page.
	/// </summary>
	public class SocialScreen : PageScreen
	{
		public GameObject BattleLogBadge;
		public LabelLocalization BattleLogBadgeLabel;
		public GameObject ChallengeLogBadge;
		public LabelLocalization ChallengeLogBadgeLabel;

		public override string TopPanelTitle
		{
			get { return "LID_SOCIAL_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Social; }
		}

		public override string GetScreenName()
		{
			return _pageName + "SocialScreen";
		}

		public void Init(int battleLogCount, int challengeLogCount)
		{
			SetBadge(BattleLogBadge, BattleLogBadgeLabel, battleLogCount);
			SetBadge(ChallengeLogBadge, ChallengeLogBadgeLabel, challengeLogCount);

			if (battleLogCount > 0)
			{
				SelectPage(SocialScreenPage.PageType.BattleLog);
			}
			else if (challengeLogCount > 0)
			{
				SelectPage(SocialScreenPage.PageType.ChallengeLog);
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			SetBadge(BattleLogBadge, BattleLogBadgeLabel, 0);
			SetBadge(ChallengeLogBadge, ChallengeLogBadgeLabel, 0);

			// Init picks another page when there are unread logs.
			if (Pages != null && Pages.Count > 0)
			{
				SelectPageAt(0);
			}
		}

		private void SelectPage(SocialScreenPage.PageType type)
		{
			for (int i = 0; i < Pages.Count; i++)
			{
				SocialScreenPage page = Pages[i] as SocialScreenPage;
				if (page != null && page.TypeOfPage == type)
				{
					SelectPageAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Pages line up by index with the tab control's buttons.
		/// </summary>
		private void SelectPageAt(int index)
		{
			if (TabControl != null && index < TabControl.Items.Count)
			{
				TabControl.SelectItem(TabControl.Items[index], true, true);
			}

			_pageName = Pages[index].GetPageName();
			Select(Pages[index]);
		}

		private static void SetBadge(GameObject badge, LabelLocalization label, int count)
		{
			if (badge != null)
			{
				badge.SetActive(count > 0);
			}
			if (label != null)
			{
				label.nonLocalizedText = count.ToString();
			}
		}
	}
}
