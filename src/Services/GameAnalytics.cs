/*
 * Collects gameplay, economy, ad, social, clan-war and content-download events, attaches shared
 * context data, and passes each one to a list of analytic senders and to a static Kontagent call.
 * Each public event method builds one key/value dictionary by combining data groups with Merge,
 * where the first occurrence of a key wins. The method then calls LogEvent with the category
 * strings st1/st2/st3, a name, an optional value and an optional level. LogEvent holds events in
 * _cachedEvents until every enabled sender reports inited and throttling reports wasInited; Update
 * replays the cache once that state becomes true. The ad methods share _currentCVAOffer and the ad
 * GUID fields, and they store GUIDs in Calculator so that later ECO source events can carry an
 * ad_guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor;
using zenmetor.Gluon;
using Analytics;
using ACS.Utils;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Rules;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Kommon.Logging;
using Zenmetor.Plugins.AStats;
using Zenmetor.ZenmetorAnalytic.Facebook;
using Zenmetor.AssetBundles;

using Zenmetor.DynamicContentPipeline;

namespace Services
{
    /// <summary>
    /// A Service subclass whose StartUp, ShutDown, Update and OnApplicationPause overrides are
    /// called by the hosting service framework. Public fields expose helper analytics objects, and
    /// the rest of the class turns game actions into LogEvent calls.
    /// </summary>
    public class GameAnalytics : Service
    {
        /// <summary>
        /// A logger singleton registered under a fixed logger name; its constructor only assigns
        /// that name.
        /// </summary>
        public class LoggerGameAnalytic : LoggerSingleton<LoggerGameAnalytic>
        {
            public LoggerGameAnalytic()
            {
                SetLoggerName("GlobalLogger.GameAnalytic");
            }
        }
        /// <summary>
        /// A second logger singleton whose name sits one level below the GameAnalytic logger, under
        /// the "Tutorial" name.
        /// </summary>
        public class LoggerGameAnalyticTutorial : LoggerSingleton<LoggerGameAnalyticTutorial>
        {
            public LoggerGameAnalyticTutorial()
            {
                SetLoggerName("GlobalLogger.GameAnalytic.Tutorial");
            }
        }

        /// <summary>
        /// Gates LogEvent through CanSendEvent(st1, st2), and its wasInited flag is the last
        /// condition AllWasInited checks before events stop being cached.
        /// </summary>
        public AnalyticThrottling throttling = new AnalyticThrottling();
        /// <summary>
        /// Receives the StartUp, ShutDown and Update calls forwarded from this service's own
        /// lifecycle overrides.
        /// </summary>
        public MemTrackAnalytics memTrack = new MemTrackAnalytics();
        public CKTVAnalytics cktv = new CKTVAnalytics();
        public TutorialAnalytics tutorial = new TutorialAnalytics();
        /// <summary>
        /// Provides the DL data group (GetDataGroupDL) that most merge helpers include.
        /// </summary>
        public DeepLinkingAnalytics deepLinking = new DeepLinkingAnalytics();
        public ChatAnalytics chatAnalytics = new ChatAnalytics();
        public ClanAnalytics clanAnalytics = new ClanAnalytics();

        /// <summary>
        /// The CVA offer behind the ad flow in progress. AD__AD_WINDOW sets it;
        /// AD__AD_CLICKED(partner, type), Clear_CVA_AD and RegisterEndWatchingVideo reset it to
        /// null. While it is set, it overrides the displayed ad type and decides where the watch
        /// GUID is recorded.
        /// </summary>
        CVAOfferRef _currentCVAOffer = null;
        /// <summary>
        /// Limits FIRST_GAMEPLAY to one event for the lifetime of this instance.
        /// </summary>
        bool _firstGamePlayEventSent = false;
        /// <summary>
        /// True while a leaderboard request from UpdateLeaderboards is outstanding. Any further
        /// request made in that window is dropped.
        /// </summary>
        bool _leaderboardInSync = false;
        /// <summary>
        /// Holds the AllWasInited result from the last Update that had cached events. Update
        /// flushes the cache only when this value changes from false to true.
        /// </summary>
        bool _allSendersWasInited = false;

        /// <summary>
        /// Stays null until TryAddSenders runs. AllWasInited treats null as not ready, so every
        /// LogEvent is cached until the list exists.
        /// </summary>
        List<IAnalyticSender> _senders = null;

        /// <summary>
        /// Keys are exact runtime types of a store item's item, looked up with GetType(), so a
        /// subclass of a listed type falls back to the store item's category id. ClanWarFieldRef
        /// and ClanCraftPartRef both report "MAP".
        /// </summary>
        private Dictionary<Type, string> _categoriesSpecialAnalyticNames = new Dictionary<Type, string>
        {
            {typeof(ChallengeRefillRef), "CHALLENGE"},          
            {typeof(MysteryBoxRef), "MB"},          
            {typeof(MysteryBoxFreeSpinRef), "MB_FREE"},          
            {typeof(ClanWarFieldRef), "MAP"},          
            {typeof(ClanCraftPartRef), "MAP"},          
            {typeof(TrapRef), "TRAP"},          
        };

        /// <summary>
        /// The GUID for the current PLAYHAVEN display. AD__AD_CLICKED_VGP reads it into the click
        /// event and then clears it.
        /// </summary>
        string _vgpGUID = string.Empty;
        /// <summary>
        /// The GUID that ties one video ad's window, click, display and watch records together. A
        /// new value is drawn per window or partner click, and it is cleared when watching ends.
        /// </summary>
        string _videoAdsGUID = string.Empty;

        #region Helpers
        public string iapAnalyticPrefix
        {
            get
            {
                // Read from the play reference data on every access; nothing is cached.
                return RefUtils.GetString(Env.play.reference, "iap_analytic_prefix");
            }
        }        
        #endregion

        #region Lifecycle
        public override void StartUp()
        {
            // Sets up Calculator's session parameters before any external callbacks are installed
            // below.
            base.StartUp();

            memTrack.StartUp();
            Calculator.ResetSessionParameters();

            // Lets dynamic content send analytics through this service. The delegate's sixth
            // argument becomes LogEvent's value and the fifth becomes its level. Because Merge
            // keeps first values, keys already in the incoming dictionary win over the AB group
            // keys.
            DynamicContent.OnAnalyticSender = (name, st1, st2, st3, l, v, d) => {
                Dictionary<string, string> mergedData = Merge(d, GetDataGroupAB());
                LogEvent(st1, st2, st3, name, v, l, mergedData);
            };

            // Same forwarding as above for the A/B testing resolver's fallback logger, with the
            // same argument mapping and the same key priority.
            Zenmetor.ABTesting.GluonABTestingResolver.regularLogEventFallback = (name, st1, st2, st3, l, v, d) => {
                Dictionary<string, string> mergedData = Merge(d, GetDataGroupAB());
                LogEvent(st1, st2, st3, name, v, l, mergedData);
            };
        }

        public override void ShutDown()
        {
            base.ShutDown();
            memTrack.ShutDown();
        }

        /// <summary>
        /// Forwards the frame tick to memTrack, then checks whether cached events can be flushed.
        /// While the cache is empty, the method returns early and the stored init state is left
        /// unchanged.
        /// </summary>
        public override void Update()
        {
            base.Update();
            memTrack.Update();

            if (_cachedEvents.Count == 0)
            {
                return;
            }

            // Example: events are cached while senders load. On the first frame where every
            // enabled sender and throttling report inited, all is true and the stored flag is
            // still false, so the cache is replayed. On later frames the flag is already true.
            bool all = AllWasInited();

            if (all && !_allSendersWasInited)
            {
                SendCachedEvents();
            }

            // Stored only on frames that reached this point. If senders drop back to not inited
            // while events are cached, the flag becomes false again, and the next transition to
            // true flushes once more.
            _allSendersWasInited = all;
        }

        public override void OnApplicationPause(bool pause)
        {
            // Acts only when the app resumes, not when it pauses, and only after the play state
            // has loaded, so player info is sent on return to the foreground.
            if (pause || !Env.flags.Has(EnvFlags.PlayStateLoaded))
            {
                return;
            }

            APP__GAME_PLAYER_INFO();
        }
        #endregion

        #region Gluon

        public string GetDeviceAnalyticId()
        {
            // Takes the device id from the first sender only; with no sender list, or an empty
            // one, the result is an empty string.
            return _senders == null || _senders.Count <= 0 ? string.Empty : _senders[0].GetDeviceId();
        }

        /// <summary>
        /// Logs a fresh GAME_PLAYER_INFO event whenever a play state is assigned.
        /// </summary>
        public void AssignPlaystate(GameState state)
        {
            APP__GAME_PLAYER_INFO();
        }

        /// <summary>
        /// Serialized by LitJson's mapper, which writes the public fields under their own names as
        /// JSON keys.
        /// </summary>
        class CustomIdJson
        {
            public string playerId;
            public string analyticDeviceId;
            public string analyticGameName;
        }
        
        /// <summary>
        /// Without analytics ids, the JSON is built by string concatenation, so player id "p1"
        /// yields {"playerId":"p1"}. With analytics ids, a CustomIdJson holding the player id, the
        /// first sender's device id and the game code is serialized instead.
        /// </summary>
        public string GetIdForPartnerSDK( bool includeAnalyticsId )
        {
            if (!includeAnalyticsId)
            {
                return "{\"playerId\":\"" + Gluon.Instance.playerInfo.playerId + "\"}";
            }

            CustomIdJson j = new CustomIdJson();

            j.playerId = Gluon.Instance.playerInfo.playerId;
            j.analyticDeviceId = GetDeviceAnalyticId();
            j.analyticGameName = Env.ids.gameCode;
            return LitJson.JsonMapper.ToJson(j);
        }
        #endregion
        
        #region Calculator
        /// <summary>
        /// The methods in this region forward gameplay counters to the static Calculator, which
        /// keeps session statistics for later data groups.
        /// </summary>
        public void OnCountableConsumed(CountableItemType type)
        {
            Calculator.OnCountableConsumed(type);
        }
        public void OnArmorDamaged()
        {
            Calculator.OnArmorDamaged();
        }

        public void OnPlayerReceivedDamage(string enemy, float damage)
        {
            Calculator.OnPlayerReceivedDamage(enemy, damage);
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            Calculator.OnObjectiveResult(result);
        }

        /// <summary>
        /// Compares the war id Calculator tracks with the id generated from the current clan state
        /// and server time. It closes the old war and opens the new one, each through an
        /// asynchronous leaderboard fetch whose callback calls this method again. After
        /// StartClanWar, the stored id matches the generated one, so the repeated call stops at the
        /// equality check.
        /// </summary>
        public void OnWarStateUpdated()
        {
            // Refreshes the leaderboard event list first so the ClanWarsSeasonEvent lookup further
            // down sees current events.
            Env.leaderboards.UpdateCurrentEvents();

            string aWarId = Calculator.GetClanWarId();
            string currentWarId = Calculator.GenerateClanWarId(Env.clan.rules.state, Env.serverTime.UtcNow);

            // No war transition: both ids match, including when both are empty, so there is
            // nothing to log or fetch.
            if (aWarId.Equals(currentWarId))
            {
                return;
            }

            // A war was being tracked and is no longer current, so it must be closed before a new
            // one can start.
            if (!string.IsNullOrEmpty(aWarId))
            {
                string aClanId = Calculator.CreateClanId(Env.clan.rules.state);
                string myClanIdOnWar = Calculator.GetMyClanIdOnWar();

                // The end event and trophy fetch happen only when the clan now in state is the
                // clan recorded for that war. When the clans differ, the war is finished without a
                // WAR_ENDED event.
                if (aClanId.Equals(myClanIdOnWar))
                {
                    string leagueWarId = Calculator.GetClanWarLeague();
                    // With a league id, final trophies are fetched before WAR_ENDED is logged.
                    // Without one, WAR_ENDED is logged at once with whatever trophy values
                    // Calculator already holds.
                    if (!string.IsNullOrEmpty(leagueWarId))
                    {
                        string myClanName = Env.clan.rules.state.name;
                        string oppClanName = Calculator.GetClanWarOppClanName();
                        List<string> clans = new List<string>();

                        clans.Add(myClanName);
                        clans.Add(oppClanName);

                        // On success, the method records both clans' trophies, logs the end and
                        // finishes the war, then calls itself again so the start branch runs
                        // against the updated Calculator state. On failure, it skips finishing and
                        // the repeated call makes the same comparison again.
                        UpdateLeaderboards(leagueWarId, clans, (resp) => {
                            if (resp.succeeded)
                            {
                                for (int i = 0; i < resp.response.entries.Count; i++)
                                {
                                    RankedLeaderboardEntry entry = resp.response.entries[i];

                                    // Entries are matched by ownerId against clan names. An entry
                                    // that matches neither name is ignored.
                                    if (myClanName.Equals(entry.ownerId))
                                    {
                                        long val = entry.value;
                                        Calculator.SetClanSeasonTrophies(val.ToString());
                                    }
                                    else if (oppClanName.Equals(entry.ownerId))
                                    {
                                        Calculator.SetClanWarOppTrophies(entry.value.ToString());
                                    }
                                }

                                AW__WAR_ENDED();
                                Calculator.FinishClanWar();
                            }
                            OnWarStateUpdated();
                        });
                        // Returns so that the start branch below waits for the callback; running
                        // it now would start the next war before the old one is closed.
                        return;
                    }
                    else
                    {
                        AW__WAR_ENDED();
                    }
                }

                // Reached when the clans differ or no league id exists. The war is finished here,
                // and execution continues into the start check in the same call.
                Calculator.FinishClanWar();
            }

            // A new war is current: fetch both clans' season trophies, then record the start.
            if (!string.IsNullOrEmpty(currentWarId))
            {
                string myClanName = Env.clan.rules.state.name;
                // Without a war object, the opponent name is empty, so only the own clan's entry
                // can match.
                string oppClanName = Env.clan.rules.state.war == null ? string.Empty : Env.clan.rules.state.war.enemyClanId;
                List<string> clans = new List<string>();

                clans.Add(myClanName);
                clans.Add(oppClanName);

                UpdateLeaderboards(Env.leaderboards.GetCurrentEventZenmetorOnName(EventType.ClanWarsSeasonEvent), clans, (resp) => {
                    if (resp.succeeded)
                    {
                        // Both values are reset to the literal text "null" first, so a clan
                        // missing from the response reports "null" instead of a value left from
                        // the previous war.
                        Calculator.SetClanSeasonTrophies("null");
                        Calculator.SetClanWarOppTrophies("null");

                        for (int i = 0; i < resp.response.entries.Count; i++)
                        {
                            RankedLeaderboardEntry entry = resp.response.entries[i];

                            if (myClanName.Equals(entry.ownerId))
                            {
                                long val = entry.value;
                                Calculator.SetClanSeasonTrophies(val.ToString());
                            }
                            else if (oppClanName.Equals(entry.ownerId))
                            {
                                Calculator.SetClanWarOppTrophies(entry.value.ToString());
                            }
                        }

                        // The war is registered in Calculator before WAR_STARTED is logged. The
                        // repeated call that follows then finds matching ids and stops.
                        Calculator.StartClanWar(currentWarId);
                        AW__WAR_STARTED();
                    }
                    OnWarStateUpdated();
                });
                return;
            }

            // Reached only when no transition needs a fetch; lets Calculator check and update its
            // clan war counters from the current clan state.
            Calculator.CheckClanWarCounters(Env.clan.rules.state);
            Calculator.UpdateClanWarsCounter(Env.clan.rules.state);
        }

        /// <summary>
        /// Creates the sender list on its first call, then hands every sender the environment
        /// result so it can load its settings. It can run again later to reload configs into the
        /// same senders.
        /// </summary>
        public void UpdateAnalyticState( DCPGetEnvironment.Result result )
        {
            TryAddSenders();
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; ++i)
                {
                    _senders[i].LoadFromConfigs(result);
                }
            }
        }

        /// <summary>
        /// Has no effect until the sender list exists.
        /// </summary>
        public void SetZenmetorOnUserId(string userId)
        {
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; ++i)
                {
                    _senders[i].SetZenmetorOnUserId(userId);
                }
            }
        }

        /// <summary>
        /// Joins each sender's id text with no separator; returns an empty string when there are no
        /// senders.
        /// </summary>
        public string GetIdsInfo()
        {
            string info = string.Empty;
            if (_senders != null)
            {
                for (int i = 0; i < _senders.Count; ++i)
                {
                    info += _senders[i].GetIds();
                }
            }
            return info;
        }
        #endregion

        #region IAP
        /// <summary>
        /// The name is the current screen and no value is given. The IAP data group is built from
        /// the same context as the purchase events.
        /// </summary>
        public void IAPS__ADD_CURRENCY_BTN_CLICKED(IAPContext context)
        {
            LogEvent(
                    "IAP",
                    "IAP_ADD_CURRENCY_CLICKED",
                    string.Empty,
                    Calculator.CurrentScreen(),
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForIAPEvents(context));
        }

        public void IAPS__PURCHASE_CLICKED(IAPContext context)
        {
            // Purchase-flow events and revenue tracking return early on jailbroken devices; the
            // add-currency click above does not.
            if (Integrity.IsJailbroken())
            {
                return;
            }

            LogEvent(
                    "IAP",
                    "IAP_PURCHASE_CLICKED",
                    string.Empty,
                    Calculator.IAPPack(context),
                    Calculator.IAPCost(context),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForIAPEvents(context));
        }

        public void IAPS__PURCHASE_CANCELED(IAPContext context)
        {
            if (Integrity.IsJailbroken())
            {
                return;
            }

            LogEvent(
                    "IAP",
                    "IAP_CANCEL_CLICKED",
                    string.Empty,
                    Calculator.IAPPack(context),
                    Calculator.IAPCost(context),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForIAPEvents(context));
        }

        public void IAPS__PURCHASE_FAILED(IAPContext context)
        {
            if (Integrity.IsJailbroken())
            {
                return;
            }

            // The flag is set on the shared context before the data merge, and the merge receives
            // that same context object.
            context.failed = true;

            LogEvent(
                    "IAP",
                    "IAP_FAIL",
                    string.Empty,
                    Calculator.IAPPack(context),
                    Calculator.IAPCost(context),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForIAPEvents(context));
        }

        /// <summary>
        /// Group order sets priority, because Merge keeps the first value for a duplicate key:
        /// player-state keys (PLST) override every later group, and the IAP group overrides only
        /// those after it.
        /// </summary>
        Dictionary<string, string> MergeDataForIAPEvents(IAPContext context)
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupIAP(context, true),
                         GetDataGroupBDS(false),
                         GetDataGroupCPLST(false),
                         GetDataGroupCUW(false),
                         GetDataGroupPVP(false),
                         GetDataGroupWUS(),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }
        #endregion

        #region ECO
        public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource)
        {
            // The shortest overload; it passes no override and no purchased or main item, so item
            // id and category come from the store item alone.
            ECO__ITEM_SOURCE(storeItemRef, eventSource, null, null, null);
        }

        public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride, EntityRef purchaisedItemRef = null, EntityRef mainItemRef = null)
        {
            // Builds the economy context from the store item, where a given purchased item
            // replaces the store item's own item, and the category follows the special type map.
            ECO__ITEM_SOURCE(CreateContextFrom(storeItemRef, purchaisedItemRef, mainItemRef), eventSource, sourceOverride);
        }

        // it's like source of item: shop, CVA, challenges, mission rewards
        public void ECO__ITEM_SOURCE(EconomyContext context, EventSource eventSource)
        {
            ECO__ITEM_SOURCE(context, eventSource, null);
        }

        public void ECO__ITEM_SOURCE(EconomyContext context, EventSource eventSource, string sourceOverride)
        {
            // Called before the name is read; it may change context.sourceName to "VIDEOADS" and
            // uses up the stored ad GUID.
            Dictionary<string, string> data = get_ECO__ITEM_SOURCE_data_and_modify_context(context);

            string itemName = Calculator.GetItemName(context);
            // Prefers Calculator's display name and falls back to the raw item id. Amounts above
            // int range are clamped, so 3,000,000,000 is reported as 2147483647.
            LogItemSourceEvent(
                   string.IsNullOrEmpty(itemName) ? context.itemId : itemName,
                   (int)(context.itemAmount <= int.MaxValue ? context.itemAmount : int.MaxValue), // better use long before all adjust
                   data,
                   eventSource,
                   sourceOverride);
        }

        public void ECO__SUPPORT_DRONE_ITEM_SOURCE()
        {
            // The drone id comes from inventory, not from a parameter, so this must run after the
            // drone has been added.
            string droneId = Env.play.rules.gameState.Inventory.GetSupportDrone().Id;
            StoreItemRef storeItemRef = Env.play.rules.GetStoreItemOf(droneId);

            EconomyContext c = new EconomyContext();
            c.storeItemRef = storeItemRef;
            c.purchasedItemRef = storeItemRef.item;
            c.itemId = storeItemRef.item.id;
            c.itemCategoryId = storeItemRef.Get_category_id();
            c.itemAmount = storeItemRef.Get_amount();
            // The merge builds the standard economy keys, and the assignments below then overwrite
            // item, category, amount, unique id and level with fixed support-drone values.
            Dictionary<string, string> d = get_ECO__ITEM_SOURCE_data_and_modify_context(c);
            d["item"] = "support_drone";
            d["item_category"] = "DRONE";
            d["amt"] = "1";
            // Reuses the sink GUID stored under the drone id, so this source event carries the
            // same unique id as the purchase that produced it.
            d["unique_id"] = Calculator.GetSINK_GUID(droneId);
            d["item_lvl"] = "1";

            LogItemSourceEvent("support_drone", 1, d, EventSource.Game, null);
        }

        /// <summary>
        /// Forces the category to "CHALLENGE" whatever the store item's category is, then follows
        /// the normal item-source path.
        /// </summary>
        public void ECO__CHALLENGES_ITEM_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride = null)
        {
            EconomyContext context = new EconomyContext();
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.itemId = storeItemRef.item.id;
            context.itemCategoryId = "CHALLENGE";
            context.itemAmount = storeItemRef.Get_amount();

            ECO__ITEM_SOURCE(context, eventSource, sourceOverride);
        }
        
        public void ECO__ITEM_DRONE_WEAPON_SOURCE(StoreItemRef storeItemRef, EventSource eventSource, string sourceOverride)
        {
            // Takes the inventory index of the last weapon in the list, which is the entry this
            // event describes. A store item "gun" with index 3 becomes item id "gun_3".
            List<SupportDroneWeaponData64> weaponDatas = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
            int index = weaponDatas[weaponDatas.Count - 1].Inventory_index;
            string itemId = storeItemRef.item.id + "_" + index;

            EconomyContext context = new EconomyContext();
            context.storeItemRef = storeItemRef;
            context.purchasedItemRef = storeItemRef.item;
            context.itemId = itemId;
            context.itemCategoryId = storeItemRef.Get_category_id();
            context.itemAmount = storeItemRef.Get_amount();
            Dictionary<string, string> data = get_ECO__ITEM_SOURCE_data_and_modify_context(context);
            // Fixed starting values written after the merge, so they replace whatever the economy
            // group produced for these keys.
            data["item_xp"] = "0";
            data["item_lvl"] = "1";

            LogItemSourceEvent(itemId, 1, data, eventSource, sourceOverride);
        }

        /// <summary>
        /// Looks up an ad GUID stored under the store item's id and clears the GUID stored under
        /// the context's item id. When a GUID is found, the context's sourceName changes to
        /// "VIDEOADS", so callers must not reuse the context expecting the old value. The result is
        /// the economy merge for a received item, including ad_guid when one was found.
        /// </summary>
        Dictionary<string, string> get_ECO__ITEM_SOURCE_data_and_modify_context(EconomyContext context)
        {
            Calculator.ADContext adContext = new Calculator.ADContext();

            // With no store item, the GUID is empty and the video-ad source is not applied.
            adContext.ad_guid = null == context.storeItemRef ? string.Empty : Calculator.GetCVAOfferGUID(context.storeItemRef.id);
            // Clearing makes a GUID seeded by an ad conversion apply to one source event only. The
            // key is the item id, which can differ from the store item id read above.
            Calculator.SetCVAOfferGUID(context.itemId, string.Empty);

            if (!string.IsNullOrEmpty(adContext.ad_guid))
            {
                context.sourceName = "VIDEOADS";
            }

            return MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveItem);
        }

        void LogItemSourceEvent(string name, int value, Dictionary<string, string> context, EventSource eventSource, string sourceOverride)
        {
            // Fills source and source_type from the EventSource table first; a non-null override
            // then replaces source alone and leaves source_type as it is.
            UpdateContextWithSourceType(context, eventSource);
            if (sourceOverride != null)
            {
                context["source"] = sourceOverride;
            }

            LogEvent(
                "ECO",
                "ITEM_SOURCE",
                string.Empty,
                name,
                value,
                Calculator.GetLastPlayedMissionLevel(),
                context);
        }

        /// <summary>
        /// Each value is "source,source_type". For example, VIP yields source "TS" and source_type
        /// "REWARD". Entries written as "," set both keys to empty strings, and sources missing
        /// from the table leave any existing keys untouched.
        /// </summary>
        static Dictionary<EventSource, string> EventSources = new Dictionary<EventSource, string>
        {
            { EventSource.None, "," },
            { EventSource.IAP, "IAP,IAP" },
            { EventSource.Tutorial, "," },
            { EventSource.Game, "GAME,GAME" },
            { EventSource.Store, "STORE,STORE" },
            { EventSource.VIP, "TS,REWARD" },
            { EventSource.Bracket, "BR,REWARD" },
            { EventSource.PVP, "PVP,REWARD" },
            { EventSource.PVPBracket, "PVP_BR,REWARD" },
            { EventSource.CVA, "AD_COLONY,AD" },
            { EventSource.Craft, "FUSION,CRAFT" },
            { EventSource.MysteryBox, "MB,MB" },
            { EventSource.FbInvite, "FB_INVITE,SOCIAL" },
            { EventSource.FbLogin, "FB_LOGIN,SOCIAL" },
            { EventSource.PushNot, "PUSH,AD" },
            { EventSource.ClanWarSeason, "CW_SEASON,REWARD" },
            { EventSource.ClanWarBattle, "CW_BATTLE,REWARD" },
            { EventSource.ClanStore, "AW_STORE,STORE" },
            { EventSource.EndlessMode, "ENDLESS,REWARD" },
            { EventSource.Conversion, "HC_CONVERSION,CONVERSION" },
            { EventSource.Cheat, "CHEAT,CHEAT" },
            { EventSource.StealVault, "," },
            { EventSource.StealSupply, "," },
            { EventSource.RateMe, "RATEME,REWARD" },
        };

        static void UpdateContextWithSourceType(Dictionary<string, string> context, EventSource eventSource)
        {
            if (!EventSources.ContainsKey(eventSource))
            {
                return;
            }

            // A value with no comma would produce only one part and fail on sources[1]; every
            // entry in the table holds exactly one comma.
            string[] sources = EventSources[eventSource].Split(',');
            context["source"] = sources[0];
            context["source_type"] = sources[1];
        }

        /// <summary>
        /// The source name is the enum name, for example EventSource.CVA gives "CVA". An ad GUID
        /// stored under the currency name, such as "hc", is read and cleared, so it attaches to
        /// this acquisition only.
        /// </summary>
        public void ECO__CURRENCY_ACQUIRED(long amount, CountableItemType currency, EventSource source, StoreItemRef storeItemRef, string sourceOverride = null)
        {
            EconomyContext economyContext = new EconomyContext();
            economyContext.currencyAmount = amount;
            economyContext.currencyType = currency;
            economyContext.currencySource = source;
            economyContext.sourceName = source.ToString();

            // Without a store item, the item id and category stay at their defaults.
            if (storeItemRef != null)
            {
                economyContext.itemId = storeItemRef.item.id;
                economyContext.itemCategoryId = storeItemRef.Get_category_id();
            }

            Calculator.ADContext adContext = new Calculator.ADContext();
            adContext.ad_guid = Calculator.GetCVAOfferGUID(currency.ToString());
            Calculator.SetCVAOfferGUID(currency.ToString(), string.Empty);

            ECO__CURRENCY_ACQUIRED(currency, economyContext, adContext, sourceOverride);
        }

        /// <summary>
        /// Builds the economy merge for received currency, applies the source table and override,
        /// then chooses st2 and the event name.
        /// </summary>
        void ECO__CURRENCY_ACQUIRED(CountableItemType currency, EconomyContext economyContext, Calculator.ADContext adContext, string sourceOverride)
        {
            Dictionary<string, string> context = MergeDataForEconomyEvents(adContext, economyContext, EconomyTransaction.ReceiveCurrency);
            UpdateContextWithSourceType(context, economyContext.currencySource);
            if (sourceOverride != null)
            {
                context["source"] = sourceOverride;
            }

            string type = "SOURCE";
            // fc shares TC_SOURCE with tc. Currency types not listed keep the generic "SOURCE".
            switch (currency)
            {
                case CountableItemType.hc:
                    {
                        type = "HC_SOURCE";
                        break;
                    }
                case CountableItemType.sc:
                    {
                        type = "SC_SOURCE";
                        break;
                    }
                case CountableItemType.tc:
                case CountableItemType.fc:
                    {
                        type = "TC_SOURCE";
                        break;
                    }
            }

            // Example: hc from CVA gives st2 "HC_SOURCE" and name "VIDEO". sc from any source has
            // no specific name, so both st2 and name are "SC_SOURCE".
            string eventName = GetCurrencyAcquiredEventName(currency, economyContext.currencySource);
            if (eventName == null)
            {
                eventName = type;
            }

            LogEvent(
                    "ECO",
                    type,
                    string.Empty,
                    eventName,
                    (int)(economyContext.currencyAmount <= int.MaxValue ? economyContext.currencyAmount : int.MaxValue),
                    Calculator.GetLastPlayedMissionLevel(),
                    context);
        }

        /// <summary>
        /// Only hc and tc have per-source names; every other currency returns null, and the caller
        /// then uses the type string.
        /// </summary>
        static string GetCurrencyAcquiredEventName(CountableItemType currency, EventSource eventSource)
        {
            string res = null;
            switch (currency)
            {
                case CountableItemType.hc:
                    {
                        res = GetHCAcquiredEventName(eventSource);
                        break;
                    }
                case CountableItemType.tc:
                    {
                        res = GetTCAcquiredEventName(eventSource);
                        break;
                    }
            }

            return res;
        }

        /// <summary>
        /// Sources other than IAP, Cheat, CVA and Game return null for hc.
        /// </summary>
        static string GetHCAcquiredEventName(EventSource eventSource)
        {
            string res = null;
            switch(eventSource)
            {
                case EventSource.IAP:
                    {
                        res = "IAP";
                        break;
                    }
                case EventSource.Cheat:
                    {
                        res = "CHEAT";
                        break;
                    }
                case EventSource.CVA:
                    {
                        res = "VIDEO";
                        break;
                    }
                case EventSource.Game:
                    {
                        res = "GAME";
                        break;
                    }
            }
            return res;
        }

        /// <summary>
        /// Only the two steal sources have tc names; every other tc source falls back to
        /// "TC_SOURCE".
        /// </summary>
        static string GetTCAcquiredEventName(EventSource eventSource)
        {
            string res = null;
            switch (eventSource)
            {
                case EventSource.StealVault:
                    {
                        res = "STEAL_VAULT";
                        break;
                    }
                case EventSource.StealSupply:
                    {
                        res = "STEAL_SUPPLY";
                        break;
                    }
            }
            return res;
        }

        public void ECO__SINK_DRONE_WEAPON_CONTRIBUTION(ClanContributionDroneWeaponData contribItem)
        {
            string droneId = string.Concat(contribItem.id, "_", contribItem.inventoryIndex);
            // A contribution whose id is not in the reference data is dropped before anything is
            // logged.
            EntityRef item = Env.play.reference.Get<EntityRef>(contribItem.id);

            if (item == null)
            {
                return;
            }

            EconomyContext context = new EconomyContext();
            // The id joins the raw id and inventory index, so "gun" at index 2 becomes "gun_2". No
            // store item is attached, and the economy group works from these fields alone.
            context.itemId = string.Concat(contribItem.id, "_", contribItem.inventoryIndex);
            context.itemAmount = contribItem.count;
            context.itemCategoryId = "ALLIANCE";
            context.sourceName = "CONTR";

            LogEvent(
                "ECO",
                "ITEM_SINK",
                string.Empty,
                context.itemId,
                context.itemAmount <= int.MaxValue ? (int)context.itemAmount : int.MaxValue,
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem));
        }

        /// <summary>
        /// This and the following ALLIANCE, PLAYER and ENDLESS helpers only fill a fixed item id
        /// and category for a currency spend and route it by currency type. None of them checks the
        /// tutorial or a zero amount.
        /// </summary>
        public void ECO__CURRENCY_SINK_CONTRIBUTION(long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = "CONTR";
            context.itemCategoryId = "ALLIANCE";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        public void ECO__CURRENCY_SINK_TO_RESET_DAILY_CONTRIBUTION_LIMIT(long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = "RESET_CONTR";
            context.itemCategoryId = "ALLIANCE";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        public void ECO__CURRENCY_SINK_TO_CREATE_CLAN(long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = "CREATE";
            context.itemCategoryId = "ALLIANCE";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        public void ECO__CURRENCY_SINK_TO_CHANGE_NICKNAME(long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = "NICKNAME";
            context.itemCategoryId = "PLAYER";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        public void ECO__CURRENCY_SINK_TO_RESTORE_ENDLESS_MODE(long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = "RESET_TIMERS";
            context.itemCategoryId = "ENDLESS";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        public void ECO__CURRENCY_SINK_TO_BUY_ENDLESS_MODE_TICKET(TicketRef ticket, long amount, CountableItemType currency)
        {
            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            context.itemId = ticket.id;
            context.itemCategoryId = "ENDLESS";

            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        // tutorial
        public void ECO__CURRENCY_SINK(long amount, CountableItemType currency, StoreItemRef storeItemRef, EntityRef purchaisedItem = null, EntityRef mainItem = null)
        {
            // During the tutorial, a spend of zero is not reported; non-zero spends are still
            // logged.
            if (TutorialProps.InProgress && amount == 0)
            {
                return;
            }

            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;
            // EventSource.None maps to "," in the source table, so the merge writes empty source
            // and source_type.
            context.currencySource = Zenmetor.ContractKiller3.Game.Server.EventSource.None;

            if (storeItemRef != null)
            {
                context.storeItemRef = storeItemRef;
                // A purchased item passed in replaces the store item's own item for both the
                // reference and the reported id, while category and amount still come from the
                // store item.
                context.purchasedItemRef = purchaisedItem == null ? storeItemRef.item : purchaisedItem;
                context.mainItemRef = mainItem;
                context.itemId = purchaisedItem == null ? storeItemRef.item.id : purchaisedItem.id;
                context.itemCategoryId = storeItemRef.Get_category_id();
                context.itemAmount = storeItemRef.Get_amount();
                context.sourceName = storeItemRef.item.id;

                // A new sink GUID is created under the reported item id. For an item pack, the
                // same GUID is also stored under each contained item's id, so their later events
                // share the purchase's GUID.
                string guid = Calculator.CreateSINK_GUID(context.itemId);

                ItemPackRef pack = storeItemRef as ItemPackRef;
                if (pack != null)
                {
                    foreach (var item in pack.storeItems)
                    {
                        Calculator.SetSINK_GUID(item.item.id, guid);
                    }
                }
            }

            if (storeItemRef != null)
            {
                // Purchase statistics are updated only when a store item identifies what was
                // bought.
                Calculator.OnItemBought(storeItemRef, currency, amount);
            }
            ECO__CURRENCY_SINK_WITH_CONTEXT(currency, context);
        }

        /// <summary>
        /// Routes hc to HC_SINK, sc to SC_SINK, and fc, distinct_by_id and tc to TC_SINK. Any other
        /// currency type logs nothing.
        /// </summary>
        void ECO__CURRENCY_SINK_WITH_CONTEXT(CountableItemType currency, EconomyContext context)
        {
            switch (currency)
            {
                case CountableItemType.hc:
                    {
                        ECO__HC_SINK(context);
                        break;
                    }
                case CountableItemType.sc:
                    {
                        ECO__SC_SINK(context);
                        break;
                    }
                case CountableItemType.fc:
                case CountableItemType.distinct_by_id:
                case CountableItemType.tc:
                    {
                        ECO__TC_SINK(context);
                        break;
                    }
            }
        }
        
        public void ECO__CURRENCY_SINK(long amount, CountableItemType currency, SINK_REASON reason)
        {
            ECO__CURRENCY_SINK(amount, currency, reason, null);
        }

        /// <summary>
        /// Logs a spend labelled by reason and not by item: st3 is the payers string and the name
        /// is the enum name of the reason. Unlike the context dispatcher, distinct_by_id here falls
        /// to the generic "SINK" type.
        /// </summary>
        public void ECO__CURRENCY_SINK(long amount, CountableItemType currency, SINK_REASON reason, StoreItemRef storeItemRef)
        {
            if (TutorialProps.InProgress && amount == 0)
            {
                return;
            }

            EconomyContext context = new EconomyContext();
            context.currencyAmount = amount;
            context.currencyType = currency;

            // Only id and category are taken from the store item; no GUID is created and no
            // purchase is recorded here.
            if (storeItemRef != null)
            {
                context.itemId = storeItemRef.item.id;
                context.itemCategoryId = storeItemRef.Get_category_id();
            }

            string type = "SINK";
            switch (currency)
            {
                case CountableItemType.hc:
                    {
                        type = "HC_SINK";
                        break;
                    }
                case CountableItemType.sc:
                    {
                        type = "SC_SINK";
                        break;
                    }
                case CountableItemType.tc:
                    {
                        type = "TC_SINK";
                        break;
                    }
                case CountableItemType.fc:
                    {
                        type = "TC_SINK"; //although FC sink should never happen
                        break;
                    }
            }

            LogEvent(
                "ECO",
                type,
                Calculator.GetPayersString(),
                reason.ToString(),
                (int)(context.currencyAmount <= int.MaxValue ? context.currencyAmount : int.MaxValue),
                Calculator.GetLastPlayedMissionLevel(),
                MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));

        }

        /// <summary>
        /// Public helper shared by the item-source overloads. The item id comes from the purchased
        /// item when given, otherwise from the store item's own item, and the category goes through
        /// the special type map.
        /// </summary>
        public EconomyContext CreateContextFrom(StoreItemRef storeItemRef, EntityRef purchaisedItemRef = null, EntityRef mainItemRef = null)
        {
            EconomyContext c = new EconomyContext();
            c.storeItemRef = storeItemRef;
            c.purchasedItemRef = purchaisedItemRef == null ? storeItemRef.item : purchaisedItemRef;
            c.mainItemRef = mainItemRef;
            c.itemId = purchaisedItemRef == null ? storeItemRef.item.id : purchaisedItemRef.id;
            c.itemCategoryId = GetItemCategoryByStoreItemRef(storeItemRef);
            c.itemAmount = storeItemRef.Get_amount();

            return c;
        }

        /// <summary>
        /// An exact runtime-type match gives the mapped name, for example a MysteryBoxRef item
        /// gives "MB". Any other type uses the store item's category id.
        /// </summary>
        string GetItemCategoryByStoreItemRef(StoreItemRef storeItemRef)
        {
            Type type = storeItemRef.item.GetType();
            if (_categoriesSpecialAnalyticNames.ContainsKey(type))
            {
                return _categoriesSpecialAnalyticNames[type];
            }

            return storeItemRef.Get_category_id();
        }

        /// <summary>
        /// Reports a fuse upgrade as three kinds of events that share one sink GUID: a currency
        /// spend for the fuse price, one ITEM_SINK per consumed item, and a final ITEM_SOURCE for
        /// the upgraded item. Items that are neither support drones nor drone weapons are ignored.
        /// </summary>
        public void ECO__FuseItem(EntityRef itemForFuse, int inventoryIndex, List<FuseItemData> fusedItems, bool forHc)
        {
            if (!(itemForFuse is SupportDroneRef ||
                  itemForFuse is SupportDroneWeaponRef))
            {
                return;
            }

            StoreItemRef storeItemRef = Env.play.GetStoreItemFor(itemForFuse);
            // Drones use the fixed id "support_drone_up". A weapon "gun" at inventory index 2
            // becomes "gun_2_up" and keeps its store category.
            string fuseItemId = "support_drone_up";
            string fuseItemCategory = "DRONE";
            if (itemForFuse is SupportDroneWeaponRef)
            {
                fuseItemId = string.Concat(itemForFuse.id, "_", inventoryIndex, "_up");
                fuseItemCategory = storeItemRef.Get_category_id();
            }

            // The price the rules compute for this level-up, which depends on whether hc or tc is
            // paid.
            long totalFuseFairPrice = Env.play.rules.GetItemsFusePriceForLevelUp(itemForFuse, inventoryIndex, fusedItems, forHc);
            string sinkGuid = Calculator.CreateSINK_GUID(fuseItemId);

            EconomyContext currencyContext = new EconomyContext();
            currencyContext.currencyAmount = totalFuseFairPrice;
            currencyContext.currencyType = forHc ? CountableItemType.hc : CountableItemType.tc;
            if (storeItemRef != null)
            {
                currencyContext.purchasedItemRef = storeItemRef.item;
                currencyContext.storeItemRef = storeItemRef;
                currencyContext.itemId = fuseItemId;
                currencyContext.itemCategoryId = fuseItemCategory;
                currencyContext.itemAmount = 1;
                currencyContext.sourceName = fuseItemId;
                // The GUID is stored under the fuse id so every event built below, each with the
                // same item id, reports the same unique id.
                Calculator.SetSINK_GUID(fuseItemId, sinkGuid);
            }

            if (storeItemRef != null)
            {
                Calculator.OnItemBought(storeItemRef, currencyContext.currencyType, totalFuseFairPrice);
            }
            
            // Send change currency event
            switch (currencyContext.currencyType)
            {
                // Only hc and tc are possible here because the currency type is set from forHc
                // just above.
                case CountableItemType.hc: ECO__HC_SINK(currencyContext); break;
                case CountableItemType.tc: ECO__TC_SINK(currencyContext); break;
            }
            
            // Send sink items event
            long sumXp = 0;
            if (fusedItems != null)
            {
                foreach (FuseItemData fuseItem in fusedItems)
                {
                    EntityRef fusedItemRef = Env.play.reference.Get<EntityRef>(fuseItem.id);
                    StoreItemRef fusedStoreItem = Env.play.GetStoreItemFor(fusedItemRef);
                    // The consumed item's name: weapons get their inventory index appended, other
                    // items keep their bare id.
                    string itemName = fusedItemRef.id + (fusedItemRef is SupportDroneWeaponRef ? "_" + fuseItem.inventoryIndex : string.Empty);

                    EconomyContext context = new EconomyContext();
                    context.purchasedItemRef = fusedStoreItem.item;
                    context.storeItemRef = fusedStoreItem;
                    // The item id stays the fuse target's id, not the consumed item's; the
                    // consumed item's identity goes into source below.
                    context.itemId = fuseItemId;
                    context.itemAmount = fuseItem.count;
                    context.itemCategoryId = fuseItemCategory;
                    context.sourceName = itemName;
                    Calculator.SetSINK_GUID(context.itemId, sinkGuid);

                    Dictionary<string, string> data = MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem);
                    data["source"] = itemName;
                    // Uses the consumed item's store category, or its type name when it has no
                    // store item.
                    data["source_type"] = fusedStoreItem == null ? fusedItemRef.typeName : fusedStoreItem.category_id;

                    // The XP this consumed item adds to the target. Level and remaining XP are
                    // reported only for weapons; other consumed items leave those keys empty.
                    long xp = Env.play.rules.GetItemFuseXp(itemForFuse, fusedItemRef, fuseItem.inventoryIndex);
                    int level = 1;
                    long upgradableXp = 0; // remained xp for current level (if item )
                    bool isWeapon = fusedItemRef is SupportDroneWeaponRef;
                    if (isWeapon)
                    {
                        SupportDroneWeaponLevelRef levelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(fusedItemRef, fuseItem.inventoryIndex);
                        upgradableXp = Env.play.rules.GetUpgradableLevelItemXP(fusedItemRef, fuseItem.inventoryIndex);
                        level = levelRef.level;
                    }

                    data["fuse_xp"] = xp.ToString();
                    data["item_xp"] = isWeapon ? upgradableXp.ToString() : string.Empty;
                    data["item_lvl"] = isWeapon ? level.ToString() : string.Empty;

                    // The running total becomes the fuse_xp of the final source event after the
                    // cap below.
                    sumXp += xp;

                    LogEvent(
                        "ECO",
                        "ITEM_SINK",
                        string.Empty,
                        context.itemId,
                        (int)(context.itemAmount <= int.MaxValue ? context.itemAmount : int.MaxValue),
                        Calculator.GetLastPlayedMissionLevel(),
                        data);
                }
            }
            
            // Send source item event
            EconomyContext itemContext = new EconomyContext();
            itemContext.purchasedItemRef = storeItemRef.item;
            itemContext.storeItemRef = storeItemRef;
            itemContext.itemId = fuseItemId;
            itemContext.itemAmount = 1;
            itemContext.itemCategoryId = fuseItemCategory;
            itemContext.sourceName = "FUSION";
            Calculator.SetSINK_GUID(itemContext.itemId, sinkGuid);

            int upgradableLevel = 1; // of item
            long totalXp = 0;
            // The target item's current XP before the fuse; it is reported as item_xp and limits
            // the capped total.
            long upgradableItemNextLevelXp = Env.play.rules.GetUpgradableLevelItemXP(itemForFuse, inventoryIndex);

            if (itemForFuse is SupportDroneWeaponRef)
            {
                SupportDroneWeaponLevelRef nextLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(itemForFuse, upgradableItemNextLevelXp);
                upgradableLevel = nextLevel.level;
                // The max-level XP requirement is the ceiling for the cap below; for drones it
                // comes from the drone level table.
                totalXp = Env.play.GetDroneWeaponLevelMax(itemForFuse as SupportDroneWeaponRef).xp_req;
            }
            else if (itemForFuse is SupportDroneRef)
            {
                SupportDroneLevelRef nextLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(itemForFuse, upgradableItemNextLevelXp);
                upgradableLevel = nextLevel.level;
                totalXp = Env.play.GetDroneLevelMax().xp_req;
            }

            // should not be more than MAX
            if (sumXp + upgradableItemNextLevelXp > totalXp)
            {
                // Example: max XP 1000, current XP 900 and fused XP 300 give 1200, which is above
                // the limit, so fuse_xp is reported as 100.
                sumXp = totalXp - upgradableItemNextLevelXp;
            }
            
            // The merge runs first, and the keys set after it override its values with the fuse
            // target, FUSION/CRAFT source and XP figures.
            Dictionary<string, string> itemData = get_ECO__ITEM_SOURCE_data_and_modify_context(itemContext);
            itemData["item"] = fuseItemId;
            itemData["item_category"] = fuseItemCategory;
            itemData["source"] = "FUSION";
            itemData["source_type"] = "CRAFT";
            itemData["fuse_xp"] = sumXp.ToString();
            itemData["item_xp"] = upgradableItemNextLevelXp.ToString();
            itemData["item_lvl"] = upgradableLevel.ToString();

            LogEvent("ECO", "ITEM_SOURCE", string.Empty, fuseItemId, 1, Calculator.GetLastPlayedMissionLevel(), itemData);
        }
        
        /// <summary>
        /// Uses the item's display name when Calculator resolves one; otherwise the name is
        /// "HC_SINK". The SC and TC versions below follow the same pattern with their own fallback
        /// names.
        /// </summary>
        public void ECO__HC_SINK(EconomyContext context)
        {
            string itemName = Calculator.GetItemName(context);
            LogEvent(
                    "ECO",
                    "HC_SINK",
                    Calculator.GetPayersString(),
                    string.IsNullOrEmpty(itemName) ? "HC_SINK" : itemName,
                    (int)(context.currencyAmount <= int.MaxValue ? context.currencyAmount : int.MaxValue),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
        }

        public void ECO__SC_SINK(EconomyContext context)
        {
            string itemName = Calculator.GetItemName(context);
            LogEvent(
                    "ECO",
                    "SC_SINK",
                    Calculator.GetPayersString(),
                    string.IsNullOrEmpty(itemName) ? "SC_SINK" : itemName,
                    (int)(context.currencyAmount <= int.MaxValue ? context.currencyAmount : int.MaxValue),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
        }

        public void ECO__TC_SINK(EconomyContext context)
        {
            string itemName = Calculator.GetItemName(context);
            LogEvent(
                    "ECO",
                    "TC_SINK",
                    Calculator.GetPayersString(),
                    string.IsNullOrEmpty(itemName) ? "TC_SINK" : itemName,
                    (int)(context.currencyAmount <= int.MaxValue ? context.currencyAmount : int.MaxValue),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
        }

        /// <summary>
        /// Reports spent items with their amount clamped to int range, named by display name or
        /// else by raw item id.
        /// </summary>
        public void ECO__ITEM_SINK(EconomyContext context)
        {
            string itemName = Calculator.GetItemName(context);
            LogEvent(
                    "ECO",
                    "ITEM_SINK",
                    string.Empty,
                    string.IsNullOrEmpty(itemName) ? context.itemId : itemName,
                    (int)(context.itemAmount <= int.MaxValue ? context.itemAmount : int.MaxValue),
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem));
        }
        
        public void ECO__ITEM_RECOMMENDED(string offerName, EntityRef itemRef)
        {
            string itemId = string.Empty;
            string itemCategory = string.Empty;

            // A store item reports its inner item's id and its category. Any other ref reports its
            // own id, and its type name loses any trailing run of the characters R, e and f, so
            // "TrapRef" becomes "Trap".
            if (itemRef is StoreItemRef)
            {
                itemId = (itemRef as StoreItemRef).item.id;
                itemCategory = (itemRef as StoreItemRef).Get_category_id();
            }
            else
            {
                itemId = itemRef.id;
                itemCategory = itemRef.typeName.TrimEnd("Ref".ToCharArray());
            }

            EconomyContext c = new EconomyContext();
            c.itemId = itemId;
            c.itemCategoryId = itemCategory;

            LogEvent(
                    "ECO",
                    "ITEM_RECOMMENDED",
                    string.Empty,
                    offerName,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, c, EconomyTransaction.ReceiveItem));            
        }

        public void ECO__ITEM_RECOMMENDED_CLICKED(string offerName, StoreItemRef storeItemRef)
        {
            EconomyContext c = new EconomyContext();
            c.itemId = storeItemRef.item.id;
            c.itemCategoryId = storeItemRef.Get_category_id();

            LogEvent(
                    "ECO",
                    "ITEM_RECOMMENDED_CLICKED",
                    string.Empty,
                    offerName,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForEconomyEvents(null, c, EconomyTransaction.ReceiveItem));            
        }

        /// <summary>
        /// Callers pass null for the ad context when no ad is involved. Group order sets key
        /// priority, and BDS is merged in full only when receiving an item whose category is "b_u".
        /// </summary>
        Dictionary<string, string> MergeDataForEconomyEvents(
            Calculator.ADContext? adContext,
            EconomyContext context,
            EconomyTransaction transaction)
        {
            Dictionary<string, string> res = Merge(GetDataGroupPLST(false),
                                                    GetDataGroupAB(),
                                                    GetDataGroupNAV(),
                                                    GetDataGroupDL(),
                                                    GetDataGroupECO(context, transaction, true),
                                                    GetDataGroupBDS(transaction == EconomyTransaction.ReceiveItem && context.itemCategoryId == "b_u"),
                                                    GetDataGroupCPLST(false),
                                                    GetDataGroupCUW(false),
                                                    GetDataGroupPVP(false),
                                                    GetDataGroupWUS(),
                                                    GetDataGroupSOC(),
                                                    GetDataGroupAW());
            // Runs after the merge, so the source table overwrites any source or source_type that
            // a data group produced.
            UpdateContextWithSourceType(res, context.currencySource);

            if (adContext.HasValue && !string.IsNullOrEmpty(adContext.Value.ad_guid))
            {
                res["ad_guid"] = adContext.Value.ad_guid;
            }

            // For conversions, the balance reported in the data is raised by the converted amount:
            // with "sc" at "500" and 200 converted, "700" is reported. Only sc and tc are
            // adjusted, and only when their key is present.
            if (context.currencySource == EventSource.Conversion)
            {
                if (context.currencyType == CountableItemType.sc && res.ContainsKey("sc"))
                {
                    res["sc"] = (long.Parse(res["sc"]) + context.currencyAmount).ToString();
                }
                else
                {
                    if (context.currencyType == CountableItemType.tc && res.ContainsKey("thirdc"))
                    {
                        res["thirdc"] = (long.Parse(res["thirdc"]) + context.currencyAmount).ToString();
                    }
                }
            }

            return res;
        }
        #endregion

        #region PROG
        // If pvp == false, mission level is current player mission id
        // If pvp == true,  mission level is 200
        public void PROG__MISSION_STARTED()
        {
            // Navigation is set to "gameplay" before the event data is gathered, so this event
            // already reports the gameplay screen.
            NAV__NAVIGATION("gameplay");
            Calculator.OnGameplayStarted();

            LogEvent(
                    "PROG",
                    "MISSION_STARTED",
                    string.Empty,
                    "MISSION_STARTED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForProgressionEvents(false));
        }

        public void PROG__MISSION_STARTED__PVP(int opponentVP)
        {
            NAV__NAVIGATION("gameplay");
            // The PVP mark is set before the gameplay-start counters, and the PVP progression
            // merge includes the full PVP group.
            Calculator.OnPVPStarted();
            Calculator.OnGameplayStarted();

            LogEvent(
                    "PROG",
                    "MISSION_STARTED",
                    "PVP",
                    "MISSION_STARTED",
                    null,
                    200,
                    MergePVPDataForProgressionEvents(false));
        }

        /// <summary>
        /// A win reports MISSION_COMPLETED; a loss uses the fail reason as both st3 and name. PVP
        /// missions use level 200 and the PVP merge, and both outcomes include the full CPLST
        /// group.
        /// </summary>
        public void PROG__MISSION_ENDED(bool win, bool pvp)
        {
            string st2 = pvp ? "PVP" : string.Empty;

            // Navigation returns to "menu" before the result event is built.
            NAV__NAVIGATION("menu");

            if (win)
            {
                LogEvent(
                        "PROG",
                        "MISSION_COMPLETED",
                        st2,
                        "MISSION_COMPLETED",
                        null,
                        pvp ? 200 : Calculator.GetLastPlayedMissionLevel(),
                        pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
            }
            else
            {
                LogEvent(
                        "PROG",
                        "MISSION_FAILED",
                        Calculator.FailReason(),
                        Calculator.FailReason(),
                        null,
                        pvp ? 200 : Calculator.GetLastPlayedMissionLevel(),
                        pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
            }
        }

        /// <summary>
        /// The new level goes in the level field and st3 is "PLAYER"; the alliance version below
        /// differs only in st3 "ALLIANCE".
        /// </summary>
        public void PROG__LEVEL_UP(int newLevel)
        {
            LogEvent(
                    "PROG",
                    "LEVEL_UP",
                    "PLAYER",
                    "LEVEL_UP",
                    null,
                    newLevel,
                    MergeFullDataForProgressionEvents(false));
        }

        public void PROG__ALLIANCE_LEVEL_UP(int newLevel)
        {
            LogEvent(
                    "PROG",
                    "LEVEL_UP",
                    "ALLIANCE",
                    "LEVEL_UP",
                    null,
                    newLevel,
                    MergeFullDataForProgressionEvents(false));
        }

        public void PROG__MATCH_MAKING(bool revenge)
        {
            // The revenge flag is recorded in Calculator before the full PVP data is gathered for
            // this event.
            Calculator.SetRevenge(revenge);

            LogEvent(
                "PROG",
                "MATCH_MAKING",
                string.Empty,
                "MATCH_MAKING",
                null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeFullPVPDataForProgressionEvents(false));
        }

        public void PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason reason)
        {
            // The failure reason's enum name goes in st3 and the name is empty.
            LogEvent(
                "PROG",
                "MATCH_MAKING_FAIL",
                reason.ToString(),
                string.Empty,
                null,
                Calculator.GetLastPlayedMissionLevel(),
                MergeFullPVPDataForProgressionEvents(false));
        }

        public void PROG__ENDL_SYNC(int floor_reached)
        {
            // The floor reached goes in the value field and the level is null, unlike the other
            // progression events.
            LogEvent(
                "PROG",
                "ENDL_SYNC",
                string.Empty,
                "ENDL_SYNC",
                floor_reached,
                null,
                MergeFullDataForProgressionEvents(false));
        }

        Dictionary<string, string> MergeDataForProgressionEvents(bool full_cpst)
        {
            return Merge(GetDataGroupPLST(true),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(full_cpst),
                         GetDataGroupCUW(true),
                         GetDataGroupPVP(false),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }

        /// <summary>
        /// Combines the same groups in the same order as MergeDataForProgressionEvents.
        /// </summary>
        Dictionary<string, string> MergeFullDataForProgressionEvents(bool full_cpst)
        {
            return Merge(GetDataGroupPLST(true),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(full_cpst),
                         GetDataGroupCUW(true),
                         GetDataGroupPVP(false),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }

        Dictionary<string, string> MergePVPDataForProgressionEvents(bool full_cpst)
        {
            return Merge(GetDataGroupPLST(true),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(full_cpst),
                         GetDataGroupCUW(true),
                         GetDataGroupPVP(true),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }

        /// <summary>
        /// CPLST is always full here, while the flag controls the BDS group; WUS is included, which
        /// the other progression merges leave out.
        /// </summary>
        Dictionary<string, string> MergeFullPVPDataForProgressionEvents(bool full_cpst)
        {
            return Merge(GetDataGroupPLST(true),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupBDS(full_cpst),
                         GetDataGroupCPLST(true),
                         GetDataGroupCUW(true),
                         GetDataGroupPVP(true),
                         GetDataGroupWUS(),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }
        #endregion

        #region CUSTOM
        public void CUSTOM__DROP_CONTENT(string box_item_id, string reward_item_id)
        {
            // The reward inherits the box's sink GUID, and Calculator records which box produced
            // which reward before the event data is gathered.
            Calculator.SetSINK_GUID(reward_item_id, Calculator.GetSINK_GUID(box_item_id));
            Calculator.SetMBox(box_item_id, reward_item_id);
            LogEvent(
                    "CUSTOM",
                    "DROP_CONTENT",
                    "CONTENT_TYPE",
                    box_item_id,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForCustomEvents());
        }

        public void CUSTOM__MBOX_CONTENT(string box_item_id)
        {
            MysteryBoxRef box = Env.play.reference.Get<MysteryBoxRef>(box_item_id);
            // Only the box's first entry is recorded as its content.
            StoreItemRef item = Env.play.reference.Get<StoreItemRef>(box.items.First().storeItemId);

            Calculator.SetMBox(box_item_id, item.id);
            LogEvent(
                    "CUSTOM",
                    "MBOX_CONTENT",
                    "MBOX_TYPE",
                    box_item_id,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForCustomEvents());
        }

        /// <summary>
        /// The only merge in this class that includes the MB group, which is why both custom box
        /// events use it.
        /// </summary>
        Dictionary<string, string> MergeDataForCustomEvents()
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupBDS(false),
                         GetDataGroupCPLST(false),
                         GetDataGroupCUW(false),
                         GetDataGroupPVP(false),
                         GetDataGroupWUS(),
                         GetDataGroupSOC(),
                         GetDataGroupMB(),
                         GetDataGroupAW());
        }
        #endregion

        #region APP
        public void APP__TDB()
        {
            // Carries only the PLST group.
            LogEvent("APP",
                     "TDB",
                     "TDB",
                     "TDB",
                     null,
                     Calculator.GetLastPlayedMissionLevel(),
                     GetDataGroupPLST(false));
        }

        public void APP__AB_TEST()
        {
            // Sends only the AB group, under the fixed name "test_name" with no value or level.
            LogEvent(
                    "APP",
                    "AB_TEST",
                    string.Empty,
                    "test_name",
                    null,
                    null,
                    GetDataGroupAB());
        }

        public void APP__GAME_PLAYER_INFO()
        {
            // Skipped until play rules are loaded. Resume, playstate assignment and direct calls
            // all pass through this check.
            if (Env.play.rules != null)
            {
                LogEvent(
                        "APP",
                        "GAME_PLAYER_INFO",
                        string.Empty,
                        "GAME_PLAYER_INFO",
                        null,
                        Calculator.GetLastPlayedMissionLevel(),
                        Merge(GetDataGroupPLST(false),
                              GetDataGroupAB(),
                              GetDataGroupNAV(),
                              GetDataGroupDL(),
                              GetDataGroupBDS(false),
                              GetDataGroupCPLST(false),
                              GetDataGroupCUW(false),
                              GetDataGroupPVP(false))
                       );
            }
        }

        public void APP__MAINTENANCE()
        {
            // These app events send an empty dictionary and do not merge any data group.
            LogEvent(
                    "APP",
                    "MAINTENANCE",
                    string.Empty,
                    string.Empty,
                    null,
                    null,
                    new Dictionary<string, string>());
        }

        public void APP__NETWORK_ERROR(string errorCode)
        {
            LogEvent(
                    "APP",
                    "NETWORK_ERROR",
                    string.Empty,
                    errorCode,
                    null,
                    null,
                    new Dictionary<string, string>());
        }
        #endregion

        #region AD
        /// <summary>
        /// Starts a video ad flow: it remembers the offer, draws a new ad GUID, and logs the window
        /// with the offer's CVA type as its name. A null offer yields ad type and campaign as empty
        /// strings and the name "CVA_OFFER_NONE".
        /// </summary>
        public void AD__AD_WINDOW(CVAOfferRef offer)
        {
            _currentCVAOffer = offer;
            _videoAdsGUID = Calculator.GetRandomGUID();

            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = offer == null ? string.Empty : GetCVAType(offer);
            context.campaign_id = offer == null ? string.Empty : AD_Partners.ADCOLONY.ToString();
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = _videoAdsGUID;

            LogEvent(
                    "AD",
                    "AD_WINDOW",
                    "VIDEO",
                    GetCVAType(_currentCVAOffer),
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        public void Clear_CVA_AD()
        {
            _videoAdsGUID = string.Empty;
            _currentCVAOffer = null;
        }

        /// <summary>
        /// A partner ad click outside an offer flow: the current offer is dropped and a new GUID
        /// starts, so a later display goes through the partner branch of
        /// RegisterStartWatchingVideo.
        /// </summary>
        public void AD__AD_CLICKED(AD_Partners partner, string adType)
        {
            _currentCVAOffer = null;
            _videoAdsGUID = Calculator.GetRandomGUID();

            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = adType;
            context.campaign_id = partner.ToString();
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = _videoAdsGUID;

            LogEvent(
                    "AD",
                    "AD_CLICKED",
                    "VIDEO",
                    "AD_CLICKED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        /// <summary>
        /// A click inside the current offer flow: the GUID drawn by AD__AD_WINDOW is reused and the
        /// ad type comes from the remembered offer.
        /// </summary>
        public void AD__AD_CLICKED()
        {
            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = GetCVAType(_currentCVAOffer);
            context.campaign_id = AD_Partners.ADCOLONY.ToString();
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = _videoAdsGUID;

            LogEvent(
                    "AD",
                    "AD_CLICKED",
                    "VIDEO",
                    "AD_CLICKED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        public void AD__AD_DISPLAY(AD_Partners partner, string adType)
        {
            string displayAdType = adType;
            // While an offer is active, its CVA type replaces the partner-supplied ad type.
            if (_currentCVAOffer != null)
            {
                displayAdType = GetCVAType(_currentCVAOffer);
            }

            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = displayAdType;
            context.campaign_id = partner.ToString();
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = _videoAdsGUID;

            // Records the watch before the display event is logged.
            RegisterStartWatchingVideo(partner);

            LogEvent(
                    "AD",
                    "AD_DISPLAY",
                    "VIDEO",
                    displayAdType,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        /// <summary>
        /// With an offer, the GUID is stored under the offer's CVA type string, where
        /// AD__AD_CONVERSION(CVAOfferRef) later finds it. Without an offer, the partner and GUID
        /// are added to the watched list consumed by AD__AD_CONVERSION(int).
        /// </summary>
        private void RegisterStartWatchingVideo(AD_Partners partner)
        {
            if (_currentCVAOffer != null)
            {
                Calculator.SetCVAOfferGUID(GetCVAType(_currentCVAOffer), _videoAdsGUID);
            }
            else
            {
                Calculator.AddWatchingVideo(partner, _videoAdsGUID);
            }
        }

        /// <summary>
        /// Ends the flow; later displays need a new window or partner click to get a GUID.
        /// </summary>
        public void RegisterEndWatchingVideo()
        {
            _videoAdsGUID = string.Empty;
            _currentCVAOffer = null;
        }

        public void AD__AD_DISPLAY_VGP()
        {
            // PLAYHAVEN displays use their own GUID, separate from the video GUID, so the two
            // flows do not overwrite each other.
            _vgpGUID = Calculator.GetRandomGUID();

            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = "PLAYHAVEN";
            context.campaign_id = "PLAYHAVEN";
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = _vgpGUID;

            LogEvent(
                    "AD",
                    "AD_DISPLAY",
                    "PLAYHAVEN",
                    "PLAYHAVEN",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        public void AD__AD_CLICKED_VGP()
        {
            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = "PLAYHAVEN";
            context.campaign_id = "PLAYHAVEN";
            context.conversion_award = string.Empty;
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            // The GUID is copied into the event first and then cleared, so one display pairs with
            // at most one click carrying its GUID.
            context.ad_guid = _vgpGUID;

            _vgpGUID = string.Empty;

            LogEvent(
                    "AD",
                    "AD_CLICKED",
                    "PLAYHAVEN",
                    "AD_CLICKED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }

        /// <summary>
        /// Splits a positive hc award across every watched partner using integer division: 10 over
        /// 3 partners reports 3 each, 9 in total. For each partner, the GUID is stored under "hc"
        /// just before ECO__CURRENCY_ACQUIRED, which reads that key and then clears it. An award of
        /// zero or less leaves the watch list untouched.
        /// </summary>
        public void AD__AD_CONVERSION(int amount)
        {
            if (amount > 0)
            {
                Dictionary<string, string> partners = Calculator.GetWatchedVideoPartners();
                foreach (KeyValuePair<string, string> pair in partners)
                {
                    Calculator.ADContext context = new Calculator.ADContext();
                    context.ad_type = pair.Value;
                    context.campaign_id = pair.Value;
                    context.conversion_award = "HC";
                    context.conversion_revenue = string.Empty;
                    context.freq_cap = string.Empty;
                    context.ad_guid = pair.Key;

                    Calculator.SetCVAOfferGUID("hc", pair.Key);
                    Calculator.SetSINK_GUID("hc", string.Empty);
                    AD__AD_CONVERSION(pair.Value, context);

                    ECO__CURRENCY_ACQUIRED((long)(amount / partners.Count), CountableItemType.hc, EventSource.CVA, null, null);
                }

                // Empties the watch list only after every partner has been reported, so each
                // conversion counts each watch once.
                Calculator.ClearWatchVideoList();
            }
        }

        /// <summary>
        /// Logs a conversion for an offer and gives its ad GUID to the rewards about to be granted.
        /// The GUID is read from the key RegisterStartWatchingVideo wrote, the offer's CVA type
        /// string.
        /// </summary>
        public void AD__AD_CONVERSION(CVAOfferRef offer)
        {
            string adType = AD_Partners.ADCOLONY.ToString();
            if (offer != null)
            {
                adType = GetCVAType(offer);
            }

            Calculator.ADContext context = new Calculator.ADContext();
            context.ad_type = adType;
            context.campaign_id = AD_Partners.ADCOLONY.ToString();
            context.conversion_award = "ITEM";
            context.conversion_revenue = string.Empty;
            context.freq_cap = string.Empty;
            context.ad_guid = Calculator.GetCVAOfferGUID(adType);

            // Free-item offers and offers without a reward id are not seeded. For other offers,
            // each currency in the reward and each reward store item id gets the GUID, and the
            // matching sink GUID is cleared.
            if (offer != null && !(offer is CVAFreeItemsRef) && !string.IsNullOrEmpty(offer.rewardItemId))
            {
                RewardRef rewardRef = Env.play.reference.Find<RewardRef>(offer.rewardItemId);

                if (rewardRef.sc > 0)
                {
                    // The keys "sc", "hc" and "tc" match currency.ToString() in
                    // ECO__CURRENCY_ACQUIRED, and store item ids match the store-item lookup in
                    // the item-source path, so those events pick up this ad_guid.
                    Calculator.SetCVAOfferGUID("sc", context.ad_guid);
                    Calculator.SetSINK_GUID("sc", string.Empty);
                }

                if (rewardRef.hc > 0)
                {
                    Calculator.SetCVAOfferGUID("hc", context.ad_guid);
                    Calculator.SetSINK_GUID("hc", string.Empty);
                }

                if (rewardRef.tc > 0)
                {
                    Calculator.SetCVAOfferGUID("tc", context.ad_guid);
                    Calculator.SetSINK_GUID("tc", string.Empty);
                }

                if (rewardRef.store_item_ids.Count > 0)
                {
                    foreach (string itemId in rewardRef.store_item_ids)
                    {
                        Calculator.SetCVAOfferGUID(itemId, context.ad_guid);
                        Calculator.SetSINK_GUID(itemId, string.Empty);
                    }
                }
            }
            AD__AD_CONVERSION(adType, context);
        }

        public void AD__AD_CONVERSION(string name, Calculator.ADContext context)
        {
            LogEvent(
                    "AD",
                    "AD_CONVERSION",
                    "VIDEO",
                    name,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForADEvents(context));
        }
        
        /// <summary>
        /// The type checks run in order and the first match wins. A double-reward offer with map
        /// type X gives "CVA_MissionDoubleReward_X", or no suffix when the map type is None. A
        /// mission-reward offer joins its map type and mission result with no separator, and a null
        /// offer gives "CVA_OFFER_NONE".
        /// </summary>
        string GetCVAType(CVAOfferRef offer)
        {
            string result = "CVA_OFFER_NONE";
            if (offer is CVAMissionDoubleRewardRef)
            {
                result = "CVA_MissionDoubleReward";
                CVAMissionMapType type = (offer as CVAMissionDoubleRewardRef).mapType;
                if (type != CVAMissionMapType.None)
                {
                    result += "_" + type.ToString();
                }
            }
            else if (offer is CVAEnergyRewardRef)
            {
                result = (offer as CVAEnergyRewardRef).energyEventType.ToString();
            }
            else if (offer is CVAFreeItemsRef)
            {
                result = "CVA_OFFER_FREE_ITEMS";
            }
            else if (offer is CVAMissionRewardRef)
            {
                result = (offer as CVAMissionRewardRef).mapType.ToString() + (offer as CVAMissionRewardRef).missionResult.ToString();
            }

            return result;
        }

        /// <summary>
        /// Ad events carry only the player, AB, navigation, deep-link and ad groups.
        /// </summary>
        Dictionary<string, string> MergeDataForADEvents(Calculator.ADContext context)
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupAD(context));
        }
        #endregion

        #region PUSH        
        public void PUSH__PUSH_TRANSMISSION(string idString)
        {
            // The push content is saved before the event data is gathered.
            Calculator.SavePushContent(idString);

            LogEvent(
                    "PUSH",
                    "PUSH_TRANSMISSION",
                    string.Empty,
                    "PUSH_TRANSMISSION",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForPUSHEvents());
        }

        public void PUSH__PUSH_DISPLAY()
        {
            LogEvent(
                    "PUSH",
                    "PUSH_DISPLAY",
                    string.Empty,
                    "PUSH_DISPLAY",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForPUSHEvents());
        }

        public void PUSH__PUSH_CLICKED()
        {
            LogEvent(
                    "PUSH",
                    "PUSH_CLICKED",
                    string.Empty,
                    "PUSH_CLICKED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForPUSHEvents());
        }

        Dictionary<string, string> MergeDataForPUSHEvents()
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupPUSH());
        }
        #endregion

        #region TS
        public void PROG__TS_INFO()
        {
            // Skips players who have spent no hc in the current VIP event.
            if (Env.play.rules.gameState.PlayerData.CurrentVIPEventHCSpent64 <= 0)
            {
                return;
            }

            LogEvent(
                    "PROG",
                    "TS",
                    "INFO",
                    "TS",
                    null,
                    null,
                    MergeDataForTSEvents());
        }

        public void PROG__TS_LEVEL_UP()
        {
            LogEvent(
                    "PROG",
                    "TS",
                    "LEVEL_UP",
                    "TS",
                    null,
                    null,
                    MergeDataForTSEvents());
        }

        Dictionary<string, string> MergeDataForTSEvents()
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(false),
                         GetDataGroupPVP(false),
                         GetDataGroupCUW(false),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }
        #endregion

        #region AW
        public void AW__WAR_STARTED()
        {
            LogEvent(
                    "AW",
                    "WAR_STARTED",
                    string.Empty,
                    "WAR_STARTED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForAWEvents());
        }

        public void AW__WAR_ENDED()
        {
            LogEvent(
                    "AW",
                    "WAR_ENDED",
                    "TIMER",
                    "WAR_ENDED",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForAWEvents());
        }

        /// <summary>
        /// The move is logged before Calculator records the turn, so the event's data shows the
        /// state from before the move.
        /// </summary>
        public void AW__WAR_MOVE(bool emptyCell)
        {
            LogEvent(
                    "AW",
                    "WAR_MOVE",
                    emptyCell ? "BLANK" : "BATTLE",
                    "WAR_MOVE",
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForAWEvents());

            Calculator.MakeTurnOnClanWar();
        }

        Dictionary<string, string> MergeDataForAWEvents()
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(false),
                         GetDataGroupPVP(false),
                         GetDataGroupCUW(false),
                         GetDataGroupSOC(),
                         GetDataGroupAW());
        }
        #endregion

        #region SOC
        public void SOC_FB_LOGIN(string id)
        {
            LogEvent(
                    "SOC",
                    "LOGIN",
                    "FACEBOOK",
                    id,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(id, string.Empty));
        }

        public void SOC_FB_LOGOUT(string id)
        {
            LogEvent(
                    "SOC",
                    "LOGOUT",
                    "FACEBOOK",
                    id,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(id, string.Empty));
        }

        public void SOC_FB_INVITE_SEND(string id, List<string> ids)
        {
            // Logs one INVITE_SEND per recipient, each with the recipient in socid2; an empty list
            // logs nothing.
            foreach (string recipient in ids)
            {
                LogEvent(
                        "SOC",
                        "INVITE_SEND",
                        "FACEBOOK",
                        id,
                        null,
                        Calculator.GetLastPlayedMissionLevel(),
                        MergeDataForSOCEvents(id, recipient));
            }
        }

        public void SOC_FB_INVITE_ACCEPT(string recipientId)
        {
            LogEvent(
                    "SOC",
                    "INVITE_ACCEPTED",
                    "FACEBOOK",
                    recipientId,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(recipientId, string.Empty));
        }

        public void SOC_FB_BRAG(BragType type)
        {
            // Brag types not listed leave st3 null. The event name is the Facebook credential id,
            // not the brag type.
            string sType = null;
            
            switch (type)
            {
                case BragType.Pvp:
                    {
                        sType = "PVP";
                    }
                    break;

                case BragType.Gun:
                    {
                        sType = "GUN";
                    }
                    break;

                case BragType.LevelUp:
                    {
                        sType = "LVLUP";
                    }
                    break;
            }
            

            LogEvent(
                    "SOC",
                    "BRAG",
                    sType,
                    Env.fb.credentials.id,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(string.Empty, string.Empty));
        }

        public Dictionary<string, string> MergeDataForSOCEvents(string id, string ids)
        {
            Dictionary<string, string> data = Merge(GetDataGroupPLST(false),
                                                     GetDataGroupAB(),
                                                     GetDataGroupNAV(),
                                                     GetDataGroupDL(),
                                                     GetDataGroupCPLST(false),
                                                     GetDataGroupPVP(false),
                                                     GetDataGroupSOC(),
                                                     GetDataGroupAW());

            // An empty id falls back to the logged-in Facebook credential id; socid2 is stored as
            // given, empty when there is no second party.
            data["socid1"] = !string.IsNullOrEmpty(id) ? id : Env.fb.credentials.id;
            data["socid2"] = ids;

            return data;
        }
        #endregion

        #region DCP
        public void BUNDLES_START(string url)
        {
            // Starts from the navigation group and adds the URL; category and type are null and
            // only the name identifies the event.
            Dictionary<string, string> data = Data.GetDataGroupNAV();
            data.Add("url", url);

            LogEvent(
                "DCP",
                null,
                null,
                "BUNDLES_START",
                null,
                null,
                data);
        }

        public void BUNDLES_END(System.DateTime startTime, IndexInfo indexInfo)
        {
            // st3 reports success only for the Succeeded state; every other state is reported as
            // "fail".
            string st1 = indexInfo.state == IndexInfo.State.Succeeded ? "success" : "fail";
            double spentTime = Calculator.GetSpentSeconds(startTime);
            int timeInSec = Calculator.Round(spentTime);
            string timeInterval = Calculator.GetTimeInterval(spentTime);

            long bytes = 0;
            // Counts only bundles that were cached during this load; bundles already cached
            // contribute no bytes.
            if (indexInfo.assetBundleInfo != null)
            {
                foreach (AssetBundleInfo info in indexInfo.assetBundleInfo)
                {
                    if (info.downloadInfo.cacheStatus == Zenmetor.AssetBundles.DownloadManager.Info.CacheStatus.JustCached)
                    {
                        bytes += info.Size;
                    }
                }
            }

            // Integer division truncates, so 1500 bytes reports 1 KB.
            long kb = bytes / 1024;
            string netType = Calculator.GetNetworkType();

            Dictionary<string, string> data = Data.GetDataGroupNAV();
            data.Add("source", indexInfo.source.ToString());
            data.Add("loaded_tag", indexInfo.BuildTag ?? "none");
            data.Add("cached_hash", indexInfo.PreviouslyCachedContentHash ?? "none");
            data.Add("loaded_hash", indexInfo.ContentHash ?? "none");
            data.Add("time_bracket", timeInterval);
            data.Add("download_size_kbytes", kb.ToString());

            // The name is the network type, and the level holds the rounded elapsed seconds capped
            // at 255.
            LogEvent(
                "DCP",
                "BUNDLES_END",
                st1,
                netType,
                null,
                timeInSec >= 255 ? 255 : timeInSec,
                data);
        }
        #endregion

        #region 
        /// <summary>
        /// The caller's dictionary comes last, so its keys are used only where the standard groups
        /// did not already set them.
        /// </summary>
        Dictionary<string, string> MergeDataForBD(Dictionary<string, string> strings)
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupCPLST(false),
                         strings);
        }
        #endregion

        #region EvolutionTraps
        public void ECO__EvolutionTrapItem_Step_Consume(EvolveRef evolution, StoreItemRef trapStoreItem, CountableItemType currency, long price)
        {
            // A trap "t1" becomes "t1_up"; the spend event and item-sink event both use this id
            // and the sink GUID created for it.
            string fuseItemId = string.Concat(trapStoreItem.item.id, "_up");
            string fuseItemCategory = "TRAP";

            string sinkGuid = Calculator.CreateSINK_GUID(fuseItemId);

            EconomyContext currencyContext = new EconomyContext();
            currencyContext.currencyAmount = price;
            currencyContext.currencyType = currency;
            if (trapStoreItem != null)
            {
                currencyContext.storeItemRef = trapStoreItem;
                currencyContext.purchasedItemRef = trapStoreItem.item;
                currencyContext.itemId = fuseItemId;
                currencyContext.itemCategoryId = fuseItemCategory;
                currencyContext.itemAmount = 1;
                currencyContext.sourceName = fuseItemId;
                Calculator.SetSINK_GUID(fuseItemId, sinkGuid);
            }

            if (trapStoreItem != null)
            {
                Calculator.OnItemBought(trapStoreItem, currencyContext.currencyType, price);
            }

            // Send change currency event
            switch (currency)
            {
                case CountableItemType.hc: ECO__HC_SINK(currencyContext); break;
                case CountableItemType.sc: ECO__SC_SINK(currencyContext); break;
                case CountableItemType.tc: ECO__TC_SINK(currencyContext); break;
                case CountableItemType.fc: ECO__TC_SINK(currencyContext); break;
            }

            EconomyContext context = new EconomyContext();
            context.storeItemRef = trapStoreItem;
            context.purchasedItemRef = trapStoreItem.item;
            context.itemId = fuseItemId;
            // The consumed amount is the evolution's item count, clamped to int range when logged.
            context.itemAmount = evolution.itemsCount;
            context.itemCategoryId = fuseItemCategory;
            context.sourceName = fuseItemId;

            Dictionary<string, string> data = MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem);
            data["source"] = fuseItemId;
            data["source_type"] = trapStoreItem == null ? trapStoreItem.typeName : trapStoreItem.category_id;
            
            LogEvent(
                "ECO",
                "ITEM_SINK",
                string.Empty,
                context.itemId,
                (int)(context.itemAmount <= int.MaxValue ? context.itemAmount : int.MaxValue),
                Calculator.GetLastPlayedMissionLevel(),
                data);
        }

        /// <summary>
        /// Reports the evolved trap as a FUSION/CRAFT source through the item-source helper, so any
        /// ad GUID stored under the store item id is also picked up.
        /// </summary>
        public void ECO__EvolutionTrapItem_Step_Fuse(StoreItemRef trapStoreItem)
        {
            string fuseItemId = string.Concat(trapStoreItem.item.id, "_up");
            string fuseItemCategory = "TRAP";

            EconomyContext context = new EconomyContext();
            context.storeItemRef = trapStoreItem;
            context.purchasedItemRef = trapStoreItem.item;
            context.itemId = fuseItemId;
            context.itemAmount = 1;
            context.itemCategoryId = fuseItemCategory;
            context.sourceName = "FUSION";

            Dictionary<string, string> itemData = get_ECO__ITEM_SOURCE_data_and_modify_context(context);
            itemData["item"] = fuseItemId;
            itemData["item_category"] = fuseItemCategory;
            itemData["source"] = "FUSION";
            itemData["source_type"] = "CRAFT";

            LogEvent("ECO", "ITEM_SOURCE", string.Empty, fuseItemId, 1, Calculator.GetLastPlayedMissionLevel(), itemData);
        }
        #endregion        
        
        #region NAV
        public void NAV__NAVIGATION(string screenTo)
        {
            // Only records the screen in Calculator; no event is sent.
            Calculator.SetNavigation(screenTo);
        }

        public void FIRST_GAMEPLAY()
        {
            // The load time is recorded on every call, but the event is sent at most once. The
            // flag is set after LogEvent returns, including when the event was only cached.
            Data.RecordGameLoadTime();
            if (!_firstGamePlayEventSent)
            {
                LogEvent(
                    "NAV",
                    "FIRST_GAMEPLAY",
                    string.Empty,
                    string.Empty,
                    null,
                    Calculator.GetLastPlayedMissionLevel(),
                    MergeDataForSOCEvents(string.Empty, string.Empty));
                _firstGamePlayEventSent = true;
            }
        }

        /// <summary>
        /// The navigation merge combines PLST, AB, NAV, DL, BDS, CPLST, CUW, PVP and WUS.
        /// </summary>
        Dictionary<string, string> MergeDataForNavigationEvents()
        {
            return Merge(GetDataGroupPLST(false),
                         GetDataGroupAB(),
                         GetDataGroupNAV(),
                         GetDataGroupDL(),
                         GetDataGroupBDS(false),
                         GetDataGroupCPLST(false),
                         GetDataGroupCUW(false),
                         GetDataGroupPVP(false),
                         GetDataGroupWUS());
        }
        #endregion

        #region DataGroups

        /// <summary>
        /// The data group wrappers pass straight through to Data; only the DL group comes from the
        /// deepLinking instance.
        /// </summary>
        Dictionary<string, string> GetDataGroupPLST(bool full)
        {
            return Data.GetDataGroupPLST(full);
        }

        Dictionary<string, string> GetDataGroupCPLST(bool full)
        {
            return Data.GetDataGroupCPLST(full);
        }

        Dictionary<string, string> GetDataGroupBDS(bool full)
        {
            return Data.GetDataGroupBDS(full);
        }

        Dictionary<string, string> GetDataGroupCUW(bool full)
        {
            return Data.GetDataGroupCUW(full);
        }

        Dictionary<string, string> GetDataGroupPVP(bool full)
        {
            return Data.GetDataGroupPVP(full);
        }

        Dictionary<string, string> GetDataGroupSOC()
        {
            return Data.GetDataGroupSOC();
        }

        Dictionary<string, string> GetDataGroupWUS()
        {
            return Data.GetDataGroupWUS();
        }

        Dictionary<string, string> GetDataGroupNAV()
        {
            return Data.GetDataGroupNAV();
        }

        Dictionary<string, string> GetDataGroupMB()
        {
            return Data.GetDataGroupMB();
        }

        Dictionary<string, string> GetDataGroupECO(EconomyContext context, EconomyTransaction transaction, bool full)
        {
            return Data.GetDataGroupECO(context, transaction, full);
        }

        Dictionary<string, string> GetDataGroupDL()
        {
            return deepLinking.GetDataGroupDL();
        }

        Dictionary<string, string> GetDataGroupAB()
        {
            return Data.GetDataGroupAB();
        }
        
        Dictionary<string, string> GetDataGroupAD(Calculator.ADContext context)
        {
            return Data.GetDataGroupAD(context);
        }

        Dictionary<string, string> GetDataGroupPUSH()
        {
            return Data.GetDataGroupPUSH();
        }

        Dictionary<string, string> GetDataGroupIAP(IAPContext context, bool full)
        {
            return Data.GetDataGroupIAP(context, full);
        }

        Dictionary<string, string> GetDataGroupAW()
        {
            return Data.GetDataGroupAW();
        }
        #endregion

        #region Event_Helpers
        /// <summary>
        /// Merges the IAP data once and reuses it for every sender and for IAP_SUCCESS. Sender
        /// revenue calls are made directly and skip the cache and throttling used by LogEvent, so
        /// they happen only if the sender list already exists.
        /// </summary>
        public void TrackRevenue(IAPContext context)
        {
            if (Integrity.IsJailbroken())
            {
                return;
            }

            Dictionary<string, string> data = MergeDataForIAPEvents(context);

            if (_senders != null)
            {
                // Balances are read once and clamped to int range before being passed to every
                // sender.
                long hc = Calculator.HardCurrencyBalance();
                long sc = Calculator.SoftCurrencyBalance();

                for (int i = 0; i < _senders.Count; ++i)
                {
                    _senders[i].TrackRevenue(
                        Calculator.GetLastPlayedMissionLevel(),
                        Calculator.IAPCost(context),
                        Calculator.IAPPack(context),
                        Calculator.GetLastPlayedMissionID(),
                        Calculator.GetLastPlayedMissionType(),
                        Calculator.GetLastPlayedMissionTier(),
                        hc <= int.MaxValue ? (int)hc : int.MaxValue,
                        sc <= int.MaxValue ? (int)sc : int.MaxValue,
                        Calculator.TimeInGame(),
                        data);
                }
            }

            LogEvent(
                    "IAP",
                    "IAP_SUCCESS",
                    string.Empty,
                    Calculator.IAPPack(context),
                    Calculator.IAPCost(context),
                    Calculator.GetLastPlayedMissionLevel(),
                    data);

            Kontagent.TrackRevenueInCents(Calculator.IAPCost(context));
        }

        /// <summary>
        /// Defaults the tutorial flag to false.
        /// </summary>
        public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data)
        {
            LogEvent(st1, st2, st3, name, value, level, data, false);
        }

        public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data, bool tutorial)
        {
            // Until every enabled sender and throttling are inited, events are only queued;
            // throttling is applied when they are replayed, not now.
            if (!AllWasInited())
            {
                _cachedEvents.Add(new EventData(st1, st2, st3, name, value, level, data, tutorial));
                return;
            }

            // Throttling can drop an event by its st1 and st2 before any sender sees it.
            if (!throttling.CanSendEvent(st1, st2))
            {
                return;
            }

            // Each sender receives the same dictionary instance.
            for (int i = 0; i < _senders.Count; ++i)
            {
                _senders[i].LogEvent(st1, st2, st3, name, value, level, data);
            }

            // Errors from the static Kontagent call are logged and reported but not rethrown;
            // errors thrown by senders above are not caught.
            try
            {
                Kontagent.LogEvent(name, new KontagentEvent().V(value).L(level).St1(st1).St2(st2).St3(st3).AddData(data));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("DDD: KontagentSender.LogEvent -> " + e);
                CustomAndroidUtils.Instance.ApteligentLogHandledException(e);
            }
        }

        /// <summary>
        /// Returns a new dictionary; null inputs are skipped and the first value for a key wins.
        /// Merge({a:1}, null, {a:2, b:3}) gives {a:1, b:3}, so callers list the higher-priority
        /// groups first.
        /// </summary>
        public static Dictionary<string, string> Merge(params Dictionary<string, string>[] datas)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            foreach (Dictionary<string, string> data in datas)
            {
                if (data == null)
                {
                    continue;
                }

                foreach (string s in data.Keys)
                {
                    if (!res.ContainsKey(s))
                    {
                        res.Add(s, data[s]);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Creates the list with one sender on the first call only; later calls keep the existing
        /// list.
        /// </summary>
        void TryAddSenders()
        {
            if (_senders == null)
            {
                _senders = new List<IAnalyticSender>();
                _senders.Add(new ZenmetorAnalyticSender());
            }
        }

        void UpdateLeaderboards(string leaderboardId, List<string> clans, Action<GetLeaderboardEntriesMessage> onResponse)
        {
            // While a request is in flight, new requests are dropped and their callbacks never
            // run.
            if (_leaderboardInSync)
            {
                return;
            }

            _leaderboardInSync = true;

            Env.gluon.GetLeaderboardClanEntries(leaderboardId, clans, (resp) =>
            {
                // The flag is cleared before the callback runs, so a callback that calls
                // OnWarStateUpdated can issue the next request.
                _leaderboardInSync = false;
                LangUtils.InvokeEvent(onResponse, resp);
            });
        }

        /// <summary>
        /// Events held while senders or throttling are not yet inited, replayed in arrival order by
        /// SendCachedEvents.
        /// </summary>
        List<EventData> _cachedEvents = new List<EventData>();

        /// <summary>
        /// Replays through LogEvent, so throttling now applies. Update calls this only after
        /// AllWasInited returned true, so the replayed events are sent and not queued again.
        /// </summary>
        void SendCachedEvents()
        {
            for (int i = 0; i < _cachedEvents.Count; ++i)
            {
                LogEvent(
                    _cachedEvents[i].st1,
                    _cachedEvents[i].st2,
                    _cachedEvents[i].st3,
                    _cachedEvents[i].name,
                    _cachedEvents[i].value,
                    _cachedEvents[i].level,
                    _cachedEvents[i].data,
                    _cachedEvents[i].tutorial
                    );
            }
            _cachedEvents.Clear();
        }

        /// <summary>
        /// Disabled senders are ignored. A non-null but empty list leaves the result to
        /// throttling's wasInited flag.
        /// </summary>
        bool AllWasInited()
        {
            if (_senders == null)
            {
                return false;
            }

            for (int i = 0; i < _senders.Count; ++i)
            {
                if (_senders[i].enabled && !_senders[i].inited)
                {
                    return false;
                }
            }

            return throttling.wasInited;
        }

        /// <summary>
        /// A queued LogEvent call. The data field holds the caller's dictionary reference, so
        /// changes made to it before replay are sent.
        /// </summary>
        class EventData
        {
            public string st1;
            public string st2;
            public string st3;
            public string name;
            public int? value;
            public int? level;
            public Dictionary<string, string> data;
            public bool tutorial;

            public EventData(string nst1, string nst2, string nst3, string n, int? v, int? l, Dictionary<string, string> d, bool t)
            {
                st1 = nst1;
                st2 = nst2;
                st3 = nst3;
                name = n;
                value = v;
                level = l;
                data = d;
                tutorial = t;
            }
        }
        #endregion
    }
}
