/*
 * Applies the endless-mode rules to the shared game state held by the play rules: whether a player
 * may enter, ticket purchase and ticket floors, checkpoints and high scores, score rewards, enemy
 * tier per floor and per-kill scoring with validation limits. A mission begins with StartMission,
 * which resets the checkpoint score and floor, may apply a ticket as a first checkpoint, and
 * clears all high scores when the leaderboard name changes. CheckPoint then accumulates score and
 * stamps the passage time that CanPlayNow measures the cooldown against. Mode settings come from a
 * mode reference that is looked up once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Common;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class EndlessModeRules
	{
		/// <summary>
		/// Tuning values and the per-floor scoring cache; built in the constructor with a back
		/// reference to these rules.
		/// </summary>
		public EndlessModeConsts consts;

		protected readonly PlayRules _playRules;
		/// <summary>
		/// Cached mode reference filled by GetModeRef on first use.
		/// </summary>
		private EndlessModeRef _modeRef;
		public IReference reference{ get { return _playRules.reference; } }

		public EndlessModeRules(PlayRules playRules)
		{
			_playRules = playRules;
			consts = new EndlessModeConsts(this);
		}

		public bool CanBuyTicket(TicketRef ticket)
		{
			return ticket != null && _playRules.HardCurrency >= ticket.price && ReachedTicketFloor(ticket.floor);
		}

		/// <summary>
		/// TryGetValue leaves 0 for a missing floor, so a floor with no entry and a floor stored
		/// with score 0 both count as not reached.
		/// </summary>
		public bool ReachedTicketFloor(int floor)
		{
			long hiScore;
			_playRules.gameState.endlessModeHiScorePerFloor.TryGetValue(floor, out hiScore);

			return hiScore > 0;
		}

		public void BuyTicket(TicketRef ticket)
		{
			_playRules.ConsumeCurrency(CountableItemType.hc, (long)ticket.price);
		}

		public bool IsEarlyUnlockActive(DateTime now)
		{
			var modeRef = GetModeRef();
			return modeRef.earlyUnlockEnd > now;
		}

		/// <summary>
		/// The mode is open once the early unlock window has ended, or when no unlock skins are
		/// configured, or when the equipped body skin is one of them.
		/// </summary>
		public bool IsModeAvailable(DateTime now)
		{
			return !IsEarlyUnlockActive(now) || consts.unlockSkins.Count == 0 || consts.unlockSkins.Contains(_playRules.gameState.Inventory.GetEquippedBodySkin());
		}

		public DateTime GetEndlessModeLockEndTime()
		{
			var cooldown = TimeSpan.FromMinutes((double)_playRules.GetEndlessModeRules().GetUnlockCooldownPeriod());
			return _playRules.gameState.endlessModeCheckpointPassageTime + cooldown;
		}

		/// <summary>
		/// ResetCooldown sets the passage time to DateTime.MinValue, so the difference here becomes
		/// huge and the cooldown check passes at once.
		/// </summary>
		public bool CanPlayNow(DateTime now)
		{
			if (!IsModeAvailable(now))
				return false;

			var cooldown = TimeSpan.FromMinutes((double)_playRules.GetEndlessModeRules().GetUnlockCooldownPeriod());
			var timeDiff = now - _playRules.gameState.endlessModeCheckpointPassageTime;

			return timeDiff >= cooldown;
		}

		public string GetEndlessModeLeaderboardName()
		{
			var modeRef = GetModeRef();
			return modeRef.leaderboardName;
		}

		/// <summary>
		/// The lookup runs only while the cache is null, so a missing reference is looked up again
		/// on each call.
		/// </summary>
		public EndlessModeRef GetModeRef()
		{
			if (_modeRef == null)
			{
				var reference_modeRefID = RefUtils.GetStringOrDefault(reference, "endless_mode_ref_id");
			    _modeRef = reference.Find<EndlessModeRef>(reference_modeRefID);
			}

			return _modeRef;
		}

		public int GetUnlockCooldownPeriod()
		{
			return consts.unlockCooldownPeriod;
		}

		public bool IsEndlessMission(string missionID)
		{
			var refObj = reference.Find<MissionRef>(missionID);
			return refObj != null && refObj.mission_type == MissionType.endless;
		}

		/// <summary>
		/// A reward is granted when its score lies in (scorePrev, scoreCurrent]: with prev 100 and
		/// current 250, rewards at 150 and 250 drop, one at 100 does not. Chase rewards are
		/// measured from the stored high score, not from scorePrev.
		/// </summary>
		public List<string> GetEndlessModeRewardsForParticipating(long scorePrev, long scoreCurrent, int rewardIndex)
		{
			var endlessModeRef = GetModeRef();
			var rewards = new List<string>();
			_playRules.gameState.endlessModeCurrentRewardIndex = rewardIndex;

			foreach (var reward in endlessModeRef.rewards)
			{
				if (reward.score > scorePrev && reward.score <= scoreCurrent)
				{
					rewards.AddRange(_playRules.GenerateDrop(reward.drop_group).ConvertAll(s => s.id));
				}			
			}
			rewards.AddRange(GetChaseRewardsForScore(_playRules.gameState.endlessModeHiScore, scoreCurrent, endlessModeRef.chaseItems));


			return rewards;
		}

		/// <summary>
		/// Grants chase rewards with score in (oldScore, newScore]. The break assumes the rewards
		/// are in ascending score order; a lower score listed after a higher one would not be
		/// reached.
		/// </summary>
		private List<string> GetChaseRewardsForScore(long oldScore, long newScore, ChaseItemsRef chaseItems)
		{
			var rewards = new List<string>();

			if (newScore < oldScore)
			{
				return rewards;				
			}
			
			foreach (var reward in chaseItems.rewards)
			{
				var score = reward.score;
				if (score <= oldScore)
					continue;

				if (newScore < score)
					break;		
						
				rewards.AddRange(_playRules.GenerateDrop(reward.drop_group).ConvertAll(s => s.id));								
			}

			return rewards;
		}

		/// <summary>
		/// Starting the mission that is already active returns at once, so a repeated start neither
		/// resets the checkpoint score nor charges a ticket.
		/// </summary>
		public void StartMission(string missionID, string ticketID, List<string> rewards, DateTime now, int endlessModeRewardIndex)
		{
			if (_playRules.gameState.ActiveMissionID == missionID)
				return;

			_playRules.gameState.ActiveMissionID = missionID;
			_playRules.gameState.LastPlayedMissionID = missionID;
			_playRules.gameState.endlessModeScoreFromLastCheckpoint = 0;
			_playRules.gameState.endlessModeFloorFromLastCheckpoint = 0;

			var leaderboard = GetEndlessModeLeaderboardName();
			if (_playRules.gameState.endlessModeLeaderboard != leaderboard)
			{
				_playRules.gameState.endlessModeLeaderboard = leaderboard;
				LeaderboardChanged();
			}

			// A ticket whose floor is no longer reached is ignored and not charged, so the
			// mission starts from the beginning.
			if (!string.IsNullOrEmpty(ticketID) && ReachedTicketFloor(_playRules.reference.Get<TicketRef>(ticketID).floor))
			{
				var ticket = _playRules.reference.Get<TicketRef>(ticketID);
				BuyTicket(ticket);

				// Indexer rather than TryGetValue: the ticket floor was checked above to hold a
				// recorded high score.
				var floorScore = _playRules.gameState.endlessModeHiScorePerFloor[ticket.floor];		
				// updateTicketScore is false so the ticket floor's stored high score is not
				// rewritten with the same value it was read from.
				CheckPoint(floorScore, ticket.floor, rewards, now, false, endlessModeRewardIndex);
			}else{
				_playRules.gameState.endlessModeCurrentRewardIndex = endlessModeRewardIndex;
			}			
		}

		public void FinishMission()
		{
			_playRules.gameState.ActiveMissionID = null;
		}

		/// <summary>
		/// Score accumulates across checkpoints: last checkpoint score 500 plus additionalScore 200
		/// on a new floor gives 700, which also raises the overall high score when larger.
		/// </summary>
		public void CheckPoint(long additionalScore, int floor, List<string> storeItems, DateTime now, bool updateTicketScore, int endlessModeRewardIndex)
		{
			//If floor is the same means tickets checkpoints came somehow here
			if (floor != _playRules.gameState.endlessModeFloorFromLastCheckpoint)
			{
				_playRules.GiveStoreItems(storeItems, EventSource.EndlessMode);
				_playRules.gameState.endlessModeScoreFromLastCheckpoint = _playRules.gameState.endlessModeScoreFromLastCheckpoint + additionalScore;
				_playRules.gameState.endlessModeFloorFromLastCheckpoint = floor;				
				_playRules.gameState.endlessModeCheckpointPassageTime = now;
			}
			_playRules.gameState.endlessModeCurrentRewardIndex = endlessModeRewardIndex;

			var currentScore = _playRules.gameState.endlessModeScoreFromLastCheckpoint;
			if (currentScore > _playRules.gameState.endlessModeHiScore)
				_playRules.gameState.endlessModeHiScore = currentScore;

			if (updateTicketScore)
			{
				UpdateTicketScore(floor, _playRules.gameState.endlessModeScoreFromLastCheckpoint);				
			}			
		}		

		/// <summary>
		/// Example with assumed tuning values min 3, max 9 completable floors and weapon power 0.5:
		/// floorsToCompleteALevel = ceil(6*0.5+3) = 6. On floor 7 with weapon tier 3 and
		/// extraTiersToDie 1, ceil(6/6*4*10+1) = 41, plus firstFloorExtraLevels because 7 % 3 is 1.
		/// </summary>
		public int CalculateEndlessFloorEnemyTier(int endlessFloorIndex)
		{
			var weapon = InventoryUtils.GetMaxTierCloseRangeWeapon(reference, _playRules.gameState.Inventory);
			float playerWeaponTier = weapon.stars;

			// Maps the best close-range weapon's stars to 0 for tier 1 and 1 for
			// consts.maxWeaponTier.
			float weaponPowerPercentage = (playerWeaponTier - 1)/ (consts.maxWeaponTier - 1);

			int floorsToCompleteALevel = (int)Math.Ceiling(
				(consts.maximumCompletableFloor - consts.minimumCompletableFloor)
				* weaponPowerPercentage +
				consts.minimumCompletableFloor);

			int extraEnemies = 0;
			switch (endlessFloorIndex%3)
			{
				case 1:
					extraEnemies = consts.firstFloorExtraLevels;
					break;

				case 2:
					extraEnemies = consts.secondFloorExtraLevels;
					break;

				default:
					extraEnemies = consts.thirdFloorExtraLevels;
					break;
			}

			int enemyTier = (int) Math.Ceiling((endlessFloorIndex - 1) / (float) floorsToCompleteALevel *(playerWeaponTier + consts.extraTiersToDie) *10 + 1)  + extraEnemies;

			return enemyTier;
		}

		public EndlessFloorScoringRef GetScoringRefForCalculateScoreOnFloor(int floor)
		{
			// Floors beyond the last configured floor reuse that floor's scoring.
			floor = Math.Min(consts.maxFloorConfigured, floor);
		    EndlessFloorScoringRef scoring = null;

			consts.scoringCache.TryGetValue(floor, out scoring);

			return scoring;
		}

		/// <summary>
		/// Example: regular 10 and headshot 5 give 15 for a headshot; the combo bonus is added only
		/// when combo is above 0, and no scoring entry yields 0.
		/// </summary>
		public int CalculateScoreForEndlessModeKill(int floor, int combo, bool isHeadshot, bool isConsumableShot)
		{
			var scoring = GetScoringRefForCalculateScoreOnFloor(floor);

			if (scoring == null)
				return 0;

			var kill = scoring.scoreForRegularKill;
			kill += !isHeadshot ? 0 : scoring.scoreForHeadshotKill;
			kill += !isConsumableShot ? 0 : scoring.scoreForConsumableKill;
			kill += combo <= 0 ? 0 : scoring.GetComboBonus(combo);

			return kill;
		}

        /// <summary>
        /// Unlike the scoring lookup, the floor is not clamped, so an unconfigured floor gives a
        /// limit of 0.
        /// </summary>
        public int GetMaxScoreValidationValueForFloor(int floor)
        {
			EndlessFloorScoringRef scoring = null;

			if (!consts.scoringCache.TryGetValue(floor, out scoring))
                return 0;

            return scoring.maxScoreValidationValue;
        }

        public bool IsFloorScoreValid(int floor, int score)
        {
			int maxScoreValue = GetMaxScoreValidationValueForFloor(floor);

            return score <= maxScoreValue;
        }

        /// <summary>
        /// Sums the limits of lastFloor and the two floors below it, e.g. floors 6, 5 and 4 for
        /// lastFloor 6.
        /// </summary>
        public bool IsCheckpointScoreDeltaValid(int lastFloor, int scoreDelta)
        {
			int maxScoreValue = 0;
            for (int floorMod = 0; floorMod < 3; floorMod++)
            {
				maxScoreValue += GetMaxScoreValidationValueForFloor(lastFloor - floorMod);
            }

            return scoreDelta <= maxScoreValue;
        }

		public void ResetCooldown(int cost)
		{
			_playRules.gameState.endlessModeCheckpointPassageTime = DateTime.MinValue;			
			_playRules.ConsumeCurrency(CountableItemType.hc, (long)cost);
		}

		/// <summary>
		/// A new leaderboard starts every high score from zero, which also makes every ticket floor
		/// unreached.
		/// </summary>
		private void LeaderboardChanged()
		{
			_playRules.gameState.endlessModeHiScore = 0;
			_playRules.gameState.endlessModeHiScorePerFloor.Clear();
		}

		private void SaveHiScoreForFloor(int floor, long score)
		{
			long currentHiScore;
			_playRules.gameState.endlessModeHiScorePerFloor.TryGetValue(floor, out currentHiScore);

			if (currentHiScore < score)
			{
				_playRules.gameState.endlessModeHiScorePerFloor[floor] = score;
			}
		}

		/// <summary>
		/// Only floors that some ticket starts from keep a per-floor high score.
		/// </summary>
		private void UpdateTicketScore(int floor, long score)
		{
			var endlessModeRef = GetModeRef();
			foreach (var ticket in endlessModeRef.tickets)
			{
				if (ticket.floor == floor)
				{
					SaveHiScoreForFloor(floor, score);
					break;
				}
			}
		}
	}
}
