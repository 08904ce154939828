/*
 * Turns server mail into in-game rewards. Partner-currency mail sums unread hard currency into one
 * dialog. CVA offer mail opens offer dialogs and claims offer rewards. PVP event mail grants rank
 * or score rewards once the server confirms the mail as read. Env.mail marks ids read and
 * validates them as removed, while Calculator's registered-mail record keeps analytics from
 * reporting a mail twice. The same partial class also answers optional-asset and DLC-pack
 * availability queries, caches the PVP pack list in _cachedPvpRequiredPacks, builds per-instance
 * store entries for support drone weapons in a coroutine, and hands finished missions and duels on
 * to ProcessFinishMission or ProcessFinishDuel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Gluon;
using Analytics;
using zenmetor.Gluon.Actions;
using UnityEngine;
using Object = System.Object;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using JSONCodec = Zenmetor.JSON.JSONCodec;

namespace Services
{
    public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
    {
        /// <summary>
        /// Only unread messages count toward the total and the id list; for example, unread mails
        /// gaining 5 and 10 plus a read one gaining 7 give a dialog for 15. When the total is zero
        /// or less it returns at once, so no dialog is shown and nothing is marked or validated.
        /// </summary>
        public void AddPartnerCurrencyFrom(IEnumerable<MailMessage> messages)
        {
            int totalHc = 0;
            List<string> ids = new List<string>();
            foreach (MailMessage message in messages)
            {
                CurrencyNotifyBody data = JSONCodec.Decode<CurrencyNotifyBody>(message.body, "Zenmetor.ContractKiller3.Game.Server.");
                if (!message.isRead)
                {
                    ids.Add(message.id);
                    totalHc += data.gainHc;
                }
            }

            if (totalHc <= 0)
                return;

            // The first callback credits the currency, reports analytics and marks the mail read.
            // The second callback ignores its bool and only validates the ids as removed, so
            // declining grants nothing and leaves the mails unread on the server.
            HardCurrencyDialog.Create(totalHc,
                () =>
                {
                    // The amount credited is the totalHc captured when the dialog was created, not
                    // a fresh sum.
                    rules.AddCurrency(totalHc, CountableItemType.hc, EventSource.CVA, false);
                    // The analytics total is summed again over every message, read or unread,
                    // counting only mails Calculator has not registered and registering each one.
                    // A later call therefore skips them. With unregistered unread 5 and
                    // unregistered read 7, the player is credited 5 and 12 is reported.
                    int allHC = 0;
                    foreach (MailMessage message in messages)
                    {
                        CurrencyNotifyBody data = JSONCodec.Decode<CurrencyNotifyBody>(message.body, "Zenmetor.ContractKiller3.Game.Server.");
                        if (!Calculator.IsKontagentAlreadyRegisterMail(message.id))
                        {
                            allHC += data.gainHc;
                            Calculator.RegisterMail(message.id);
                        }
                    }
                    Env.gameAnalytics.AD__AD_CONVERSION(allHC);

                    // Only the unread ids collected before the dialog are marked read and then
                    // validated as removed, in that order.
                    Env.mail.MarkMailAsReadCGS(ids, null);

                    Env.mail.ValidateRemovedMails(ids);
                },
                (bool p) =>
                {
                    Env.mail.ValidateRemovedMails(ids);
                });
        }

        /// <summary>
        /// While a CVA offer wait dialog is active, every passed message id, read or not, is only
        /// validated as removed: no offer is processed, no analytics fire and nothing is marked
        /// read.
        /// </summary>
        public void AddRewardFrom(IEnumerable<MailMessage> messages)
        {
            CVAOfferDialog cvaOfferWaitDialog = CVAOfferDialog.GetActiveWaitDialog();
            if (cvaOfferWaitDialog != null)
            {
                Env.mail.ValidateRemovedMails(messages.ToList().ConvertAll(t => { return t.id; }));
                return;
            }

            List<string> ids = new List<string>();

            foreach (MailMessage message in messages)
            {
                if (!message.isRead)
                    ids.Add(message.id);

                // The old registration flag is kept before registering, so ProcessCVAOffers
                // reports analytics only for a mail seen for the first time.
                bool analyticRegisteredMail = Calculator.IsKontagentAlreadyRegisterMail(message.id);
                if (!analyticRegisteredMail)
                    Calculator.RegisterMail(message.id);

                // Only the "CVAOffer" subject produces offers; other messages are just registered
                // and, if unread, marked read and removed.
                if (message.subject == "CVAOffer")
                {
                    CVAOfferNotifyBody message_body = JSONCodec.Decode<CVAOfferNotifyBody>(message.body, "Zenmetor.ContractKiller3.Game.Server.");
                    ProcessCVAOffers(message_body, analyticRegisteredMail, message);
                }
            }
            // Mails that were already read are left out of both calls.
            Env.mail.MarkMailAsReadCGS(ids, null);
            Env.mail.ValidateRemovedMails(ids);
        }

        /// <summary>
        /// For each offer id, a found offer gets a dialog. Analytics fire per offer only when the
        /// mail was unregistered on entry to AddRewardFrom, and the reward is claimed through rules
        /// only for unread mail. Reprocessing read mail can therefore reopen dialogs without
        /// claiming again.
        /// </summary>
        public void ProcessCVAOffers(CVAOfferNotifyBody message_body, bool analyticRegisteredMail, MailMessage message)
        {
            for (int i = 0; i < message_body.offersIds.Count; i++)
            {
                CVAOfferRef cva_offer = reference.Find<CVAOfferRef>(message_body.offersIds[i]);

                if (cva_offer != null)
                {
                    //Try to restore reward for cva offer
                    if (cva_offer is CVAMissionDoubleRewardRef)
                    {
                        // The offer's reward becomes the reward_id_win of the last mission in
                        // doubleRewardCVAMissions. With an empty list or an unknown mission id,
                        // the offer keeps its current rewardItemId. The ref object from reference
                        // is changed in place.
                        if (rules.gameState.doubleRewardCVAMissions.Count > 0)
                        {
                            string missionID = rules.gameState.doubleRewardCVAMissions[rules.gameState.doubleRewardCVAMissions.Count - 1];
                            MissionRef mission = reference.Find<MissionRef>(missionID);
                            if (mission != null)
                                cva_offer.rewardItemId = mission.reward_id_win;
                        }
                    }

                    // The id is copied into a local so the dialog callbacks can remove it from
                    // _activeCVAMessagesDialogs when the dialog closes.
                    string messageId = message.id;

                    if (cva_offer is CVAFreeItemsRef)
                    {
                        // The mystery box is the first entry in mystery_box_id of the free-spin
                        // ref looked up by rewardItemId; Get is used here rather than Find.
                        string mbId = Env.play.reference.Get<MysteryBoxFreeSpinRef>(cva_offer.rewardItemId).mystery_box_id[0];
                        _activeCVAMessagesDialogs.Add(messageId);
                        CVAOfferDialog.Create(cva_offer,
                                CVAOfferDialog.DialogType.FREE_ITEMS,
                                delegate
                                {
                                    BaseScreen currentScreen = ScreensManager.Instance.GetCurrentScreen();
                                    StoreScreen storeScreen = currentScreen as StoreScreen;
                                    // If the store is already showing mystery-box content, it is
                                    // reopened in place. Otherwise the store is switched to with
                                    // the box's category as default, and the box is selected once
                                    // the screen is set up.
                                    if (storeScreen != null &&
                                        (storeScreen.GetCurrentStoreScreenContent() as StoreScreenContentMysteryBox) != null)
                                    {
                                        storeScreen.Reopen(null);
                                    }
                                    else
                                    {
                                        ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault(Env.play.reference.Get<MysteryBoxRef>(mbId).category_id), s =>
                                            (s as StoreScreen).SelectStoreItem(mbId));
                                    }

                                    _activeCVAMessagesDialogs.Remove(messageId);
                                });
                    }
                    else
                    {
                        // A reward dialog opens only when the offer names a reward item and no
                        // dialog is open yet for this message id, so processing the same mail
                        // twice does not stack dialogs.
                        if (!string.IsNullOrEmpty(cva_offer.rewardItemId) &&
                            !_activeCVAMessagesDialogs.Contains(message.id))
                        {
                            _activeCVAMessagesDialogs.Add(messageId);
                            CVAOfferDialog.Create(cva_offer,
                                    CVAOfferDialog.DialogType.REWARD, () => { _activeCVAMessagesDialogs.Remove(messageId); });
                        }
                    }
                }

                if (!analyticRegisteredMail)
                    Env.gameAnalytics.AD__AD_CONVERSION(cva_offer);

                // The claim uses the offer id and the current server time.
                if (!message.isRead)
                {
                    rules.GetCVAOfferReward(message_body.offersIds[i], Env.serverTime.UtcNow);
                }
            }
        }


        /// <summary>
        /// Non-bracket events have no bracket, so an empty bracket id is passed through.
        /// </summary>
        public void PVPEventFinished(PVPEventFinishedBody body, string mailID)
        {
            PVPEventFinished(body.leaderboard, string.Empty, body.leaderboardRank, body.clanLeaderboardRank, mailID);
        }

        public void PVPBracketEventFinished(PVPBracketEventFinishedBody body, string mailID)
        {
            PVPEventFinished(body.leaderboard, body.bracketId, body.leaderboardRank, body.clanLeaderboardRank, mailID);
        }

        /// <summary>
        /// All reward work waits for the server to confirm the mail as read; when the event ref is
        /// not found, the callback only validates the mail as removed. Ranks are narrowed from long
        /// to int before being saved in Calculator.
        /// </summary>
        public void PVPEventFinished(string eventId, string bracketId, long rank, long clanEventRank, string mailID)
        {
            PVPEventRef eventRef = reference.Find<PVPEventRef>(eventId);
            Env.mail.MarkMailAsReadCGS(mailID, () =>
            {
                Env.mail.ValidateRemovedMail(mailID);
                if (eventRef != null)
                {
                    if (eventRef.eventType != EventType.PVPBracketEvent)
                    {
                        // The saved ranks stay set only while the clan reward (flag true) and then
                        // the personal reward are computed and queued; both are reset to 0
                        // afterwards.
                        Calculator.SaveGlobalEventRank((int)rank);
                        Calculator.SaveClanEventRank((int)clanEventRank);
                        Calculator.FinishPVPEvent(eventId);
                        var clanReward = rules.PVPEventFinished(clanEventRank, eventId, true, Env.serverTime.UtcNow);
                        if (clanReward != null)
                        {
                            AddPVPEventRewardToList(clanReward.id, clanEventRank, eventId, true);
                        }
                        var reward = rules.PVPEventFinished(rank, eventId, false, Env.serverTime.UtcNow);
                        if (reward != null)
                        {
                            AddPVPEventRewardToList(reward.id, rank, eventId);
                        }
                        Calculator.SaveGlobalEventRank(0);
                        Calculator.SaveClanEventRank(0);
                    }
                    else
                    {
                        // Bracket events use the bracket id and a single personal reward. The
                        // saved bracket rank is likewise cleared to 0 after the reward is
                        // computed.
                        Calculator.SaveBracketEventRank((int)rank);
                        Calculator.FinishPVPEvent(eventId);
                        var reward = rules.PVPBracketEventFinished(rank, bracketId, Env.serverTime.UtcNow);
                        if (reward != null)
                        {
                            AddPVPEventRewardToList(reward.id, rank, eventId);
                        }
                        Calculator.SaveBracketEventRank(0);
                    }
                    // Dialogs are shown only after every reward for this event is queued. The
                    // player is then restarted and initialised again from reference and the
                    // current rules.gameState.
                    TryToShowPVPEventRewardDialogs();
                    Env.player.Restart();
                    Env.player.Init(reference, rules.gameState);
                }
            });
        }

        /// <summary>
        /// The event name is matched first against the current event and then against the current
        /// bracket event. Any other event only has its mail marked read through Gluon, with an
        /// empty callback, and is not validated as removed.
        /// </summary>
        public void PVPEventLostDuel(PVPEventLostDuelBody body, string mailID)
        {
            string eventId = body.eventName;
            if (string.Equals(eventId, rules.gameState.PlayerData.CurrentEventName))
            {
                PVPEventRef eventRef = reference.Find<PVPEventRef>(eventId);
                Env.mail.MarkAsReadZenmetorOn(mailID, () =>
                {
                    Env.mail.ValidateRemovedMail(mailID);
                    // Rules are asked for score rewards between the previous and current point
                    // totals; with AP 10 that is 9 and 10. Each returned reward gets popups that
                    // are not result dialogs.
                    int currentPoints = rules.gameState.AP;
                    List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward(currentPoints - 1, currentPoints);
                    foreach (PVPEventRewardRef reward in rewards)
                    {
                        PVPEventRewardDialog.CreatePopupsForReward(reward, null, null, EventType.PVPEvent, isResultDialog: false);
                    }
                });
            }
            else if (string.Equals(eventId, rules.gameState.PlayerData.CurrentBracketEventName))
            {
                PVPEventRef eventRef = reference.Find<PVPEventRef>(eventId);
                Env.mail.MarkAsReadZenmetorOn(mailID, () =>
                {
                    Env.mail.ValidateRemovedMail(mailID);
                    int currentPoints = rules.gameState.bracketEventPoints;
                    // With zero bracket points no range is queried, so the range never starts at
                    // -1.
                    if (currentPoints > 0)
                    {
                        List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward(currentPoints - 1, currentPoints);
                        foreach (PVPEventRewardRef reward in rewards)
                        {
                            PVPEventRewardDialog.CreatePopupsForReward(reward, null, null, EventType.PVPBracketEvent, isResultDialog: false);
                        }
                    }
                });
            }
            else
            {
                Gluon.Instance.MarkMailAsRead(mailID, s => { }, GluonMailTimeout);
            }
        }

        /// <summary>
        /// The result is a lazy Where, so availability is checked again each time the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<OptionalAssetRef> GetAvailableOptionalAssetsByTag(string tag)
        {
            return reference.GetAll<OptionalAssetRef>().Where(a => a.tag == tag && IsOptionalAssetAvailable(a));
        }

        public bool HasAvailableOptionalAssetsByTag(string tag)
        {
            // Any stops at the first available asset with the tag.
            return reference.GetAll<OptionalAssetRef>().Any(a => a.tag == tag && IsOptionalAssetAvailable(a));
        }

        public bool IsOptionalAssetAvailable(OptionalAssetRef optionalAsset)
        {
            // An asset tied to a body skin is unavailable unless exactly that skin is equipped.
            if (!string.IsNullOrEmpty(optionalAsset.for_equipped_skin))
            {
                string equippedBodySkin = rules.gameState.Inventory.GetEquippedBodySkin();
                if (optionalAsset.for_equipped_skin != equippedBodySkin)
                {
                    return false;
                }
            }

            // Otherwise the asset is available when asset bundles are off, when it has no pack, or
            // when its pack status is UpToDate.
            return !Env.props.UseAssetBundles || string.IsNullOrEmpty(optionalAsset.pack_id) ||
                   Env.dlc.dlc.GetPackStatus(optionalAsset.pack_id) == AssetBundlePack.Status.UpToDate;
        }

        /// <summary>
        /// The list is built once and cached. It is rebuilt whenever the cache is null or empty. It
        /// is assembled in this order: common PVP packs, mandatory DLC packs, body-skin appearance
        /// packs, then support drone weapon packs. Empty names and duplicates are skipped.
        /// </summary>
        public IEnumerable<string> GetRequiredDLCPacksForPVP()
        {
            if (_cachedPvpRequiredPacks == null || _cachedPvpRequiredPacks.Count <= 0)
            {
                // A missing common ref gives an empty string, which is split into the starting
                // list.
                _cachedPvpRequiredPacks = Utils.DefaultSplit(RefUtils.GetStringOrDefault(reference, PVP_PACKS_COMMON_REF_ID, string.Empty)).ToList();
                foreach(string mandatoryPack in DLCFlow.GetMandatoryPacksToLoad())
                {
                    if(!string.IsNullOrEmpty(mandatoryPack) && !_cachedPvpRequiredPacks.Contains(mandatoryPack))
                    {
                        _cachedPvpRequiredPacks.Add(mandatoryPack);
                    }
                }


                List<PlayerBodySkinRef> bodySkinRefs = reference.GetAll<PlayerBodySkinRef>();
                foreach (PlayerBodySkinRef bodySkinRef in bodySkinRefs)
                {
                    // Skins without an appearance are skipped. For the others, the appearance is
                    // fetched with Get, and its pack_id may hold several packs.
                    if (string.IsNullOrEmpty(bodySkinRef.skinAppearance))
                    {
                        continue;
                    }
                    EnemyAppearanceRef appearanceRef = reference.Get<EnemyAppearanceRef>(bodySkinRef.skinAppearance);

                    foreach (string pack in Utils.DefaultSplit(appearanceRef.pack_id))
                    {
                        if (!string.IsNullOrEmpty(pack) && !_cachedPvpRequiredPacks.Contains(pack))
                        {
                            _cachedPvpRequiredPacks.Add(pack);
                        }
                    }
                }

                List<SupportDroneWeaponRef> sdWeaponRefs = reference.GetAll<SupportDroneWeaponRef>();
                foreach (SupportDroneWeaponRef sdWeaponRef in sdWeaponRefs)
                {
                    foreach (string pack in Utils.DefaultSplit(sdWeaponRef.pack_id))
                    {
                        if (!string.IsNullOrEmpty(pack) && !_cachedPvpRequiredPacks.Contains(pack))
                        {
                            _cachedPvpRequiredPacks.Add(pack);
                        }
                    }
                }
            }

            return _cachedPvpRequiredPacks;
        }

        public bool IsDLCNeedDownloadPacks(IEnumerable<string> packs)
        {
            // Null or empty input means nothing to download. Note that Count enumerates the
            // sequence once before the status query enumerates it again.
            if (packs == null || packs.Count() == 0)
            {
                return false;
            }

            AssetBundlePack.Status status = DLCDownloadManager.GetPacksStatus(packs);
            // A download is needed only with asset bundles on and a combined status that is
            // neither UpToDate nor Unloaded.
            return Env.props.UseAssetBundles && status != AssetBundlePack.Status.UpToDate &&
                   status != AssetBundlePack.Status.Unloaded;
        }


        public string GetPVPWalledGardenBotName(PVPWalledGardenBotRef bot)
        {
            // The name index is fixed for a given player: with seed -7 and 3 names, Abs gives 7,
            // and 7 % 3 picks names[1].
            return bot.names[Mathf.Abs(PlayerUniqueSeed) % bot.names.Count];
        }

        public static int PlayerUniqueSeed
        {
            get
            {
                // Online players are seeded from the hash of their player id; offline players are
                // seeded from the hash of the device identifier.
                return Env.props.Online
                    ? Gluon.Instance.playerInfo.playerId.GetHashCode()
                    : (SystemInfo.deviceUniqueIdentifier.GetHashCode());
            }
        }

        public void CompleteDroneTutorial()
        {
            // The local rules mark the tutorial complete only in the server's response callback.
            Env.cgs.SendCmd_completeDroneTutorial(new Cmd_completeDroneTutorial.Request.Parameters(), response =>
            {
                rules.CompleteDroneTutorial();
            });
        }

        public void CompleteSupportDroneTutorial()
        {
            // As with the drone tutorial, rules are updated only after the server responds.
            Env.cgs.SendCmd_completeSupportDroneTutorial(new Cmd_completeSupportDroneTutorial.Request.Parameters(), response =>
            {
                rules.CompleteSupportDroneTutorial();
            });
        }

        /// <summary>
        /// Maps each item id to the first store item that sells it. Null entries are skipped and
        /// later items with the same id are ignored.
        /// </summary>
        public Dictionary<string, StoreItemRef> GetStoreItemsByItemId()
        {
            Dictionary<string, StoreItemRef> storeItemRefCache = new Dictionary<string, StoreItemRef>();
            List<StoreItemRef> allStoreItems = reference.GetAll<StoreItemRef>();

            for (int i = 0; i < allStoreItems.Count; ++i)
            {
                StoreItemRef storeItem = allStoreItems[i];
                if (storeItem == null)
                    continue;

                string itemId = storeItem.item.id;
                if (!storeItemRefCache.ContainsKey(itemId))
                {
                    storeItemRefCache.Add(storeItem.item.id, storeItem);
                }
            }

            return storeItemRefCache;
        }

        /// <summary>
        /// Fills result over several frames. It yields once after building the caches, then every
        /// 100 weapons (at indices 100, 200 and so on). Weapons with no SupportDroneWeaponRef, or
        /// of another type, are skipped.
        /// </summary>
        private IEnumerator CreateInventoryForEquippedDroneWeaponsByTypeRoutine(DroneWeaponType weapon_type, List<StoreItemRef> result)
        {
            Dictionary<string, StoreItemRef> storeItemRefCache = GetStoreItemsByItemId();

            List<SupportDroneWeaponData64> list =
                Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();

            yield return null;

            Dictionary<string, EntityRef> refDict = Env.play.reference.GetRefDict<SupportDroneWeaponRef>();

            for (int i = 0; i < list.Count; ++i)
            {
                if (i > 0 && i % 100 == 0)
                {
                    yield return null;
                }

                SupportDroneWeaponData64 weaponData = list[i];
                SupportDroneWeaponRef weapon = null;
                EntityRef entity;
                if (refDict.TryGetValue(weaponData.Id, out entity))
                {
                    weapon = entity as SupportDroneWeaponRef;
                }
                if (weapon == null)
                {
                    continue;
                }
                if (weapon.weapon_type != weapon_type)
                {
                    continue;
                }

                StoreItemRef storeItem = null;
                // With no store item for the weapon, null is passed on, and the clone falls back
                // to GetStoreItemFor.
                storeItemRefCache.TryGetValue(weapon.id, out storeItem);

                result.Add(CreateStoreItemRefForInventorySDWeapon(weaponData, weapon, storeItem));
            }
        }

        /// <summary>
        /// The coroutine fills the same result list that the returned func yields, so the list is
        /// complete only once the operation has finished.
        /// </summary>
        public IFunc<List<StoreItemRef>> CreateInventoryForEquippedDroneWeaponsByType(DroneWeaponType weapon_type)
        {
            List<StoreItemRef> result = new List<StoreItemRef>();
            return Transformation.ToFunc<List<StoreItemRef>, IOperation>(
                UnityOperations.FromRoutine(CreateInventoryForEquippedDroneWeaponsByTypeRoutine(weapon_type, result), Env.coroutineStarter),
                _ => result);
        }

        public StoreItemRef CreateStoreItemRefForInventorySDWeapon(SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item)
        {
            return CreateStoreItemRefForInventorySDWeapon(weaponData, item, null);
        }

        /// <summary>
        /// Clones the base store item for one owned weapon instance. The inventory index is
        /// appended to the id, so base "x" with index 3 becomes "x_inventory_index_3", while
        /// item_id points at the weapon itself.
        /// </summary>
        public StoreItemRef CreateStoreItemRefForInventorySDWeapon(SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item, StoreItemRef baseStoreItemRef)
        {
            if (baseStoreItemRef == null)
            {
                baseStoreItemRef = GetStoreItemFor(item);
            }
            StoreItemRef storeItemClone = new StoreItemRef();
            storeItemClone.inventoryIndex = weaponData.Inventory_index;
            storeItemClone.id = baseStoreItemRef.id + "_inventory_index_" + weaponData.Inventory_index.ToString();
            storeItemClone.item_id = item.id;
            storeItemClone.amount = baseStoreItemRef.amount;
            storeItemClone.badge_color = baseStoreItemRef.badge_color;
            storeItemClone.badge_text_color = baseStoreItemRef.badge_text_color;
            storeItemClone.category_badge_color = baseStoreItemRef.category_badge_color;
            storeItemClone.category_badge_text_color = baseStoreItemRef.category_badge_text_color;
            storeItemClone.category_id = baseStoreItemRef.category_id;
            storeItemClone.disable_auto_sorting = baseStoreItemRef.disable_auto_sorting;
            storeItemClone.icon_large_path = baseStoreItemRef.icon_large_path;
            storeItemClone.icon_pack_id = baseStoreItemRef.icon_pack_id;
            storeItemClone.icon_small_path = baseStoreItemRef.icon_small_path;
            storeItemClone.lid = baseStoreItemRef.lid;
            storeItemClone.lid_amounts = baseStoreItemRef.lid_amounts;
            storeItemClone.lid_badge_text = baseStoreItemRef.lid_badge_text;
            storeItemClone.lid_box_badge_text = baseStoreItemRef.lid_box_badge_text;
            storeItemClone.lid_category_badge_text = baseStoreItemRef.lid_category_badge_text;
            storeItemClone.lid_craft_badge_text = baseStoreItemRef.lid_craft_badge_text;
            storeItemClone.lid_info = baseStoreItemRef.lid_info;
            storeItemClone.lid_store_badge_text = baseStoreItemRef.lid_store_badge_text;
            storeItemClone.order = baseStoreItemRef.order;
            storeItemClone.pack_id = baseStoreItemRef.pack_id;
            storeItemClone.priority = baseStoreItemRef.priority;
            storeItemClone.recipe_id = baseStoreItemRef.recipe_id;
            storeItemClone.refClass = baseStoreItemRef.refClass;
            storeItemClone.reference = baseStoreItemRef.reference;
            storeItemClone.visibility = baseStoreItemRef.visibility;
            // Refresh runs only after every field has been copied.
            storeItemClone.Refresh();
            return storeItemClone;
        }

        /// <summary>
        /// Hides the wait dialog and clears the gameplay flag before anything else. Queued tutorial
        /// analytics are processed here when runtime analytics are disabled.
        /// </summary>
        private void OnFinishMissionCommandComplete(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
        {
            DialogWait.HideModal();
            Env.flags.Reset(EnvFlags.GameplayRunning);

            if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
            {
                Env.gameAnalytics.tutorial.TryProcessQueue();
            }
            MissionRef playedMission = reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID);
            bool isWalledGardenBot = playedMission is PVPWalledGardenBotRef;
            // Against a walled-garden bot, a win sets the opponent VP to the opponent rating minus
            // 1, and the player's VP reward is taken from the mission rewards for this result.
            if (isWalledGardenBot)
            {
                if (response.win)
                {
                    Calculator.SetOpponentVP(Calculator.GetOpponentRating() - 1);
                }
                Calculator.SetPlayerPVP_VPReward(rules.GetRewardsForMission(playedMission, response.win).vp);
            }
            Env.gameAnalytics.PROG__MISSION_ENDED(response.win, playedMission is PVPWalledGardenBotRef);
            // The PVP reward stored in Calculator is cleared after the mission-ended analytics
            // event.
            Calculator.SetPlayerPVPReward(null);
            PrototypeGame.Mission = null;
            // Mission session stats and Playhaven prompts are updated only outside the tutorial.
            // The prompts fire on the first win, the first loss and the third loss, passing 1 or
            // 3.
            if (Env.tutorial == null)
            {
                UpdateMissionSessionStats(response.win);
                if (response.win)
                {
                    if (IsFirstWinMissionSession())
                        Env.playhaven.SetNextPlayhavenOnGUI(() =>
                        {
                            Env.playhaven.MissionSuccess(playedMission.id, 1);
                        });
                }
                else
                {
                    if (IsFirstLoseMissionSession())
                        Env.playhaven.SetNextPlayhavenOnGUI(() =>
                        {
                            Env.playhaven.MissionFailure(playedMission.id, 1);
                        });
                    else
                        if (IsThirdLoseMissionSession())
                            Env.playhaven.SetNextPlayhavenOnGUI(() =>
                            {
                                Env.playhaven.MissionFailure(playedMission.id, 3);
                            });
                }


            }

            // Bot matches sync mail leaderboards before processing the result; other missions are
            // processed at once.
            if (isWalledGardenBot)
            {
                Env.SyncMailLeaderboards(() =>
                {
                    ProcessFinishMission(response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot);
                });
            }
            else
            {
                ProcessFinishMission(response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot);
            }
        }

        /// <summary>
        /// The duel reward is stored in Calculator only for the analytics call and then cleared.
        /// Leaderboards are always synced before ProcessFinishDuel runs.
        /// </summary>
        private void OnFinishDuelCommandComplete(Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
        {
            if (response.reward.Win)
            {
                Calculator.SetOpponentVP(Calculator.GetOpponentRating() - 1);
            }

            Calculator.SetPlayerPVPReward(response.reward);
            Env.gameAnalytics.PROG__MISSION_ENDED(response.reward.Win, true);
            Calculator.SetPlayerPVPReward(null);
            PrototypeGame.Mission = null;

            Env.SyncMailLeaderboards(() =>
            {
                ProcessFinishDuel(isOfferVideoAvailable, armorSufferedDamage, response);
            });
        }

    }
}
