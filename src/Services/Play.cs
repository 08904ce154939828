/*
 * Keeps the client's parsed reference data and the play rules built on top of it, and links
 * gameplay events to server commands, UI messages and clan state. A reference stream is parsed and
 * assigned first. AssignGameState then needs that reference, because it converts the state and
 * builds ClientPlayRules and EndlessModeNetflow from it. The service passes itself to
 * ClientPlayRules as the callback receiver. The On* handlers turn item, power and currency changes
 * into GameMessenger messages and updates to the current clan member. RefreshAllReferences
 * rebuilds the store-item caches, StartMission and FinishMission round-trip with the server, and
 * Reset clears the caches and any pending VIP check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LZ4Sharp;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.SoundManager;
using Zenmetor.Localization;
using AJavaTools;
using Zenmetor.JSON;

using Zenmetor.ContractKiller3.Game.Store;

namespace Services
{
    public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
    {
        
        private const string PVP_EVENT_REWARDS_FOR_SHOW = "PVP_EVENT_REWARDS_FOR_SHOW_NEW";
        private const string CLANWARS_SEASON_REWARDS_FOR_SHOW = "CLANWARS_SEASON_REWARDS_FOR_SHOW";
        private const string UPGRADE_STARTED_WITH_TIMER = "UPGRADE_STARTED_WITH_TIMER_5_0_2";
        private const string SUPPORT_DRONE_INFO_BEFORE_TUTORIAL = "SUPPORT_DRONE_INFO_BEFORE_TUTORIAL";
        /// <summary>
        /// PlayerPrefs key for the id of the CVA offer whose video was available after the last
        /// finished mission. StartMission clears it to an empty string, and FinishMission's server
        /// callback sets it.
        /// </summary>
        private const string CVA_OFFER_ID = "cva_offer_id";
        private const string EARLY_UNLOCK_PREFIX = "early_unlock_";
        private const string STORE_ITEM_MARK_PREFIX = "item_mark_";
        private const string PVP_PACKS_COMMON_REF_ID = "pvp_requirement_packs";
        private const string WHATS_NEW_PATH_REF_ID = "whats_new_dialog_path";
        private const string WHATS_NEW_PLAYER_PREF_ID = "whats_new_dialog";
        private const string CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID = "local_setting_challenge_notification_enabled";
        private const string HC_CONFIRM_ENABLED = "hc_confirm_enabled";
        
		List<string> _activeCVAMessagesDialogs = new List<string>();
        
        /// <summary>
        /// Fired through LangUtils.InvokeEvent after the matching power change. Reset sets them to
        /// null, so subscribers must register again after a reset.
        /// </summary>
        public Action attackPowerChanged;
        public Action basePowerChanged;
        public Action supportDronePowerChanged;
        
        public IClientRuntimeReference reference;
        public PlayRules rules;
        public EndlessModeNetflow endless;
        
        /// <summary>
        /// Built with OrderBy in RefreshAllReferences, so it is a deferred query over that
        /// refresh's list and sorts by Get_order each time it is enumerated. It is null after Reset
        /// until the next refresh.
        /// </summary>
        private IEnumerable<StoreItemRef> _orderedStoreItems;
        private MissionRef _lastCompletedMissionRef;
        private OpponentStatsPVP _lastDuelOpponentStats;
        /// <summary>
        /// Store items that have at least one of five badge texts set, sorted by sale order. The
        /// list is rebuilt on each reference refresh and emptied by Reset.
        /// </summary>
        private List<StoreItemRef> _overridenBadgedStoreItems = new List<StoreItemRef>();

        private float GluonMailTimeout = 5.0f;
        
        public bool NetworkCommunicationAllowed
        {
            get
            {
                // False while EnvFlags.GameplayRunning is set, which StartMission sets before
                // sending its command.
                return !Env.flags.Has(EnvFlags.GameplayRunning);
            }
        }

        // Assigning reference
        public IFunc<IClientRuntimeReference> AssignReference(Stream referenceContent)
        {
            // The assignment is attached to the parse operation through Transformation.Finally.
            // The inner overload skips Env.OnReferenceAssigned when the result is null.
            return Transformation.Finally(ParseReferenceData(referenceContent),
                (func) => {
                    AssignReference(func.result);
                }
            );
        }

        // Assigning gamestate
        public void AssignGameState(GameState gameState)
        {
            // The state is converted to the newest format before the rules see it, which needs the
            // reference to be assigned already.
            gameState = GameStateVersioning.ConvertToNewest(gameState, reference);
            rules = new ClientPlayRules(reference, Env.store, gameState, this);
            ApplyGameSettings(gameState.gameSettingsData);
            // Built from the new rules, so it must come after the rules are created.
            endless = new EndlessModeNetflow(rules);
            //after we initialize gamestate and endless - we may report endless score for leaderboards
            ScoreReporter.ReportScore();
        }

        // Assigning reference
        public void AssignReference(IClientRuntimeReference referenceToAssign)
        {
            reference = referenceToAssign;
			
            if (reference != null)
            {
                Env.OnReferenceAssigned();
            }
        }

        public IOperation CacheAllReferences()
        {
            // Hands post-load processing to the assigned reference, so a reference must be
            // assigned before this is called.
            return reference.postLoadProcess();
        }

        /// <summary>
        /// Refreshes every reference entity, then rebuilds the badge and ordering caches. If any
        /// step throws, the exception is logged, a restart-type network error dialog is raised, and
        /// the same exception is returned.
        /// </summary>
        public IOperation RefreshAllReferences()
        {
            // Note: we need to refresh ALL entities not just store items, because some entities are very old and does not supports reflection
            return Catching.Catch(reference.RefreshEntities().
                Finally(new Action<IOperation>((op) =>
            {
                // cleanup caches
                _cachedPvpRequiredPacks.Clear();
                // Both caches are cleared before refilling so that repeated refreshes do not stack
                // duplicate entries.
                _overridenBadgedStoreItems.Clear();

                // fill caches
                List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
                for (int i = 0; i < storeItems.Count; ++i) {
                    StoreItemRef storeItem = storeItems[i];
                    // An item counts as badged if any of the five badge texts is non-empty. Once
                    // setBadged is true, the || short-circuits the remaining getters.
                    bool setBadged = !string.IsNullOrEmpty(storeItem.Get_lid_badge_text());
                    setBadged = setBadged || !string.IsNullOrEmpty(storeItem.Get_lid_category_badge_text());
                    setBadged = setBadged || !string.IsNullOrEmpty(storeItem.Get_lid_craft_badge_text());
                    setBadged = setBadged || !string.IsNullOrEmpty(storeItem.Get_lid_store_badge_text());
                    setBadged = setBadged || !string.IsNullOrEmpty(storeItem.Get_lid_box_badge_text());
                    if (setBadged) {
                        _overridenBadgedStoreItems.Add(storeItem);
                    }
                }
                // Sorts ascending by sale order, so items with sale orders 3, 1, 2 end up as 1, 2,
                // 3. List.Sort is not stable, so items with equal sale orders may come out in any
                // order.
                _overridenBadgedStoreItems.Sort(new Comparison<StoreItemRef>(
                     (StoreItemRef a, StoreItemRef b) =>
                     {
                         return a.Get_sale_order().CompareTo(b.Get_sale_order());
                     }
                ));

				// OrderBy is deferred, so nothing is sorted until _orderedStoreItems is
				// enumerated.
				_orderedStoreItems = storeItems.OrderBy(i => i.Get_order());
            }))).
                On<Exception>(new Func<Exception, Exception>(ex =>
            {
                // The exception is logged as handled, and the network watchdog gets a restart
                // dialog description before the exception is passed back unchanged.
                Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
                NetworkErrorDesc desc = new NetworkErrorDesc();
                desc.printoutUI = "Error on validate overrides.";
                desc.caption = Strings.GetParticularString("Dialog caption for network error", "Cannot Connect to Server");
                desc.message = Strings.GetParticularString("Dialog message for network error", "Please check your internet connection, then restart the game");
                desc.dialogType = ErrorDialogType.Restart;
                Env.networkWatchdog.ErrorDispatch(desc);
                return ex;
            })).Done();
        }


        public void FinalizeReferenceLoading()
        {
            reference.ResetReflectionCache();
        }
		
		// Resetting state service (Resets state to a non-play condition)
        public void Reset()
        {
            // Clears subscribers, pending VIP-check state and all caches. The reference itself
            // stays; ResetReference releases it.
            basePowerChanged = null;
            supportDronePowerChanged = null; 
            attackPowerChanged = null;
            // The running VIP sequence is terminated before the field is nulled, so it cannot
            // reach CheckAndProcessPendingVIPEventRewards after the reset. Clearing both flags
            // lets the next currency change start a new check.
            if (_checkVIPEventSequence != null)
            {
                _checkVIPEventSequence.Terminate();
            }
            _checkVIPEventCommandInProgress = false;
            _checkVIPEventInProgress = false;
            _activeCVAMessagesDialogs.Clear();
            _overridenBadgedStoreItems.Clear();
            _orderedStoreItems = null;
            _cachedPvpRequiredPacks.Clear();
            _completedMissions.Clear();
            _blockingMap.Clear();
            _lastCompletedMissionRef = null;
            _lastDuelOpponentStats = null;
            _checkVIPEventSequence = null;
        }
        
        public void ResetReference()
        {
            // Only a ReferenceWrapper is released and nulled. Any other implementation is left
            // assigned.
            if (reference != null && reference is ReferenceWrapper)
            {
                (reference as ReferenceWrapper).ReleaseReference();
                reference = null;
            }
        }

        public GameState CloneState()
        {
            // Copies the state by encoding it to JSON and decoding it again. The copy is a
            // separate object graph, so editing it does not change rules.gameState.
            GameState newState = JSONCodec.Decode<GameState>(JSONCodec.Encode(rules.gameState, true), "Zenmetor.ContractKiller3.Game.Server.");
            return newState;
        }

        /// <summary>
        /// Records analytics, applies the purchase to the rules, broadcasts MessageIAPPurchaised,
        /// and then may show a confirmation dialog depending on the bought item's type.
        /// </summary>
        public void AddPurchaisedIAP(IAPRef iap)
        {
            StoreItemRef storeItem = Env.play.reference.Find<StoreItemRef>(iap.Get_store_item_id());

            IAPRewardRef iapRewardRef = rules.GetIAPRewardRef(iap);
            ItemPackRef packRef = null;
            if (iapRewardRef != null) {
                packRef = reference.Get<ItemPackRef>(iapRewardRef.pack_id);
            }

            // Acquisition and sink analytics run only when the store item is missing or is not a
            // currency. The reward pack, when present, is reported in place of the store item.
            if (storeItem == null || !(storeItem.item is CurrencyRef)) {
				StoreItemRef iapAnalyticsRef = packRef == null ? storeItem : packRef;
                if (iapAnalyticsRef != null) {
					long iapHCAmount = 0;
					// A discounted item reports its sale price. For example, an item with
					// sale_percent 20 reports Get_new_price_HC, while sale_percent 0 reports
					// Get_price_HC.
					if (iapAnalyticsRef.sale_percent > 0) {
						iapHCAmount = iapAnalyticsRef.Get_new_price_HC();
					} else {
						iapHCAmount = iapAnalyticsRef.Get_price_HC();
					}
					// Economy analytics, hc acquisition
					Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(iapHCAmount, CountableItemType.hc, EventSource.IAP, iapAnalyticsRef, iapAnalyticsRef.id);

					// what we bought in IAP, HC sink
					Analytics.EconomyContext context = new Analytics.EconomyContext();
					context.currencyAmount = iapHCAmount;
					context.currencyType = CountableItemType.hc;
					if (iapAnalyticsRef != null) {
						context.storeItemRef = iapAnalyticsRef;
						context.purchasedItemRef = iapAnalyticsRef.item;
						context.itemId = iapAnalyticsRef.item.id;
						context.itemCategoryId = iapAnalyticsRef.Get_category_id();
						context.itemAmount = 1;
						context.sourceName = "IAP";
					}
					Env.gameAnalytics.ECO__HC_SINK(context);
                }
            }

            // economy pack analytics, gifts
            if (packRef != null) {
                // Pack source analytics run whenever a reward pack exists, including for currency
                // store items.
                Env.gameAnalytics.ECO__ITEM_SOURCE(packRef, EventSource.IAP, iapRewardRef.pack_id);
            }

            // The purchase reaches the rules only after analytics, so the analytics use the prices
            // and refs from before the purchase.
            rules.PurchaseIAP(iap);
            GameMessenger.Get<MessageIAPPurchaised>().Send();
            //starter pack
            if (storeItem == null) {
                return;
            }
            // Weapons and body skins get no dialog here, because OnAddWeapon and OnAddBodySkin
            // queue their own dialogs.
            if (storeItem.item is PlayerWeaponRef || storeItem.item is PlayerBodySkinRef) {
                //showing dialogs after adding
            } else if (storeItem.item is CurrencyRef || storeItem.item is ArmorRef || storeItem.item is ICountableRef) {
                // Amazon builds skip the purchase confirmation dialog.
                if (!AJavaTools.Properties.IsBuildAmazon()) {
                    IAPPurchaisedDialog.Create(storeItem.id);
                }
            }
        }
        
        /// <summary>
        /// Volumes are switched hard to 1 or 0. They are left untouched while a Fyber or video-ad
        /// offer is enabled, but the sensitivity message is always sent.
        /// </summary>
        public void ApplyGameSettings(GameSettingsData settings)
        {
            // Apply sound settings only if fyber is NOT enabled.
            if ((Env.fyber == null || !Env.fyber.offerEnabled) &&
                (Env.videoAds == null || !Env.videoAds.offerEnabled))
            {
                //Sounds
                {
                    SoundManager.Instance.VolumeMusic = settings.MusicEnabled ? 1 : 0;
                    SoundManager.Instance.VolumeSounds = settings.SoundsEnabled ? 1 : 0;
                }
            }
            
            //Sensivity level
            GameMessenger.Get<MessageSensitivityChanged>().Send(settings.SensivityLevel);
        }

        private IFunc<IClientRuntimeReference> ParseReferenceData(Stream data)
        {
            // A stream that begins with the binary config header is parsed as binary, and anything
            // else goes to the default parser. The stream is disposed after parsing, and the
            // result is wrapped in a ReferenceWrapper.
            Reference reference = BinaryConfigHeader.DataStartsWith(data) ? new BinaryReference() : new Reference();
            return reference.ParseTables(data).
                Do(_ => data.Dispose()).ToFunc(_ => (IClientRuntimeReference)new ReferenceWrapper(reference));
        }

        
        public void OnAddCountable(string itemId)
        {
            // Sends the new total count from the inventory, not the amount that was added.
            GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, rules.gameState.Inventory.GetCountableItemCount(itemId));
        }
        
        public void OnAddWeapon(string itemId)
        {
            // The weapon is added to the player before the message is sent. The brag dialog is
            // queued to show in the menu, and the Facebook brag analytic fires only when the
            // dialog reports success.
            PlayerWeaponRef weaponRef = reference.Get<PlayerWeaponRef>(itemId);
            Env.player.AddWeapon(reference, weaponRef);

            GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
            ScreensManager.ShowDialogInMenu(delegate
            {
                Zenmetor.ContractKiller3.Facebook.NewWeaponDialog.Create(weaponRef, success =>
                {
                    if (success) Env.gameAnalytics.SOC_FB_BRAG(Zenmetor.ZenmetorAnalytic.Facebook.BragType.Gun);
                }); 
            });
        }
        
        public void OnSetSupportDrone(string itemId)
        {
        }
        
        public void OnAddSupportDroneWeapon(string itemId)
        {
            GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
        }
        
        public void OnEquipItem(string itemId)
        {
            GameMessenger.Get<MessageItemEquipped>().Send(itemId);
        }
        
        /// <summary>
        /// The new dictionary object is stored on the current clan member only while the player is
        /// in a clan.
        /// </summary>
        public void OnTrapLevelsChanged(Dictionary<string, int> newTrapLevels)
        {
            if (Env.clan.rules.IsInClan())
            {
                ClanMemberState state = Env.clan.rules.GetCurrentMember();
                state.trapLevels = newTrapLevels;
                GameMessenger.Get<MessageClanPlayerChanged>().Send(state.player_info.playerId);
            }
        }
        
        /// <summary>
        /// The clan member copy and the clan message are updated only inside a clan, but
        /// attackPowerChanged always fires.
        /// </summary>
        public void OnAttackPowerChanged(long power)
        {
            if (Env.clan.rules.IsInClan())
            {
                ClanMemberState state = Env.clan.rules.GetCurrentMember();
                state.attackPower = power;
                GameMessenger.Get<MessageClanPlayerChanged>().Send(state.player_info.playerId);
            }
            LangUtils.InvokeEvent(attackPowerChanged);
        }
        
        public void OnBasePowerChanged(long power, RoomWaveSet.RoomSetType roomSetType)
        {
            if (Env.clan.rules.IsInClan())
            {
                ClanMemberState state = Env.clan.rules.GetCurrentMember();
                state.basePower = power;
                GameMessenger.Get<MessageClanPlayerChanged>().Send(state.player_info.playerId);
            }
            LangUtils.InvokeEvent(basePowerChanged);
        }
        
        /// <summary>
        /// Drone power is recomputed from the inventory instead of being passed in. Unlike the
        /// other power handlers, this one sends no MessageClanPlayerChanged.
        /// </summary>
        public void OnDronePowerChanged()
        {
            if (Env.clan.rules.IsInClan())
            {
                long supportDronePower = InventoryUtils.GetCurrentSupportDronePower(reference, rules.gameState.Inventory);
                ClanMemberState state = Env.clan.rules.GetCurrentMember();
                state.supportDronePower = supportDronePower;
            }
            LangUtils.InvokeEvent(supportDronePowerChanged);
        }
        
        /// <summary>
        /// Shared state for the deferred VIP reward check started by OnCurrencyAmountChanged and
        /// cleared by Reset.
        /// </summary>
        ActionSequence _checkVIPEventSequence;
        bool _checkVIPEventCommandInProgress = false;
        bool _checkVIPEventInProgress = false;
        
        /// <summary>
        /// Broadcasts the new amount, then schedules a VIP reward check that waits one frame and
        /// then waits until the menu is shown and no VIP command is running.
        /// </summary>
        public void OnCurrencyAmountChanged(CountableItemType currency, long newAmount)
        {
            GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(currency), newAmount);

            // After the sequence's first step has set this flag, further currency changes return
            // here until the final step clears it, so a burst of changes leads to a single check.
            if ( _checkVIPEventInProgress ) {
                return;
            }

            _checkVIPEventSequence = new ActionSequence(
                new ActionCall(() =>
                {
                    _checkVIPEventInProgress = true;
                }),
                new ActionWait1Frame(),
                new ActionTrigger(() =>
                {
                    return ScreensManager.IsInMenu() && !_checkVIPEventCommandInProgress;
                }),
                new ActionCall(() =>
                {
                    // The flag is cleared before the check runs, so currency changes caused by the
                    // check can schedule another one.
                    _checkVIPEventInProgress = false;
                    CheckAndProcessPendingVIPEventRewards();
                })
            );
            _checkVIPEventSequence.Start();
        }
        
        public void OnAddWatchdogItem(string itemId)
        {
            // Registers the first gamestate watchdog item whose Id matches, using the current
            // server time.
            Env.watchdog.AddWatcher(rules.gameState.WatchdogItems.Find(wd => wd.Id == itemId), Env.serverTime.UtcNow);
            GameMessenger.Get<MessageWatchdogItemAdded>().Send(itemId);
        }
        
        public void OnExperienceChanged(int addedExp)
        {
            Env.clan.ProcessPlayerExperienceChanged(addedExp);
        }
        
        public void OnPVPWinPointsChanged(int addedVP)
        {
            Env.clan.ProcessPlayerVPChanged(addedVP);
        }

        /// <summary>
        /// Cleared by Reset. The PVP pack cache is also cleared on each reference refresh.
        /// </summary>
        private List<string> _cachedPvpRequiredPacks = new List<string>();
        private Dictionary<string, MCCData> _completedMissions = new Dictionary<string, MCCData>();
        private Dictionary<string, List<MissionRef>> _blockingMap = new Dictionary<string, List<MissionRef>>();
        
        public void OnAddBodySkin(string itemId)
        {
            GameMessenger.Get<MessageBodySkinAdded>().Send(itemId);
            // Looked up through the rules' reference rather than this service's field. The skin
            // dialog ignores its result.
            var skin = Env.play.rules.reference.Find<PlayerBodySkinRef>(itemId);
            ScreensManager.ShowDialogInMenu(delegate
            {
                NewPlayerSkinDialog.Create(skin, success => { });
            });
        }
        
        /// <summary>
        /// Pauses help notifications, clears the stored CVA offer id and sets GameplayRunning,
        /// which turns NetworkCommunicationAllowed off. The mission is applied to the rules only
        /// when the server responds.
        /// </summary>
        public void StartMission(string id)
        {
            Env.helpShift.PauseDisplayNotifications();
            PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
            Env.flags.Set(EnvFlags.GameplayRunning);
            Env.cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters
            {
                missionID = id
            },
            delegate(Cmd_startMission.Response s)
            {
                rules.StartMission(id, Env.serverTime.UtcNow);
                if (reference.Get<MissionRef>(id) is PVPWalledGardenBotRef)
                {
                    // Walled-garden bot missions broadcast the energy bar count after the mission
                    // has started.
                    GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
                }
				
                if ( PrototypeGame.Mission != null && PrototypeGame.Mission.IsPVP ) {
                    Env.gameAnalytics.PROG__MISSION_STARTED__PVP(0);
                } else {
                    Env.gameAnalytics.PROG__MISSION_STARTED();
                }
            });
        }
        
        public void FinishMission(MissionResult missionResult)
        {
			// Resets the per-mission display flags before the result is sent.
			Env.staticData.LastMissionCompleted = missionResult.win;
			Env.staticData.MapChangesShowed = false;
			Env.staticData.RateMeShowed = false;
            DialogWait.ShowModal();
            
            // Store objective result before doing anything
            ObjectiveResult objectiveResult = GameplayController.ObjectiveController.Objective.Result;
            // The objective result is saved before the command is sent, so it is kept even if the
            // response never arrives.
            PlayerPrefs.SetInt("LastMissionObjectiveResult", (int)objectiveResult);
            bool missionForfeited = objectiveResult == ObjectiveResult.Forfeit;
            CVAOfferRef offer = rules.GetCVAOffer(missionResult.win);
            // A video counts as available only if the mission was not forfeited, an offer exists,
            // and the ad is preloaded for the first zone id that contains the lowercased
            // environment name.
            bool isOfferVideoAvailable = !missionForfeited && offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());

            Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters()
            {
                result = missionResult,
                isOfferVideoAvailaible = isOfferVideoAvailable
            }, delegate(Cmd_finishMission.Response response)
            {
                // Server time is updated before the completion handler runs. The response's win
                // flag is overwritten with the local result.
                Env.serverTime.UpdateServerTime(response.serverTime);
                response.win = missionResult.win;
                OnFinishMissionCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);
                // The offer id is stored only when a video was available, and StartMission clears
                // it again.
                if (isOfferVideoAvailable) PlayerPrefs.SetString(CVA_OFFER_ID, offer.id);
                Env.helpShift.ResumeDisplayNotifications();
            });
        }
    }
}
