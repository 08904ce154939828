/*
 * Holds serializable message bodies and data records that the game server code passes around: clan
 * broadcast payloads, duel and opponent data, reward and currency changes, and cheat and
 * clan-cheat requests. Most types are plain fields with no behaviour. MissionResult keeps a
 * running tally of consumables: ItemConsumed raises or creates one entry per item id, and Clear
 * resets damage and the tally. RewardData, WarTimeSlot and ClanWarBattleLogEntry format their
 * fields into readable text through ToString.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Body of an attack message: the reward outcome, the bot that was attacked and the traps that
	/// fired.
	/// </summary>
	[Serializable]
	public class AttackBody
	{
		public RewardData data;
		public string botId;
		public List<string> activatedTraps;
	}

	[Serializable]
	public class BotData
	{
		public string botId;
		public long botPower;
	}

	/// <summary>
	/// Lists ids of missions that get doubled rewards, as opposed to CVAOfferNotifyBody, which
	/// lists offer ids.
	/// </summary>
	[Serializable]
	public class CVAOfferDoubleRewardNotifyBody
	{
		public List<string> doubleRewardsMissionIds;
	}

	[Serializable]
	public class CVAOfferNotifyBody
	{
		public List<string> offersIds;
	}

	/// <summary>
	/// The attacker's side of a challenge reports its outcome as win, and the defender's side below
	/// reports it as hadWin.
	/// </summary>
	[Serializable]
	public class ChallengeAttackBody
	{
		public bool win;
	}

	[Serializable]
	public class ChallengeDefenseBody
	{
		public bool hadWin;
	}

	/// <summary>
	/// Push form of the defense result, which also carries the opponent's skin and the id of the
	/// related mail.
	/// </summary>
	[Serializable]
	public class ChallengeDefensePushBody
	{
		public bool hadWin;
		public string opponentSkinId;
		public string mailId;
	}

	[Serializable]
	public class ChangedClanMemberStateBody
	{
		public ClanMemberState member;
	}

	/// <summary>
	/// Collects the cheat actions for one request: numeric fields give amounts to add or set,
	/// string fields name an item or id, and bool fields switch a reset or action on. Unlike most
	/// types here, it has no Serializable attribute.
	/// </summary>
	public class Cheat
	{
		public long addHC;
		public long addSC;
		public long addTC;
		public long addFC;
		public float addTCSupply;
		public int addExp;
		public int setPvpWinPoints;
		public int setAP;
		public string purchaseIAP;
		public string addCountableItem;
		public string addTraps;
		public bool deleteSave;
		public bool clearEnergy;
		public bool clearCurrency;
		public bool resetConsumables;
		public bool resetUpgrades;
		public string finishMission;
		public bool prepareDroneTutorial;
		public string addSupportDroneWeapon;
		public string addCraftPart;
		public int setSupportDroneLevel;
		public bool unequipAllSupportDroneWeapons;
		public bool resetSupportDrone;
		public bool resetFacebook;
		public bool resetTraps;
		public string watchdogRemovedIds;
		public bool resetFullEnergyCVAViewed;
		public bool resetContributionDailyLimit;
		public bool levelUpBase;
		public bool upgradeEquippedDroneWeapons;
		public bool resetLeaveTime;

		/// <summary>
		/// Streak strength.
		/// </summary>
		public enum StreakRange
		{
			/// <summary>
			/// Random - from 0 to 5
			/// </summary>
			Random = 0,
			/// <summary>
			/// Short - 0
			/// </summary>
			Short = 1,
			/// <summary>
			/// Long - 5
			/// </summary>
			Long = 2
		}
	}

	/// <summary>
	/// Holds the clan's war slots as a list of integer slot indexes.
	/// </summary>
	[Serializable]
	public class ClanwarSlotsChangedBody
	{
		public List<int> warSlots;
	}

	[Serializable]
	public class ClanAttributesBody
	{
		public ClanState newClanState;
	}

	/// <summary>
	/// Swaps the defender at one map coordinate, with both the old and the new defender id.
	/// </summary>
	[Serializable]
	public class ClanBaseAssignDefenderBody
	{
		public string oldDefenderId;
		public string newDefenderId;
		public Coord coord;
	}

	/// <summary>
	/// Both maps are keyed by string and hold string values, one for defenders and one for traps.
	/// </summary>
	[Serializable]
	public class ClanBaseSetupUpdateBody
	{
		public Dictionary<string, string> defendersSetup;
		public Dictionary<string, string> trapsSetup;
	}

	/// <summary>
	/// Gives both ends of a swap so that each coordinate and defender pair can be updated in one
	/// step.
	/// </summary>
	[Serializable]
	public class ClanBaseSwapDefendersBody
	{
		public Coord firstCoord;
		public string firstDefenderId;
		public Coord secondCoord;
		public string secondDefenderId;
	}

	public class ClanCheat
	{
		public string fromPlayerId;
		public long addClanXP;
		public string addCountableItem;
		public bool resetConsumables;
	}

	[Serializable]
	public class ClanContributionDroneWeaponData
	{
		public string id;
		public long count;
		public int inventoryIndex;
	}

	/// <summary>
	/// Result of a clan contribution: resultType tells whether it succeeded or why it failed, and
	/// clanXp holds the clan experience value.
	/// </summary>
	[Serializable]
	public class ContributionResult
	{
		public ContributionResult.ResultType resultType;
		public long clanXp;

		/// <summary>
		/// Each member is given an explicit number, so reordering the members does not change the
		/// number sent for a name.
		/// </summary>
		public enum ResultType
		{
			NoClan = 0,
			MaximumLevelReached = 1,
			ExceedsDailyLimit = 2,
			InsufficientResources = 3,
			ZeroCXP = 4,
			Ok = 5,
			UnknownServerError = 6,
			DroneWeaponIsEquipped = 7
		}
	}

	[Serializable]
	public class ClanInventoryAddItemBody
	{
		public string itemId;
		public long amount;
	}

	[Serializable]
	public class ClanInventoryCraftItemBody
	{
		public string itemId;
	}

	[Serializable]
	public class ClanInventoryEquipMapBody
	{
		public string equippedMapId;
		public Dictionary<string, string> defenders;
	}

	/// <summary>
	/// Sent when a user leaves a clan; the time field is named clanLeaveClan.
	/// </summary>
	[Serializable]
	public class ClanLeaveUserBody
	{
		public string userId;
		public DateTime clanLeaveClan;
	}

	[Serializable]
	public class ClanMemberContributedBody
	{
		public long deltaCXP;
	}

	[Serializable]
	public class ChangedClanMemberNicknameBody
	{
		public zenmetor.Gluon.PlayerInfo playerInfo;
	}

	[Serializable]
	public class TrapLevelsChangedBody
	{
		public Dictionary<string, int> newTrapLevels;
	}

	/// <summary>
	/// Holds the scheduled war slots together with the time they last changed.
	/// </summary>
	[Serializable]
	public class ClanSchedulingWarSlotsChangedBody
	{
		public List<int> schedulingWarSlots;
		public DateTime lastChangeTime;
	}

	/// <summary>
	/// A war time window from start to end; only the constructor assigns both fields.
	/// </summary>
	public class WarTimeSlot
	{
		public DateTime start;
		public DateTime end;

		public WarTimeSlot(DateTime start, DateTime end)
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>
		/// Uses the current culture's default DateTime formatting, for example "Start:
		/// &lt;start&gt;, End: &lt;end&gt;".
		/// </summary>
		public override string ToString()
		{
			return string.Format("Start: {0}, End: {1}", start, end);
		}
	}

	/// <summary>
	/// One entry in the clan war log, with the enemy clan, whether this clan attacked, trophy
	/// counts and the time slot of the fight.
	/// </summary>
	[Serializable]
	public class ClanWarBattleLogEntry
	{
		public DateTime timestamp;
		public string enemyClan;
		public string enemyClanId;
		public long enemyClanCreationTime;
		public bool isAttacker;
		public long currentTrophies;
		public long maxTrophies;
		public WarTimeSlot timeSlot;

		/// <summary>
		/// Leaves out enemyClanCreationTime. A null timeSlot prints as empty text because
		/// String.Format turns null arguments into empty strings.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Timestamp: {0}, EnemyClan: {1}, EnemyClanId: {2}, IsAttacker: {3}, CurrentTrophies: {4}, MaxTrophies: {5}, TimeSlot: {6}",
				this.timestamp, this.enemyClan, this.enemyClanId, this.isAttacker, this.currentTrophies, this.maxTrophies, this.timeSlot);
		}
	}

	[Serializable]
	public class ClanWarFinishFightBody
	{
		public string attackerId;
		public bool win;
	}

	/// <summary>
	/// Sets up a fight: who attacks, at which coordinate, the defender, the enemy's trap levels by
	/// id, and which traps are switched off.
	/// </summary>
	[Serializable]
	public class ClanWarStartFightBody
	{
		public string attackerId;
		public Coord coord;
		public DateTime startTime;
		public ClanWarsCellData.DefenderInfo defender;
		public Dictionary<string, int> enemyTrapsLevels;
		public List<string> deactivatedTraps;
	}

	[Serializable]
	public class ClanWarsSeasonFinishedBody
	{
		public long rank;
		public string season;
	}

	[Serializable]
	public class CurrencyNotifyBody
	{
		public int gainHc;
	}

	/// <summary>
	/// Outcome of a defense: victory points, third currency stolen from vault and supply, trophies,
	/// and the drone and traps that were involved.
	/// </summary>
	[Serializable]
	public class DefenseBody
	{
		public bool hadAttackedByRevenge;
		public bool hadWin;
		public int vp;
		public int tcVaultStolen;
		public int tcSupplyStolen;
		public int trophies;
		public string drone;
		public List<string> activatedTraps;
	}

	[Serializable]
	public class DefenseBragBody
	{
		public string defenseMailId;
		public string text;
		public bool onChallenge;
	}

	/// <summary>
	/// Duel setup. resultSelf and resultOpponent each hold the stakes for a win and for a loss, so
	/// either outcome can be applied without asking again.
	/// </summary>
	[Serializable]
	public class DuelData
	{
		public string opponentId;
		public string revengeMailId;
		public string opponentRoomSetId;
		public int tcReward;
		public DuelResultData resultSelf;
		public DuelResultData resultOpponent;
	}

	[Serializable]
	public class DuelResultData
	{
		public int victoryPointsOnWin;
		public int victoryPointsOnLose;
		public int experienceLose;
		public int experienceWin;
		public int eventRatingRewardWin;
		public int eventRatingRewardLose;
		public long tcVaultRewardWin;
		public long tcVaultRewardLose;
		public long tcSupplyRewardWin;
		public long tcSupplyRewardLose;
	}

	[Serializable]
	public class FacebookPlayer
	{
		/// <summary>
		/// Facebook identifier.
		/// </summary>
		public string fbId;
		/// <summary>
		/// Facebook display name.
		/// </summary>
		public string fbName;
	}

	/// <summary>
	/// Facebook message: from is the sender, to lists recipient ids, and giftId fills the "ref"
	/// slot named in the inline comment.
	/// </summary>
	[Serializable]
	public class FacebookEDSMessage
	{
		public FacebookPlayer from;
		public List<string> to;
		public string giftId; //ref;
		public string messageId;
		//			PossibleTypes:
		//			facebookrequest
		//			appnotification // app notification that comes out of box
		//			gift
		public FBMessageType messageType; //type
	}

	/// <summary>
	/// Same shape as ClanContributionDroneWeaponData: an item id, a count, and the index of its
	/// slot in the inventory.
	/// </summary>
	[Serializable]
	public class FuseItemData
	{
		public string id;
		public long count;
		public int inventoryIndex;
	}

	[Serializable]
	public class JoinClanMemberStateBody
	{
		public ClanMemberState member;
		public Coord coord;
	}

	/// <summary>
	/// A leaderboard that is active between start and end.
	/// </summary>
	[Serializable]
	public class LeaderboardInfo
	{
		public DateTime start;
		public DateTime end;
		public string leaderboard;
		public string leaderboardZenmetorOnName;
	}

	/// <summary>
	/// Tallies one mission's outcome on the client: whether it was won, the armor damage taken, and
	/// a count of each consumable used.
	/// </summary>
	public class MissionResult
	{
		public bool win;
		public float armorSufferedDamage;
		/// <summary>
		/// Holds at most one entry per item id, because ItemConsumed reuses an existing entry
		/// before it adds a new one.
		/// </summary>
		public List<MissionResult.Consumable> consumables = 
			new List<MissionResult.Consumable>();

		/// <summary>
		/// Counts one use of itemId. If no entry exists it adds one at count 0 and then increments
		/// it. For example, two calls with "Grenade" followed by one with "Adrenaline" leave
		/// Grenade=2 and Adrenaline=1.
		/// </summary>
		public void ItemConsumed( string itemId )
		{
			// Linear search that uses exact, case-sensitive string equality; it calls Equals on
			// each stored id, so stored ids must not be null.
			var consumable = consumables.Find( m => m.id.Equals( itemId ) );
			if( consumable == null ) 
			{
				consumable = new MissionResult.Consumable{ id = itemId };
				consumables.Add( consumable );
			}
			consumable.count++;
		}

		/// <summary>
		/// Resets armor damage and empties the consumables, but leaves win as it is.
		/// </summary>
		public void Clear()
		{
			this.armorSufferedDamage = 0;
			this.consumables.Clear();
		}

		/// <summary>
		/// One item id and how many times it was used; the endless-mission parameters reuse this
		/// type.
		/// </summary>
		public class Consumable
		{
			public string id;
			public int count;
		}
	}

	public class OpponentBase
	{
		public string UnitSetId;
		public UpgradesData Upgrades;
	}

	/// <summary>
	/// Adds the PvP details of an opponent's base: AI and sentry gun levels, player health, power
	/// and tier.
	/// </summary>
	public class OpponentBasePVP : OpponentBase
	{
		public int ai_level;
		public int sentry_gun_level;
		public float player_health;
		public long power;
		public float tier;
	}

	[Serializable]
	public class OpponentStats
	{
		public string id;
		public string name;
		public int level;
		public int victoryPoints;
		public string opponentSkin;
		public SupportDroneData64 supportDrone;
		public List<SupportDroneWeaponData64> equippedSupportDroneWeapons;
		public List<string> weapons;
		public UpgradesData weaponUpgrades;
	}

	/// <summary>
	/// Adds power ratings and clan levels to the shared opponent stats, along with the opponent's
	/// base data.
	/// </summary>
	[Serializable]
	public class OpponentStatsPVP : OpponentStats
	{
		public long sniperPower;
		public long assaultPower;
		public int clan_lvl;
		public int personal_contrib_lvl;
		public OpponentBasePVP baseData;
	}

	/// <summary>
	/// Adds the id of the bracket to the leaderboard results of a finished event.
	/// </summary>
	[Serializable]
	public class PVPBracketEventFinishedBody : PVPEventFinishedBody
	{
		public string bracketId;
	}

	[Serializable]
	public class PVPEventFinishedBody
	{
		public string leaderboard;
		public long leaderboardRank;
		public long clanLeaderboardRank;
	}

	[Serializable]
	public class PVPEventLostDuelBody
	{
		/// <summary>
		/// PvP event name
		/// </summary>
		public string eventName;
	}

	/// <summary>
	/// Reward deltas from one fight, split by currency type. Third currency is kept in three
	/// separate buckets.
	/// </summary>
	public class RewardData
	{
		public bool Win;
		public int Experience;
		public long SoftCurrency;
		public long ThirdCurrency;
		public long ThirdCurrencyVault;
		public long ThirdCurrencySupply;
		public int VictoryPoints;
		public int AP;
		public long FourthCurrency;
		public int Trophies;

		public override string ToString()
		{
			// Prints the three third-currency buckets as one sum, for example 10+5+2 gives
			// "tc=17". The label "r" shows VictoryPoints, and FourthCurrency and Trophies are not
			// printed.
			return String.Format( "{0}, xp={1}, sc={2}, tc={3}, r={4}, ap={5}",
				!Win ? "lose" : "win",
				Experience,
				SoftCurrency,
				ThirdCurrency + ThirdCurrencyVault + ThirdCurrencySupply,
				VictoryPoints,
				AP );
		}
	}
}
