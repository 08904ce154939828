/*
 * Holds the player's current clan state and applies clan rules to it: creation, membership and
 * rank changes, permission checks, clan XP and levels, and daily-capped contributions of drone
 * weapons or currency. The play rules passed to the constructor supply reference data, the
 * player's game state, currency handling and level. Init must then supply the war and clan
 * inventory rules before any method that touches the war base lock, assigns cells or adds clan
 * items. The state property is null outside a clan, and many queries return a neutral value
 * (false, -1, 0, null or NoClan) in that case. Contributions run as a check (the availability
 * methods, ending in CanContributeCXP) and then an apply step: ContributeCXP trims to the daily
 * cap, adds clan XP and records personal contribution, and the paid items are removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Gluon;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{

    public class ClanRules
    {
        /// <summary>
        /// The only dependency given at construction; reference data, game state, currency, player
        /// level and timing constants all come through it.
        /// </summary>
        protected readonly PlayRules _playRules;
        /// <summary>
        /// Set only by Init. Every war base lock check and free cell assignment below goes through
        /// it, so Init must run before LeaveClan, KickFromClan, SetRankInClan,
        /// ValidateMemberWithNewRank or AcceptJoinRequest.
        /// </summary>
        protected ClanWarRules _warRules;
        /// <summary>
        /// Also set only by Init; Cheat uses it to add countable items to the clan inventory.
        /// </summary>
        protected ClanInventoryRules _clanInventoryRules;

        public class Logger : LoggerSingleton<ClanRules.Logger>
        {
            public Logger()
            {
                // Registers the category name for the singleton logger each time an instance is
                // constructed.
                LoggerSingleton<ClanRules.Logger>.SetLoggerName("Clan.ClanRules");
            }
        }

        /// <summary>
        /// Null means the player is in no clan, which is exactly what IsInClan tests. It is set
        /// through SetState and cleared by LeaveClan.
        /// </summary>
        public ClanState state { get; protected set; }

        public ClanRules (PlayRules playRules)
        {
            _playRules = playRules;
        }

        public void Init (ClanWarRules warRules, ClanInventoryRules inventoryRules)
        {
            _warRules = warRules;
            _clanInventoryRules = inventoryRules;
        }

        public ClanState CreateClan (
            long creation_time,
            string name,
            string description,
            string announcement,
            ClanState.JoinType joinType,
            int minLevel,
            long minVP,
            PlayerInfo currentInfo )
        {
            AssertPlayerNotInClan ();

            // The new clan is built in a local of the same name and only returned; the state
            // property is not changed here.
            ClanState state = ClanState.CreateEmpty (currentInfo);
            state.name = name;
            state.desc = description;
            state.ann = announcement;
            state.exp = 0;
            state.join_type = joinType;
            state.min_level = minLevel;
            state.min_vp = minVP;
            // members_count starts at 1. AddToClan, AcceptJoinRequest and KickFromClan then change
            // it together with the members list.
            state.members_count = 1;
            state.creation_time = creation_time;
            state.clanInventory = new ClanInventoryData();
            // Stamps the current schema version so stored states can be told apart by version.
            state.version = ClanStateVersioning.ClanStateVersion;
            // Trap tracking starts with empty dictionaries, not nulls, so later lookups have a
            // collection to work on.
            state.trapsState = new ClanWarTrapsState();
            state.trapsState.SetTraps(new Dictionary<string, ClanWarTrapsState.TrapsDict>());
            state.trapsState.SetDeactivationSkippedCount(new Dictionary<string,int>());

            // Must run after clanInventory is assigned above, because it fills that inventory with
            // the default map field taken from reference data.
            ClanMapUtils.SetDefaultField( state.clanInventory, _playRules.reference);

            return state;
        }

        public void LeaveClan ( string userId, DateTime clanLeaveTime )
        {
            AssertPlayerInClan ();

            // If he locked the war base then unlock it automatically
            if (_warRules.GetDefenderRules().IsManagementLockedBy( userId))
            {
                _warRules.GetDefenderRules().UnlockBaseManagement();
            }

            // The stored leave time is what GetRestLockTimeByClanLeavinig counts the rejoin lock
            // from.
            _playRules.updateClanLeaveTime( clanLeaveTime );

            // Cleared last, so IsInClan turns false only after the base lock and leave time have
            // been handled.
            state = null;
        }

        public void JoinClan ()
        {
        }

        public virtual void KickFromClan ( string userId )
        {
            // GetMember yields null for an id that is not in the list, so kicking an unknown user
            // changes nothing.
            ClanMemberState memberInNotice = GetMember( userId );
            if (memberInNotice != null)
            {
                // If he locked the war base then unlock it automatically
                if (_warRules.GetDefenderRules().IsManagementLockedBy( userId))
                {
                    _warRules.GetDefenderRules().UnlockBaseManagement();
                }

                // The count and the list change together, so members_count still matches the list
                // length after the removal.
                state.members_count--;
                state.members.Remove (memberInNotice);
            }
        }


        public void AddToClan (ClanMemberState member)
        {
            // Same pairing as AcceptJoinRequest but without a war base cell; sorting after each
            // insert keeps the list in the order SortMembers defines.
            state.members_count++;
            state.members.Add (member);
            state.SortMembers ();
        }

        public virtual void SetRankInClan ( string userId, ClanMemberState.Rank rank )
        {
            // Expects userId to be a member; the result of GetMember is used without a null check.
            ClanMemberState member = GetMember( userId);
            member.rank = rank;
            // Leadership moves only when the new rank is ClanLeader and the member is not already
            // the owner. Example: promoting B while A owns the clan makes B the owner and A an
            // Officer.
            if (member.rank == ClanMemberState.Rank.ClanLeader && state.owner_info.playerId != member.player_info.playerId)
            {
                // The previous owner is looked up before owner_info is replaced, because
                // afterwards owner_info already points to the new leader.
                ClanMemberState prevOwner = GetMember(state.owner_info.playerId);

                state.owner_info = member.player_info;
                prevOwner.rank = GetRankAfterChangeClanLeader();
                ValidateMemberWithNewRank( prevOwner);
            }
            // The changed member is checked too, so a demotion below the editor rank also releases
            // a war base lock they hold.
            ValidateMemberWithNewRank( member);
            state.SortMembers();
        }

        public void ValidateMemberWithNewRank( ClanMemberState member)
        {
            // Acts only when this member holds the defender base management lock; if the member's
            // rank no longer passes ICanEditClanWarBase, the lock is released.
            if (_warRules.GetDefenderRules().IsManagementLockedBy( member.player_info.playerId))
            {
                // Only members allowed to edit the war base may keep the lock
                if (!ICanEditClanWarBase( member))
                {
                    _warRules.GetDefenderRules().UnlockBaseManagement();
                }
            }
        }

        public ClanMemberState.Rank GetRankAfterChangeClanLeader()
        {
            // Fixed rank given to the former leader when SetRankInClan transfers leadership.
            return ClanMemberState.Rank.Officer;
        }

        public void SetClanMessageOfTheDay (string ann)
        {
            state.ann = ann;
        }

        public void SetClanAttributes (string desc, ClanState.JoinType joinType, int minLevel, long minVP)
        {
            state.desc = desc;
            state.join_type = joinType;
            state.min_level = minLevel;
            state.min_vp = minVP;
        }

        public void SetClanAttributesFromJSON( string attributes)
        {
            // Parsing and field assignment are left to ClanState.FillAttributesFromJSON.
            state.FillAttributesFromJSON( attributes);
        }

        public Coord AcceptJoinRequest (ClanMemberState newMember)
        {
            // Counted and listed before the cell is assigned, so the defender rules receive a
            // member who is already in the clan.
            state.members_count++;
            state.members.Add( newMember);
            state.SortMembers();
            
            // The returned coordinate is the free war base cell the defender rules give the new
            // member.
            return _warRules.GetDefenderRules ().AssignToFreeCell (newMember);
        }

        public void AddCurrentMemberVP( int addedVP)
        {
            // add to member's field
            ClanMemberState current = GetCurrentMember();
            // The current member is matched by the player id from the environment's clan API; the
            // clan total below moves by the same amount.
            current.vp += addedVP;
            // add to clan field
            state.vp += addedVP;
        }

        public int GetCreateClanPrice()
        {
            // Reads "clan_create_cost" from reference data and falls back to 20 when it is not
            // set.
            return RefUtils.GetIntOrDefault(_playRules.reference, "clan_create_cost", 20);
        }

        public virtual void PayCreatedClan()
        {
            int price = GetCreateClanPrice();
            // A zero or negative price skips the charge entirely.
            if (price > 0)
            {
                // The creation price is always paid in hc.
                _playRules.ConsumeCurrency(CountableItemType.hc, price, false);
            }
        }

        /******** PERMISSION ********/

        public bool IsInClan ()
        {
            // Membership is decided only by whether a clan state is present.
            return state != null;
        }

        public bool IsClanLeader ()
        {
            AssertPlayerInClan ();
            // Compares the owner's id with the player info from the global instance rather than
            // through GetCurrentMember.
            return state.owner_info.playerId == GetCurrentPlayerInfo().playerId;
        }

        /******** STATE INFO ********/

        public string GetClanName()
        {
            AssertPlayerInClan();
            return state.name;
        }

        public string GetClanChannelName()
        {
            AssertPlayerInClan();
            // Concatenates name and creation time, e.g. "Wolves" and 12345 give "Wolves12345", so
            // two clans with the same name but different creation times get different channels.
            return state.name + state.creation_time;
        }

        public ClanState GetClanState ()
        {
            AssertPlayerInClan ();
            return state;
        }

        public IEnumerable<ClanMemberState> GetClanMembers ()
        {
            AssertPlayerInClan ();
            // Returns the state's own list, so later changes to the members show through the
            // returned sequence.
            return state.members;
        }

        public virtual void SetState( ClanState clanState)
        {
            // Passing null leaves the player clanless; a non-null state is sorted at once, so
            // member order holds from the moment it is adopted.
            state = clanState;
            if( clanState != null)
            {
                clanState.SortMembers();
            }
        }

        /******** UTIL ********/

        public ClanMemberState GetMember ( string userId )
        {
            // Linear search by player id; yields null when no member matches, which KickFromClan
            // checks for.
            return state.members.Find( (ClanMemberState member) => member.player_info.playerId == userId);
        }

        public ClanMemberState GetCurrentMember ()
        {
            // Uses the environment's clan API player id, while IsClanLeader compares against
            // GetCurrentPlayerInfo.
            return GetMember (Env.clan.API.PlayerInfo.playerId);
        }

        public List<PlayerAttribute> GetMemberAttributes( string memberUserId)
        {
            ClanMemberState member = GetMember( memberUserId);
            // Expects the member to exist; a null result from GetMember is not handled here.
            return member.Attributes;
        }

        /******** MAVEN PROTOTYPES ********/

        public bool ICanEditClanWarBase(ClanMemberState current)
        {
            // Outside a clan nobody may edit the war base.
            if (!IsInClan())
            {
                return false;
            }
            
            string stringBaseEditorRank = RefUtils.GetStringOrDefault(_playRules.reference, "clan_base_editor_rank", "Member");
            // The minimum editor rank comes by name from reference data, defaulting to "Member".
            // Enum.Parse throws ArgumentException when the name is not a Rank member. Ranks are
            // then compared by numeric value, so any rank whose value is at least the configured
            // one passes.
            var lowestRank = (ClanMemberState.Rank) Enum.Parse(typeof(ClanMemberState.Rank), stringBaseEditorRank);
            
			return (int) current.rank >= (int) lowestRank;
        }

        public bool ICanChangeWarSlots(ClanMemberState current)
        {
            if (!IsInClan())
            {
                return false;
            }

			// Inclusive test against 50, while ICanEquipClanMapBase uses a strict test, so a rank
			// valued exactly 50 may change slots but may not equip.
			return (int) current.rank >= 50;
        }

        public bool ICanPromoteUser(ClanMemberState user)
        {
            // Only the leader may promote, and only users found in the current members list.
            if (!IsInClan() || !state.members.Contains(user) || !IsClanLeader())
            {
                return false;
            }
            
			// Ranks valued 100 or more cannot be promoted further.
			return (int) user.rank < 100;
        }

        public bool ICanDemoteUser(ClanMemberState user)
        {
            if (!IsInClan() || !state.members.Contains(user) || !IsClanLeader())
            {
                return false;
            }

			// Needs a rank above 0, and the owner can never be demoted here; leadership changes
			// only through SetRankInClan.
			return (int) user.rank > 0 && 
				!string.Equals( user.player_info.playerId, state.owner_info.playerId);
        }

        public bool ICanKickUser( ClanMemberState user )
        {
            if (!IsInClan() || !state.members.Contains(user))
            {
                return false;
            }
            
            ClanMemberState current = GetCurrentMember();
			// The current member's rank must be strictly higher, so members of equal rank cannot
			// kick each other.
			return (int) current.rank > (int) user.rank;
        }

        public bool ICanSendInvite()
        {
            if (!IsInClan())
            {
                return false;
            }
			// Any rank valued above 0 may invite; rank 0 may not.
			return (int) GetCurrentMember ().rank > 0;
        }

        public bool ICanDisband()
        {
            // IsClanLeader is used as the membership test here.
            if (!IsClanLeader())
            {
                return false;
            }
            // The leader may disband only while members_count is exactly 1.
            return state.members_count == 1;
        }
       
        public bool ICanEquipClanMapBase(ClanMemberState current)
        {
            if (!IsInClan() || current == null)
            {
                return false;
            }

            // Strictly above 50, unlike the inclusive test in ICanChangeWarSlots.
            return (int) current.rank > 50;
        }

        public TimeSpan GetRestLockTimeByClanLeavinig(DateTime now)
        {
            // Example: left at 10:00 with a 60 minute lock, asked at 10:45, gives 15 minutes left.
            // A negative result means the lock has already passed.
            int totalMnutes = _playRules.consts.MinutesForLockJoinInClan;
            var allTimetoLock = TimeSpan.FromMinutes(totalMnutes);
            var permitTime = _playRules.gameState.lastClanLeaveTime +allTimetoLock;
            return permitTime - now;
        }

        public bool IHavePermitByClanLeavingTime(DateTime now)
        {
            var rest = GetRestLockTimeByClanLeavinig(now);
            // Zero or negative remaining time means the player may join again.
            return rest <= TimeSpan.Zero;
        }

        public bool IHaveNotRestrictionForJoinToClan(ClanState clan)
        {
            // A null clan never qualifies. Both thresholds are inclusive: level 10 meets min_level
            // 10.
            return clan != null &&
                _playRules.GetPlayerLevel() >= clan.min_level &&
                _playRules.gameState.pvpWinPoints >= clan.min_vp;
        }

        public bool IsAvailableValueLevelRestriction(int level)
        {
            // Valid when the value is at least the configured default level restriction.
            bool result = level >= _playRules.consts.ClanDefaultLevelRestriction;
            return result;
        }

        public bool IsAvailableValueVPRestriction(long vp)
        {
            // Valid when the value is at least the configured default VP restriction.
            bool result = vp >= _playRules.consts.ClanDefaultVPRestriction;
            return result;
        }

        /******** END OF MAVEN PROTOTYPES ********/
        
        public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboard, string seasonEngaged)
        {
            // Outside a clan the season fields are left untouched.
            if (!IsInClan())
            {
                return;
            }

            string seasonId = string.Empty;
            string seasonRef = string.Empty;
            var endDate = new DateTime();
            // Only leaderboards that name a ClanWarSeasonRef count, and the last matching one
            // wins. With no match the fields below are reset to empty strings and a default
            // DateTime.
            foreach (var leaderboard in activeLeaderboard)
            {
                var seasonRefInRefs = _playRules.reference.Find<ClanWarSeasonRef>(leaderboard.leaderboard);
                if (seasonRefInRefs != null)
                {
                    seasonId = leaderboard.leaderboard;
                    seasonRef = leaderboard.leaderboardZenmetorOnName;
                    endDate = leaderboard.end;
                }
            }

            GetClanState().seasonRef = seasonId;
            GetClanState().seasonBoard = seasonRef;
            GetClanState().seasonEnd = endDate;
            GetClanState().seasonEngaged = seasonEngaged;
        }

        public PlayerInfo GetCurrentPlayerInfo ()
        {
            // Reads the player info from the global singleton instance.
            return Gluon.Instance.playerInfo;
        }

        private void AssertPlayerNotInClan ()
        {
        }

        private void AssertPlayerInClan ()
        {
        }

        private void AssertPlayerIsClanLeader ()
        {
        }

        public bool HasActiveClanEvent()
        {
            // Checks the event name currently stored in the player's data.
            return IsClanEvent(_playRules.gameState.PlayerData.CurrentEventName);
        }

        public bool IsClanEvent(string eventName)
        {
            if (!IsInClan())
            {
                return false;
            }

            if (!string.IsNullOrEmpty(eventName))
            {
                var eventRef = _playRules.reference.Find<PVPEventRef>(eventName);
                if (eventRef != null)
                {
                    // An event counts as a clan event only if its reference lists at least one
                    // clan reward id; unknown or empty names give false.
                    return eventRef.clan_reward_ids != null && eventRef.clan_reward_ids.Count > 0;
                }
            }
            return false;
        }

        public bool HasActiveClanSeason()
        {
            if (!IsInClan())
            {
                return false;
            }
            
            // seasonRef is the value stored by UpdateLeaderboardsParams; a season is active only
            // if its reference has at least one reward id.
            if (!string.IsNullOrEmpty(GetClanState().seasonRef))
            {
                var seasonRef = _playRules.reference.Find<ClanWarSeasonRef>(GetClanState().seasonRef);
                if (seasonRef != null)
                {
                    return seasonRef.reward_ids != null && seasonRef.reward_ids.Count > 0;
                }
            }
            return false;
        }

        // ---------------------------------------
        // Clan XP
        //
        public long GetClanXP()
        {
            if (!IsInClan())
            {
                // -1 marks "no clan" and keeps it apart from a real clan with 0 XP.
                return -1;
            }

            return state.exp;
        }

        public ClanLevelRef GetClanLevelRef()
        {
            if (!IsInClan())
            {
                return null;
            }

            // Maps the stored XP to its level via FindClanLevelByXp.
            return FindClanLevelByXp(state.exp);
        }

        public int GetClanLevel()
        {
            var clanLevel = GetClanLevelRef();
            // -1 when there is no clan or no level matches the XP.
            return clanLevel == null ? -1 : clanLevel.level;
        }
        
        public virtual Dictionary<int, ClanLevelRef> GetClanLevelRefs()
        {
            // Keyed by level; ToDictionary throws ArgumentException if two references share a
            // level.
            return _playRules.reference.GetAll<ClanLevelRef>().ToDictionary(c => c.level);
        }
        
        public virtual ClanLevelRef GetMaxLevelRef()
        {
            // Max throws InvalidOperationException when no ClanLevelRef exists; the dictionary is
            // then rebuilt just to fetch that level's reference.
            var maxLevel = _playRules.reference.GetAll<ClanLevelRef>().Max(c => c.level);
            return GetClanLevelRefs()[maxLevel];
        }
        
        /// <summary>
        /// Walks levels from startingLevel up to the maximum and returns the last one whose xp_req
        /// is at most xp. Example with xp_req 0, 100, 300 for levels 1 to 3: xp 150 stops at level
        /// 3 (300 &gt; 150) and returns level 2. Every level in that range must exist in the
        /// dictionary, or the indexer throws.
        /// </summary>
        public ClanLevelRef FindClanLevelByXp(long xp, int startingLevel = 1)
        {
            ClanLevelRef lastClanLevel = null;
            ClanLevelRef currentClanLevel = null;
            var maxLevel = GetMaxLevelRef().level;

            var clanRefs = GetClanLevelRefs();
            for (var i = startingLevel; i <= maxLevel; i++)
            {
                currentClanLevel = clanRefs[i];
                
                if (currentClanLevel.xp_req > xp)
                {
                    // Null here means even the first checked level needs more XP than given.
                    return lastClanLevel;
                }
                
                lastClanLevel = currentClanLevel;
            }

            // XP at or beyond the top requirement returns the maximum level.
            return currentClanLevel;
        }

        private void AddClanXP(long xpToAdd)
        {
            if (!IsInClan())
            {
                return;
            }

            // Negative results are clamped to 0, so removing XP cannot push the clan below zero.
            var newXp = state.exp + xpToAdd;
            newXp = newXp >= 0 ? newXp : 0;

            var expectedClanLevel = FindClanLevelByXp(newXp);
            
            // At the maximum level the XP is capped at that level's requirement. Example: max
            // level needs 300 and the clan has 280; adding 50 gives 330, which is stored as 300.
            if (newXp > expectedClanLevel.xp_req && expectedClanLevel.level == GetMaxLevelRef().level)
            {
                newXp = expectedClanLevel.xp_req;
            }

            state.exp = newXp;
        }

        public int GetClanMaxBridgesCount()
        {
            var clanLevel = GetClanLevelRef();
            // A clan with no level, or no clan, allows no bridges.
            return clanLevel == null ? 0 : clanLevel.maxBridgesCount;
        }

        // ---------------------------------------
        // Clan Contributions Section
        //

        private ClanContributionSettingsRef GetCurrentContributionSettings()
        {
            // Settings are chosen by the player's rounded base tier; when no reference matches
            // that tier the result is null.
            int roundedBaseTier = InventoryUtils.GetBaseTier(_playRules.reference, _playRules.gameState.Inventory);

            var contributionSettings = _playRules.reference.GetAll<ClanContributionSettingsRef>()
                    .Find(ccs => ccs.roundedBaseTier == roundedBaseTier);
                
            return contributionSettings;
        }

        public long GetCurrentContributionDailyLimit()
        {
            var settings = GetCurrentContributionSettings();
            // Dereferences the settings, so a tier with no settings reference cannot be handled
            // here.
            return settings.dailyCXPLimit;
        }

        private ContributionResult.ResultType CanContributeCXP(ClanContributionSettingsRef contributionSettings, long amount)
        {       
            // Checks run in order: non-positive amount, clan already at max level, then the daily
            // limits.
            if (amount <= 0)
            {
                return ContributionResult.ResultType.ZeroCXP;
            }

            if (GetClanLevel() == GetMaxLevelRef().level)
            {
                return ContributionResult.ResultType.MaximumLevelReached;
            }

            // Has player already contributed today
            if (_playRules.gameState.lastContributionTime.Date == Env.serverTime.UtcNow.Date &&
                _playRules.gameState.contributedToday + amount > contributionSettings.dailyCXPLimit)
            {
                // Example: limit 1000 with 800 already given today; 300 more makes 1100, so it is
                // rejected. On a new day the stored count is ignored.
                return ContributionResult.ResultType.ExceedsDailyLimit;
            }
            
            // Will contribution exceed daily limit
            if (amount > contributionSettings.dailyCXPLimit)
            {
                // Covers the first contribution of a day, where the stored count is stale: 1200
                // against a 1000 limit is still rejected.
                return ContributionResult.ResultType.ExceedsDailyLimit;
            }

            return ContributionResult.ResultType.Ok;
        }

        /// <summary>
        /// Credits clan XP for a contribution while keeping the player's daily total at or below
        /// the limit. The credited amount can be smaller than asked, but it never exceeds the room
        /// left under the limit.
        /// </summary>
        private void ContributeCXP(ClanContributionSettingsRef contributionSettings, long amount)
        {
            //if already gone over a new day, count will be 0. otherwise can never be above limit
            if (_playRules.gameState.lastContributionTime.Date != Env.serverTime.UtcNow.Date)
            {
                // On a new day both the contributed total and the number of paid limit resets
                // start again from zero.
                _playRules.gameState.contributedToday = 0;
                _playRules.gameState.dailyLimitResetsCount = 0;
            }
            //if already at limit, then nothing happen
            if (_playRules.gameState.contributedToday == contributionSettings.dailyCXPLimit)
            {
                // Returns before the timestamp or personal contribution are touched.
                return;
            }

            //amount is not reduced by daily limit
            long amountForClan = amount;
            //check count after contribution
            long sumCXP = _playRules.gameState.contributedToday + amount;

            //in normal ups, everything is given as they are still below limit
            if (sumCXP <= contributionSettings.dailyCXPLimit)
            {
                AddClanXP(amountForClan);
                _playRules.gameState.contributedToday += amountForClan;
            }
            else
            {
                // Only the room left under the limit is credited. Example: limit 1000, 800 given,
                // 300 offered gives sum 1100, so 300 - 100 = 200 is credited and the total becomes
                // 1000.
                amountForClan = amount - (sumCXP - contributionSettings.dailyCXPLimit);
                AddClanXP(amountForClan);
                _playRules.gameState.contributedToday = contributionSettings.dailyCXPLimit;
            }
            //time stamp to current time
            _playRules.gameState.lastContributionTime = Env.serverTime.UtcNow;

            // The personal record receives the trimmed amount actually credited to the clan.
            UpdatePersonalContribution(amountForClan);
        }
        
        protected virtual void UpdatePersonalContribution(long xp)
        {
            // Personal contribution is kept by the personal rules reached through play rules.
            _playRules.GetPersonalRules().AddPersonalContributionXP(xp);
        }
        
        public long CalculateClanXPFromDroneWeapon(ClanContributionDroneWeaponData droneWeapon)
        {
            return CalculateClanXPFromDroneWeapon(GetCurrentContributionSettings(), droneWeapon);
        }

        public long CalculateClanXPFromDroneWeapon(ClanContributionSettingsRef contributionSettings, ClanContributionDroneWeaponData droneWeapon)
        {
            var weaponRef = _playRules.reference.Get<SupportDroneWeaponRef>(droneWeapon.id);
            long xp = _playRules.gameState.Inventory.GetSupportDroneWeaponXp(droneWeapon.inventoryIndex);
            SupportDroneWeaponLevelRef level = _playRules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weaponRef, xp);
            // The weapon's level comes from its current XP in the inventory slot; value times
            // count times rate is truncated to a whole number per weapon.
            long cxpFromWeapon = (long)(level.fusion_value_for_drone_weapon * droneWeapon.count * contributionSettings.droneWeaponXPRate);
            
            return cxpFromWeapon;
        }
        
        public double CalculateClanXPFracFromDroneWeapon(ClanContributionSettingsRef contributionSettings, ClanContributionDroneWeaponData droneWeapon)
        {
            var weaponRef = _playRules.reference.Get<SupportDroneWeaponRef>(droneWeapon.id);
            long xp = _playRules.gameState.Inventory.GetSupportDroneWeaponXp(droneWeapon.inventoryIndex);
            SupportDroneWeaponLevelRef level = _playRules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weaponRef, xp);
            // Same formula without truncation, so callers can sum fractions before rounding.
            double cxpFromWeaponWithFrac = level.fusion_value_for_drone_weapon * droneWeapon.count * contributionSettings.droneWeaponXPRate;
            
            return cxpFromWeaponWithFrac;
        }
       
        public long CalculateClanXPFromDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons)
        {
            return CalculateClanXPFromDroneWeapons(GetCurrentContributionSettings(), droneWeapons);
        }

        public long CalculateClanXPFromDroneWeapons(ClanContributionSettingsRef contributionSettings, List<ClanContributionDroneWeaponData> droneWeapons)
        {
            // A zero rate means drone weapons give no clan XP at all.
            if (contributionSettings.droneWeaponXPRate == 0)
            {
                return 0;
            }
            
            double cxpFromWeaponWithfrac = 0;
            for (var i = 0; i < droneWeapons.Count; i++)
            {
                cxpFromWeaponWithfrac+= CalculateClanXPFracFromDroneWeapon(contributionSettings, droneWeapons[i]);
            }

            // Summing fractions first loses less: two weapons worth 2.6 each give 5.2, truncated
            // to 5, where truncating each first would give 4.
            return (long)cxpFromWeaponWithfrac;
        }
        
        public ContributionResult.ResultType GetDroneWeaponsContributionAvailability(List<ClanContributionDroneWeaponData> droneWeapons)
        {
            if (!IsInClan())
            {
                return ContributionResult.ResultType.NoClan;
            }
            
            // Has player enough support drone weapons in inventory
            int i;
            for (i = 0; i < droneWeapons.Count; i++)
            {
                var inventoryCount = _playRules.gameState.Inventory.GetSupportDroneWeaponCount(droneWeapons[i].inventoryIndex);
                var isEquippedBySelectedLoadout = _playRules.gameState.Inventory.IsSupportDroneWeaponEquipped(droneWeapons[i].inventoryIndex);
                // The player must hold at least the offered count in that inventory slot.
                if (inventoryCount < droneWeapons[i].count)
                {
                    return ContributionResult.ResultType.InsufficientResources;
                }
                
                // An equipped weapon may be contributed only if a copy stays behind: holding 3 and
                // offering 3 is refused, offering 2 is allowed.
                if (isEquippedBySelectedLoadout && inventoryCount == droneWeapons[i].count)
                {
                    return ContributionResult.ResultType.DroneWeaponIsEquipped;
                }
            }
            
            var contributionSettings = GetCurrentContributionSettings();
            long cxpToAdd = CalculateClanXPFromDroneWeapons(contributionSettings, droneWeapons);
                      
            // After the inventory checks, the computed clan XP goes through the same limits as
            // currency contributions.
            return CanContributeCXP(contributionSettings, cxpToAdd);
        }

        public virtual void ContributeDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons)
        {
            if (!IsInClan())
            {
                return;
            }

            var contributionSettings = GetCurrentContributionSettings();
            // Clan XP is computed and credited before removal, because the calculation reads each
            // weapon's XP from its inventory slot.
            ContributeCXP(contributionSettings, CalculateClanXPFromDroneWeapons(contributionSettings, droneWeapons));
            
            for (int i = 0; i < droneWeapons.Count; i++)
            {
                // Weapons are removed in the requested counts whatever amount ContributeCXP
                // actually credited.
                _playRules.gameState.Inventory.RemoveSupportDroneWeapon(droneWeapons[i].inventoryIndex, droneWeapons[i].count);
            }
        }

        public long CalculateCurrencyFromClanXP(CountableItemType currencyType, long cxpAmount)
        {
            return CalculateCurrencyFromClanXP(GetCurrentContributionSettings(), currencyType, cxpAmount);
        }

        public long CalculateCurrencyFromClanXP(ClanContributionSettingsRef contributionSettings, CountableItemType currencyType, long cxpAmount)
        {
            switch (currencyType)
            {
                case CountableItemType.hc:
                    if (contributionSettings.hcRate == 0)
                    {
                        return 0;
                    }
                    // Cost rounds up: 7 clan XP at rate 0.5 is 3.5, charged as 4.
                    return (long)Math.Ceiling(cxpAmount * contributionSettings.hcRate);
                case CountableItemType.tc:
                    if (contributionSettings.tcRate == 0)
                    {
                        return 0;
                    }
                    return (long)Math.Ceiling(cxpAmount * contributionSettings.tcRate);
                case CountableItemType.sc:
                    if (contributionSettings.scRate == 0)
                    {
                        return 0;
                    }
                    return (long)Math.Ceiling(cxpAmount * contributionSettings.scRate);
                case CountableItemType.fc:
                    if (contributionSettings.fcRate == 0)
                    {
                        return 0;
                    }
                    return (long)Math.Ceiling(cxpAmount * contributionSettings.fcRate);
            }
            
            // Currency types outside the four listed ones convert to 0.
            return 0;
        }
        
        public long CalculateClanXPFromCurrency(CountableItemType currencyType, int amount)
        {
            return CalculateClanXPFromCurrency(GetCurrentContributionSettings(), currencyType, amount);
        }

        public long CalculateClanXPFromCurrency(ClanContributionSettingsRef contributionSettings, CountableItemType currencyType, int amount)
        {
            switch (currencyType)
            {
                case CountableItemType.hc:
                    if (contributionSettings.hcRate == 0)
                    {
                        return 0;
                    }
                    // Reverse conversion truncates: 5 currency at rate 0.5 gives 10 clan XP, and 3
                    // at rate 2 gives 1.
                    return (long)(amount / contributionSettings.hcRate);
                case CountableItemType.tc:
                    if (contributionSettings.tcRate == 0)
                    {
                        return 0;
                    }
                    return (long)(amount / contributionSettings.tcRate);
                case CountableItemType.sc:
                    if (contributionSettings.scRate == 0)
                    {
                        return 0;
                    }
                    return (long)(amount / contributionSettings.scRate);
                case CountableItemType.fc:
                    if (contributionSettings.fcRate == 0)
                    {
                        return 0;
                    }
                    return (long)(amount / contributionSettings.fcRate);
            }
            return 0;
        }

        public ContributionResult.ResultType GetCurrencyContributionAvailability(CountableItemType currencyType, long cxpToGain)
        {
            if (!IsInClan())
            {
                return ContributionResult.ResultType.NoClan;
            }

            // Has player enough currency to give
            long amount = CalculateCurrencyFromClanXP(currencyType, cxpToGain);
            // A non-zero lack means the player cannot pay the converted cost.
            if (_playRules.GetLackOfCurrency(currencyType, amount) != 0)
            {
                return ContributionResult.ResultType.InsufficientResources;
            }
            
            var contributionSettings = GetCurrentContributionSettings();
            // The affordability check comes before the daily limit and max level checks.
            return CanContributeCXP(contributionSettings, cxpToGain);
        }
        
        public virtual void ContributeCurrency(CountableItemType currencyType, long cxpToGain)
        {
            if (!IsInClan())
            {
                return;
            }

            var contributionSettings = GetCurrentContributionSettings();
            // Currency is charged afterwards on the requested cxpToGain, even when ContributeCXP
            // credits less because of the daily cap.
            ContributeCXP(contributionSettings, cxpToGain);
            
            long amount = CalculateCurrencyFromClanXP(currencyType, cxpToGain);
            _playRules.ConsumeCurrency(currencyType, amount, false);
        }
        
        public int GetDailyLimitContributionResetPrice()
        {
            var resetPrices = RefUtils.GetListOfInt(_playRules.reference, "contribution_daily_limit_reset_prices");

            // Each paid reset moves to the next price, and the last entry repeats. Example: prices
            // 10, 20, 50 with 5 resets so far use index min(5, 2) = 2, price 50.
            int resetCount = Math.Min(_playRules.gameState.dailyLimitResetsCount, resetPrices.Count - 1);
            return resetPrices[resetCount];
        }

        public bool IsDailyLimitReached()
        {
            if (!IsInClan())
            {
                return false;
            }

            var contributionSettings = GetCurrentContributionSettings();
            
            // A total from an earlier day never counts as reaching the limit.
            if (_playRules.gameState.lastContributionTime.Date == Env.serverTime.UtcNow.Date &&
                _playRules.gameState.contributedToday >= contributionSettings.dailyCXPLimit)
            {
                return true;
            }
            
            return false;
        }
        
        public long GetContributedToday()
        {
            if(!IsInClan())
            {
                return 0;
            }
            
            // A stored total from an earlier day reads as 0.
            return _playRules.gameState.lastContributionTime.Date == Env.serverTime.UtcNow.Date ? _playRules.gameState.contributedToday : 0;
        }

        public bool CanResetContributionDailyLimit()
        {
            if (!IsDailyLimitReached())
            {
                return false;
            }

            // The reset is allowed only when the limit is reached and the hc price can be paid.
            if (_playRules.GetLackOfCurrency(CountableItemType.hc, GetDailyLimitContributionResetPrice()) != 0)
            {
                return false;
            }

            return true;
        }

        public virtual void ContributionDailyLimitReset()
        {
            int price = GetDailyLimitContributionResetPrice();
            _playRules.ConsumeCurrency(CountableItemType.hc, price, false);
            // Clears today's total but leaves lastContributionTime, so the reset counter stays
            // until ContributeCXP sees a new day.
            _playRules.gameState.contributedToday = 0;
            // Raises the next reset price through GetDailyLimitContributionResetPrice.
            _playRules.gameState.dailyLimitResetsCount++;
        }
        
        public void Cheat(ClanCheat cheat)
        {
            if (cheat.addClanXP != 0)
            {
                // Cheat XP goes through the normal clamp and cap and is also credited to personal
                // contribution, unlike the trimmed path in ContributeCXP.
                AddClanXP(cheat.addClanXP);
                UpdatePersonalContribution(cheat.addClanXP);
            }

            if (!string.IsNullOrEmpty(cheat.addCountableItem))
            {
                // Expects "id,count"; a missing second part or a non-numeric count throws.
                string[] itemToAdd = cheat.addCountableItem.Split(new [] { ',' });
                _clanInventoryRules.AddBoughtCountable(itemToAdd[0], int.Parse(itemToAdd[1]), EventSource.Cheat);
            }

            if (cheat.resetConsumables && state != null && state.clanInventory != null)
            {
                // Clears countables and base maps, then restores the default map field, the same
                // seeding CreateClan applies.
                state.clanInventory.ClearCountable();
                state.clanInventory.SetBaseMaps(new List<string>());
                ClanMapUtils.SetDefaultField( state.clanInventory, _playRules.reference);
            }
        }


    }
}
