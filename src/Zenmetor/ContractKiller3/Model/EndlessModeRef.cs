/*
 * Mode record that, when CacheReference runs, resolves its reward ids into a list sorted by score,
 * its optional chase items and its ticket list. ComboRef records add themselves through AddCombo,
 * so combo stays ordered by comboLevel and maxCombo is just the number of registered combos.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class EndlessModeRef : EntityRef
	{
		public int checkPointFloor;
		
		public string leaderboardName;
		
		public List<string> reward_ids;
		
		public string chaseItemsId;
		
		public List<string> ticketIds = new List<string>();
		
		public List<ScoreRewardRef> rewards = new List<ScoreRewardRef>();
		
		public List<ComboRef> combo = new List<ComboRef>();
		
		public List<TicketRef> tickets = new List<TicketRef>();
		
		public DateTime earlyUnlockEnd;
		
		public EndlessModeRef() : base()
		{
		}
		
		public int maxCombo
		{
			get
			{
				return this.combo.Count;
			}
		}
		
		public ChaseItemsRef chaseItems { get; private set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// reward_ids has no initializer; if it is still null here, the foreach throws.
			foreach (string id in this.reward_ids)
			{
				ScoreRewardRef item = iReference.Find<ScoreRewardRef>(id);
				this.rewards.Add(item);
			}
			// Sorts rewards in ascending order of score; for example, scores 500, 100, 300 become
			// 100, 300, 500.
			this.rewards.Sort((ScoreRewardRef x, ScoreRewardRef y) => x.score.CompareTo(y.score));
			// chaseItems stays null when no chase items id is set.
			if (!string.IsNullOrEmpty(this.chaseItemsId))
			{
				this.chaseItems = iReference.Get<ChaseItemsRef>(this.chaseItemsId);
			}
			for (int i = 0; i < this.ticketIds.Count; i++)
			{
				this.tickets.Add(iReference.Get<TicketRef>(this.ticketIds[i]));
			}
		}

		public void AddCombo(ComboRef comboRef)
		{
			this.combo.Add(comboRef);
			// The list is re-sorted after every add, so combo[0] always has the lowest comboLevel.
			this.combo.Sort((ComboRef c1, ComboRef c2) => c1.comboLevel.CompareTo(c2.comboLevel));
		}
	}
}
