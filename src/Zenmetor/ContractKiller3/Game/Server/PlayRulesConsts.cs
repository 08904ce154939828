/*
 * Exposes tunable play limits (name lengths, clan sizes, lock timers, matchmaking multipliers,
 * challenge costs and more) read from the reference data by string key. Each property follows the
 * same lazy pattern: its backing CommonValue field stays null until the first read, which fetches
 * the value from IReference and stores it in the field, and later reads return the stored object.
 * Nothing resets these fields, so a value changed in the reference after its first read is not
 * seen by this instance. The class depends on conversions between CommonValue<T> and T, which let
 * a property return the plain value.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class PlayRulesConsts
	{
		private CommonValue<int> _nickNameLengthMax;
		private CommonValue<int> _nickNameLengthMin;
		private CommonValue<int> _clanNameLengthMax;
		private CommonValue<int> _clanNameLengthMin;
		private CommonValue<int> _clanDescriptionLengthMax;
		private CommonValue<int> _clanMessageOfTheDayLengthMax;
		private CommonValue<int> _clanMembersCountMax;
		private CommonValue<int> _clanDefaultLevelRestriction;
		private CommonValue<int> _clanDefaultVPRestriction;
		private CommonValue<int> _minutesForLockChangingWarSlots;
		private CommonValue<int> _minutesForLockChangingSchedulingWarSlots;
		private CommonValue<int> _minutesForLockJoinInClan;
		private CommonValue<int> _chatMessageLengthMax;
		private CommonValue<float> _energyMMMultiplayer;
		private CommonValue<float> _heavyMMMultiplayer;
		private CommonValue<int> _endlessModeTimeUnlockCost;
		private CommonValue<int> _challengeEnergyCost;
		private CommonValue<int> _challengePerDay;
		private CommonValue<int> _challengeRefreshHoursOffset;
		private CommonValue<string> _trapIconPrefab;
		private CommonValue<long> _prizedRateMeValue;
		private CommonValue<int> _cacheCleanInterval;

		/// <summary>
		/// Reference source queried on each property's first read; it is set only by the
		/// constructor and never replaced.
		/// </summary>
		IReference _reference;

		public PlayRulesConsts(IReference reference)
		{
			_reference = reference;
		}

		/// <summary>
		/// The ?? tests only whether the field has been filled, so GetCommonValue runs once per
		/// instance for each property. Here the key is passed with 14 as the second argument.
		/// </summary>
		public int NickNameLengthMax => _nickNameLengthMax ?? (_nickNameLengthMax = _reference.GetCommonValue("nick_name_length_max", 14));

		public int NickNameLengthMin => _nickNameLengthMin ?? (_nickNameLengthMin = _reference.GetCommonValue("nick_name_length_min", 4));

		public int ClanNameLengthMax => _clanNameLengthMax ?? (_clanNameLengthMax = _reference.GetCommonValue("clan_name_length_max", 20));

		public int ClanNameLengthMin => _clanNameLengthMin ?? (_clanNameLengthMin = _reference.GetCommonValue("clan_name_length_min", 4));

		public int ClanDescriptionLengthMax => _clanDescriptionLengthMax ?? (_clanDescriptionLengthMax = _reference.GetCommonValue("clan_description_length_max", 100));

		public int ClanMessageOfTheDayLengthMax => _clanMessageOfTheDayLengthMax ?? (_clanMessageOfTheDayLengthMax = _reference.GetCommonValue("clan_description_length_max", 100));

		public int ClanMembersCountMax => _clanMembersCountMax ?? (_clanMembersCountMax = _reference.GetCommonValue("maxMembersCountInClan", 15));

		public int ClanDefaultLevelRestriction => _clanDefaultLevelRestriction ?? (_clanDefaultLevelRestriction = _reference.GetCommonValue("clanDefaultLevelRestriction", 2));

		public int ClanDefaultVPRestriction => _clanDefaultVPRestriction ?? (_clanDefaultVPRestriction = _reference.GetCommonValue("clanDefaultVPRestriction", 6));

		public int MinutesForLockChangingWarSlots => _minutesForLockChangingWarSlots ?? (_minutesForLockChangingWarSlots = _reference.GetCommonValue("minutes_for_lock_changing_war_slots", 10));

		public int MinutesForLockChangingSchedulingWarSlots => _minutesForLockChangingSchedulingWarSlots ?? (_minutesForLockChangingSchedulingWarSlots = _reference.GetCommonValue("minutes_for_lock_changing_scheduling_war_slots", 10));

		/// <summary>
		/// The second argument is 24 * 60 = 1440, the number of minutes in one day.
		/// </summary>
		public int MinutesForLockJoinInClan => _minutesForLockJoinInClan ?? (_minutesForLockJoinInClan = _reference.GetCommonValue("minutes_for_lock_join_in_clan", 24 * 60));

		public int ChatMessageLengthMax => _chatMessageLengthMax ?? (_chatMessageLengthMax = _reference.GetCommonValue("chat_message_length_max", 150));

		public float energyMMMultiplayer => _energyMMMultiplayer ?? (_energyMMMultiplayer = _reference.GetCommonValue("energyMMMultiplayer", 1f));

		public float heavyMMMultiplayer => _heavyMMMultiplayer ?? (_heavyMMMultiplayer = _reference.GetCommonValue("heavyMMMultiplayer", 1f));

		public int getEndlessModeTimeUnlock => _endlessModeTimeUnlockCost ?? (_endlessModeTimeUnlockCost = _reference.GetCommonValue("endless_mode_time_unlock_price", 10));

		/// <summary>
		/// The type argument is written out here, while the other properties leave it to be
		/// inferred from the literal.
		/// </summary>
		public int challengeEnergyCost => _challengeEnergyCost ?? (_challengeEnergyCost = _reference.GetCommonValue<int>("challenge_energy_cost", 1));

		public int challengePerDay => _challengePerDay ?? (_challengePerDay = _reference.GetCommonValue("challenge_per_day", 20));

		public int challengeRefreshHoursOffset => _challengeRefreshHoursOffset ?? (_challengeRefreshHoursOffset = _reference.GetCommonValue("challenge_refresh_hours_offset", 0));

		/// <summary>
		/// The string counterpart of the pattern, with string.Empty passed as the second argument.
		/// </summary>
		public string trapIconPrefab => _trapIconPrefab ?? (_trapIconPrefab = _reference.GetCommonValue("trap_store_icon_prefab", string.Empty));

		/// <summary>
		/// The 0L literal makes the call infer long, which matches the CommonValue&lt;long&gt;
		/// field.
		/// </summary>
		public long prizedRateMeValue => _prizedRateMeValue ?? (_prizedRateMeValue = _reference.GetCommonValue("prized_rate_me_value", 0L));

		/// <summary>
		/// The field is CommonValue&lt;int&gt;, so the property widens its int value to long.
		/// </summary>
		public long cacheCleanInterval => _cacheCleanInterval ?? (_cacheCleanInterval = _reference.GetCommonValue("cache_clean_interval", 30));
	}
}
