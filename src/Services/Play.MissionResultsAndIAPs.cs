/*
 * Runs what happens after a mission or duel ends, the in-app purchase flow, and several small
 * queues and counters kept in PlayerPrefs. ProcessFinishMission and ProcessFinishDuel save the old
 * player level, apply the server response through rules, and build an ActionSequence: a level-up
 * step or a result-closed step, then an arena-score reward step, then a bracket-event reward step.
 * The result dialog starts the sequence through its callback, and FinalizeMission runs when the
 * sequence ends. PurchaseIAP turns off the netflow auto resolver and shows a modal wait before it
 * runs an IAPPurchase. EndPurchaise turns the resolver back on and hides the wait. Clan wars
 * season rewards, PVP event rewards, mission session counts, the what's-new state and timed
 * upgrades are stored as PlayerPrefs strings or ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Gameplay;
using Zenmetor.Localization;

namespace Services
{
    public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
    {
        //called after finish mission message received (after e.screen flow) and all finish level packets processed
        private void ProcessFinishMission(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage, bool isWalledGarden)
        {
            // rewardRef is null when the response has no reward id or the id is not found; the
            // bracket step further down reads this as 0 victory points.
            RewardRef rewardRef = string.IsNullOrEmpty(response.rewardId) ? null : reference.Find<RewardRef>(response.rewardId); //may be null

            // Each dropped id is resolved to a StoreItemRef, and ids that Get cannot resolve are
            // skipped, so this list can be shorter than response.dropped_store_items. The result
            // dialog still gets the raw id list.
            List<StoreItemRef> droppedItems = new List<StoreItemRef>();
            if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
            {
                response.dropped_store_items.ForEach(i => 
                {
                    var droppedItem = reference.Get<StoreItemRef>(i);
                    if (droppedItem != null)
                        droppedItems.Add(droppedItem);
                }
                );
            }

            //save old state
            int oldPlayerLevel = rules.GetPlayerLevel();
            int oldBPValue = rules.gameState.bracketEventPoints;
            // These values are read before FinishMission changes the game state, so the arena step
            // can work out the AP gained. For example, 1200 before and 1250 after passes 50.
            int oldArenaTopScore = rules.gameState.AP;

            //1.0. rewards
            RewardData rewardData = rules.CreateRewardDataFromRewardRef(response.win, rewardRef);

            //apply response
            rules.FinishMission(response.win, isOfferVideoAvailable, response.serverTime, response.rewardId, droppedItems);

            // Scores are reported only after FinishMission, so the report contains this mission's
            // results.
            ScoreReporter.ReportScore();

            // The level is read again after the response is applied. A jump of several levels
            // still gives one level-up dialog, for the final level only.
            int playerLevel = rules.GetPlayerLevel();
            // The armor damage is stored after FinishMission, so the mission result cannot
            // overwrite it.
            rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

            //perform new level dialog
            bool isLevelUp = playerLevel > oldPlayerLevel;
            // Each step is an ActionCall followed by an ActionSignal. The call passes that
            // signal's FireSignal as the step's completion callback, so the sequence moves to the
            // next step only after that dialog flow reports it is done.
            var finishActions = new ActionSequence();

            if (isLevelUp)
            {
                // The reward is looked up for the new level, not for any level skipped in between.
                RewardRef levelupRewardRef = rules.GetLevelUpReward(playerLevel);

                var nextTappedFiredSignal = new ActionSignal();
                ActionCall actLevelupPopup = new ActionCall(() =>
                {
                    // ProcessLevelUpDialogs sends ResultDialogClosed itself, which is why the
                    // branch without a level-up has to send it on its own.
                    ProcessLevelUpDialogs(levelupRewardRef, playerLevel, nextTappedFiredSignal.FireSignal);
                });
                finishActions.Add(actLevelupPopup);
                finishActions.Add(nextTappedFiredSignal);
            }
            else
            {
                //we always display it - so game know when closed this dialog
                //use this because we use ResultDialogClosed when level up but when no level up need to send it
                ActionCall actDisplayFailOrEnd = new ActionCall(() =>
                {
                    GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
                });

                finishActions.Add(actDisplayFailOrEnd);
            }

            //arena reward
            ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
            ActionCall actCheckPVPEventScore = new ActionCall(() =>
            {
                // The AP difference is computed when the step runs, after FinishMission, so it
                // reflects the new state.
                ProcessPVPEventScoreReward(rules.gameState.AP - oldArenaTopScore, checkPVPEventScoreFinishedSignal.FireSignal);
            });
            finishActions.Add(actCheckPVPEventScore);
            finishActions.Add(checkPVPEventScoreFinishedSignal);

			// bp reward
            ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
            ActionCall actCheckPVPBracketEventScore = new ActionCall(() =>
            {
                // Bracket points come from the reward reference's vp rather than from a
                // before/after difference of bracketEventPoints.
                ProcessPVPBracketEventScoreReward(rewardRef != null ? rewardRef.vp : 0, checkPVPBracketEventScoreFinishedSignal.FireSignal);
            });
            finishActions.Add(actCheckPVPBracketEventScore);
            finishActions.Add(checkPVPBracketEventScoreFinishedSignal);

            // FinalizeMission runs only when every step has fired its signal. A dialog that never
            // calls back would therefore keep the mission open.
            finishActions.OnFinish += (GameAction g) =>
            {
                FinalizeMission();
            };

            // Walled-garden missions use the PVP result dialog with the stats of the last duel
            // opponent; other missions use the PVE dialog. In both cases the sequence does not
            // start until the dialog calls finishActions.Start.
            if (isWalledGarden)
            {
                ResultPVPDialog.ResultDialogData resultData = new ResultPVPDialog.ResultDialogData();
                resultData.reward = rewardData;
                resultData.droppedItems = response.dropped_store_items;
                resultData.opponentStats = _lastDuelOpponentStats;
                ResultPVPDialog.CreateFromDuel(resultData, finishActions.Start);
            }
            else
            {
                ResultPVEDialog.Create(response.win, rewardRef, response.dropped_store_items, finishActions.Start);
            }
        }

        /// <summary>
        /// Rebuilds the score before the match as current minus won, clamped at 0. For example,
        /// current 80 and won 100 gives an old score of 0. It then asks rules for the event rewards
        /// between the old and the current score.
        /// </summary>
        private void ProcessPVPEventScoreReward(long apWon, Action onFinish)
        {
            int curPlayerScore = rules.gameState.AP;
            int oldPlayerScore = Mathf.Max(curPlayerScore - (int)apWon, 0);

            List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward(oldPlayerScore, curPlayerScore);
            // Sorts by score from highest to lowest, so rewards[0] is the highest threshold
            // reached.
            rewards.Sort((PVPEventRewardRef o1, PVPEventRewardRef o2) =>  { return o2.score.CompareTo(o1.score); });

			if (rewards.Count > 0)
	        {
				// Only the popup for the highest reward gets onFinish. The popups for the other
				// rewards get no callback, so the sequence continues when that one popup finishes.
				PVPEventRewardDialog.CreatePopupsForReward(rewards[0], null, onFinish, EventType.PVPEvent);
	            for(int i=1; i < rewards.Count; i++)
	                PVPEventRewardDialog.CreatePopupsForReward(rewards[i], null, null, EventType.PVPEvent);
	        }
	        else
	        {
	            // With no reward, onFinish is still called, one frame later. This means the
	            // ActionSignal waiting in the finish sequence is fired in both branches.
	            ActionSequence sequence = new ActionSequence();
	            sequence.Add(new ActionWait1Frame());
	            sequence.Add(new ActionCall(() =>
	                {
	                    onFinish.InvokeEvent(); 
	                }
	            ));
	            sequence.Start();
	        }
		}

        /// <summary>
        /// Works the same way as ProcessPVPEventScoreReward, but on bracketEventPoints and with the
        /// PVPBracketEvent popup type. bpWon is cast to int before it is subtracted.
        /// </summary>
        private void ProcessPVPBracketEventScoreReward(long bpWon, Action onFinish)
        {
            int curPlayerScore = rules.gameState.bracketEventPoints;
            int oldPlayerScore =  Mathf.Max(curPlayerScore - (int)bpWon, 0);

			List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward(oldPlayerScore, curPlayerScore);
			// Sorts from highest to lowest score so the popup that carries onFinish is the one for
			// the highest bracket threshold.
			rewards.Sort((PVPEventRewardRef o1, PVPEventRewardRef o2) => { return o2.score.CompareTo(o1.score); });

            if (rewards.Count > 0)
            {
                PVPEventRewardDialog.CreatePopupsForReward(rewards[0], null, onFinish, EventType.PVPBracketEvent);
                for(int i = 1; i < rewards.Count; i++)
                    PVPEventRewardDialog.CreatePopupsForReward(rewards[i], null, null, EventType.PVPBracketEvent);
            }
            else
            {
                ActionSequence sequence = new ActionSequence();
                sequence.Add(new ActionWait1Frame());
                sequence.Add(new ActionCall(() =>
                            {
                                onFinish.InvokeEvent();
                            }
                            ));
                sequence.Start();
            }
        }

        //called after finish duel message received (after e.screen flow) and all finish level packets processed
        private void ProcessFinishDuel(bool isOfferVideoAvailable, float armorSufferedDamage, Cmd_finishDuel.Response response)
        {
            // Stores the brag data with the active duel's opponent and the server mail id before
            // the duel state is finished.
            rules.SetBragData(rules.gameState.ActiveDuelData.opponentId, response.mailId, false);

            // Gameplay counts as stopped from this point, before any result processing.
            Env.flags.Reset(EnvFlags.GameplayRunning);

            // When the quality settings turn off runtime analytics, the queued tutorial analytics
            // are processed here, outside gameplay.
            if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics) 
            {
                Env.gameAnalytics.tutorial.TryProcessQueue ();
            }

            //save old state
            int oldLevel = rules.GetPlayerLevel();
            
            // Dropped items are resolved the same way as for missions, and unknown ids are
            // skipped.
            List<StoreItemRef> droppedItems = new List<StoreItemRef>();
            if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
            {
                response.dropped_store_items.ForEach(i => 
                    {
                        var droppedItem = reference.Get<StoreItemRef>(i);
                        if(droppedItem != null)
                            droppedItems.Add(droppedItem);
                    }
                );
            }

            //apply response
            rules.FinishDuel(response.reward, isOfferVideoAvailable, response.serverTime, droppedItems);

            ScoreReporter.ReportScore();

            // The level after FinishDuel is compared with oldLevel. The flow after this matches
            // ProcessFinishMission.
            int newLevel = rules.GetPlayerLevel();
            rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

            //perform new level dialog
            bool isLevelUp = newLevel > oldLevel;
            var finishActions = new ActionSequence();

            if (isLevelUp)
            {
                RewardRef levelupRewardRef = rules.GetLevelUpReward(newLevel);

                var nextTappedFiredSignal = new ActionSignal();
                ActionCall actLevelupPopup = new ActionCall(() =>
                {
                    ProcessLevelUpDialogs(levelupRewardRef, newLevel, nextTappedFiredSignal.FireSignal);
                });
                finishActions.Add(actLevelupPopup);
                finishActions.Add(nextTappedFiredSignal);
            }
            else
            {
                RewardRef levelupRewardRef = rules.GetLevelUpReward(newLevel);

                //we always display it - so game know when closed this dialog
                //use this because we use ResultDialogClosed when level up but when no level up need to send it
                ActionCall actDisplayFailOrEnd = new ActionCall(() =>
                {
                    GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
                });

                finishActions.Add(actDisplayFailOrEnd);
            }

            // arana reward 
            ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
            ActionCall actCheckPVPEventScore = new ActionCall(() =>
            {
                // Duels pass the AP from the server reward directly instead of a before/after
                // difference.
                ProcessPVPEventScoreReward(response.reward.AP, checkPVPEventScoreFinishedSignal.FireSignal);
            });
            finishActions.Add(actCheckPVPEventScore);
            finishActions.Add(checkPVPEventScoreFinishedSignal);

            //bp reward
            ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
            ActionCall actCheckPVPBracketEventScore = new ActionCall(() =>
            {
                // Bracket points for a duel come from the reward's VictoryPoints.
                ProcessPVPBracketEventScoreReward(response.reward.VictoryPoints, checkPVPBracketEventScoreFinishedSignal.FireSignal);
            });
            finishActions.Add(actCheckPVPBracketEventScore);
            finishActions.Add(checkPVPBracketEventScoreFinishedSignal);

            finishActions.OnFinish += (GameAction g) =>
            {
                FinalizeMission();
            };

            //display dialog
            ResultPVPDialog.ResultDialogData input = new ResultPVPDialog.ResultDialogData();
            // isRealPvp is set to true here. The walled-garden path in ProcessFinishMission leaves
            // it at its default.
            input.reward = response.reward;
            input.droppedItems = response.dropped_store_items;
            input.isRealPvp = true;
            input.opponentStats = _lastDuelOpponentStats;
            ResultPVPDialog.CreateFromDuel(input, finishActions.Start);
        }

        /// <summary>
        /// Sends ResultDialogClosed and then LevelUpDialogOpened, records the level achievement and
        /// flushes it, then opens the level-up dialog. When the dialog closes, a Facebook share is
        /// offered. Whatever the share outcome, LevelUpDialogClosed is sent and onComplete runs.
        /// Brag analytics are sent only when the share succeeds.
        /// </summary>
        private void ProcessLevelUpDialogs(RewardRef levelUpReward, int level, Action onComplete)
        {
            GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
            GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogOpened);
            // The achievement value is read from rules at call time, not from the level parameter.
            Env.achievements.Process(AchievementType.GainLevel, rules.GetPlayerLevel().ToString());
            Env.achievements.Flush();

            LevelUpDialog.Create(level, levelUpReward, delegate()
                                                       {
                                                         Env.fb.ShareWithDialog(Zenmetor.ContractKiller3.Facebook.ShareAdapter.ShareLevelUp(level), (bool success) =>
                                                         {
                                                             GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogClosed);
                                                             onComplete.InvokeEvent();

                                                             if (success) 
                                                             {
                                                                 Env.gameAnalytics.SOC_FB_BRAG(Zenmetor.ZenmetorAnalytic.Facebook.BragType.LevelUp);
                                                             }
                                                         });
                                                        }
                            );
        }


        /// <summary>
        /// Shows the default loading screen right away and sends LevelFinished one frame later, so
        /// the loading screen is shown before the level is torn down.
        /// </summary>
        private void FinalizeMission()
        {
            LoadingScreen.ShowDefaultLoading();

            new ActionSequence(new ActionWait1Frame(), 
                               new ActionCall(() =>
                                              {
                                                    GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
                                              }
            )).Start();
        }


        /// <summary>
        /// Shows a story dialog with the localized 3C title and message, and runs the given action
        /// when it closes.
        /// </summary>
        private void Show3CPopupWindow(System.Action onWindowClosedAction)
        {
            var dialog = StoryDialog.Create(Strings.GetString(@"LID_3C_POPUP_TITLE"), Strings.GetString(@"LID_3C_POPUP_MESSAGE"));
            dialog.SetOnCloseAction(onWindowClosedAction);
        }
        /// <summary>
        /// ! called ony from VGP ! 
        /// </summary>
        public void PurchaseIAP(IAPRef iapRef, bool fromVgp, Action onSucceededAction)
        {
            // The localized item name is resolved before the purchase starts, because the cancel,
            // denied and failed handlers use it in their messages.
            var itemRef = Env.play.reference.Get<StoreItemRef>(iapRef.Get_store_item_id());
            var itemName = Env.play.GetLocalizedName(itemRef);

            // This one context object is shared by all the callbacks. The failure handlers write
            // failCode into it before they send analytics. The origin is always STORE, whatever
            // fromVgp is.
            Analytics.IAPContext analyticsContext =  new Analytics.IAPContext(){ 
				iap = iapRef, 
				origin = Analytics.IAPContext.Origin.STORE 
			};

			Env.gameAnalytics.IAPS__PURCHASE_CLICKED (analyticsContext);

            // The auto resolver stays disabled for the whole purchase, until EndPurchaise enables
            // it again.
            Env.netflow.DisableAutoResolver();

            // The wait stays up until OnIAPSucceeded or EndPurchaise hides it.
            DialogWait.ShowModal();
            Env.netflow.ExecuteOperation(new IAPPurchase(iapRef)
                                        {
                                            OnSucceed = delegate() 
                                            {
                                                OnIAPSucceeded();
                                                if(onSucceededAction != null){
                                                    onSucceededAction();
                                                }
                                                
                                            },
                                            OnValidationQueued = delegate(Cmd validationCmd)
                                            {
                                                // A validation command of either known type ends the
                                                // purchase through OnValidationResponseRecieved when
                                                // its response arrives. A command of any other type
                                                // gets no handler here.
                                                if(validationCmd is Cmd_validateIAP)
                                                {
                                                    (validationCmd as Cmd_validateIAP).OnResponse += (IAPResponse r) => { OnValidationResponseRecieved(r, fromVgp); };
                                                }
                                                else if(validationCmd is Cmd_IAPValidateGVS)
                                                {
                                                    (validationCmd as Cmd_IAPValidateGVS).OnResponse += (IAPResponse r) => { OnValidationResponseRecieved(r, fromVgp); };
                                                }
                                            },
                                            OnCanceled = delegate()
                                            {
                                                OnPurchaiseCanceled(itemName, fromVgp, analyticsContext);
                                            },
                                            OnDeniedByParentalControl = delegate()
                                            {
                                                OnPurchaiseDeniedByParentalControl(itemName, fromVgp, analyticsContext);
                                            },
                                            OnTransactionFailed = delegate(int errCode)
                                            {
                                                OnPurchaiseTransactionFailed(errCode, itemName, fromVgp, analyticsContext);
                                            }
                                        }
                                        );
        }

        /// <summary>
        /// Only hides the wait; the auto resolver stays off until a validation response arrives and
        /// reaches EndPurchaise.
        /// </summary>
        private void OnIAPSucceeded() {
            DialogWait.HideModal ();
        }

        /// <summary>
        /// Ends the purchase for every validation response, whatever the response contains.
        /// </summary>
        private void OnValidationResponseRecieved(IAPResponse response, bool fromVgp)
        {
            EndPurchaise();
        }

        /// <summary>
        /// Always tracks revenue with the context. It also reports the item's default price in USD,
        /// but only when the context holds an IAP.
        /// </summary>
        public void EndValidationIAP(IAPRef iapRef, Analytics.IAPContext analyticsContext) {

            Env.gameAnalytics.TrackRevenue(analyticsContext);
            if (analyticsContext.iap != null) {
                Env.helpShift.TrackRevenueInUSD (analyticsContext.iap.Get_default_price());
            }
		}

        private void OnPurchaiseCanceled(string itemName, bool fromVgp, Analytics.IAPContext analyticsContext)
        {
            // If the play state is not loaded or the game has not started, this returns without a
            // dialog, without EndPurchaise and without analytics.
            if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
            {
                return;
            }
            string title = Strings.GetString("LID_CANCELLED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_CANCELLED_TRANSACTION_MESSAGE", itemName);

            StandardDialog.CreateOK(title, message);

            EndPurchaise();

			Env.gameAnalytics.IAPS__PURCHASE_CANCELED(analyticsContext);
        }

        private void OnPurchaiseDeniedByParentalControl(string itemName, bool fromVgp, Analytics.IAPContext analyticsContext)
        {
            // Uses the same guard as the cancel handler, so the resolver and the wait are left as
            // they are when the guard returns early.
            if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
            {
                return;
            }
            string title = Strings.GetString("LID_DENIED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_DENIED_TRANSACTION_MESSAGE", itemName);

            if(!AJavaTools.Properties.IsBuildAmazon()) //already has amaxon message with same text
               StandardDialog.CreateOK(title, message);

            EndPurchaise();

			analyticsContext.failCode = 4;
			Env.gameAnalytics.IAPS__PURCHASE_FAILED (analyticsContext);
        }

        /// <summary>
        /// Has no flag guard, unlike the cancel and denied handlers, so a failed transaction always
        /// ends the purchase.
        /// </summary>
        private void OnPurchaiseTransactionFailed(int errCore, string itemName, bool fromVgp, Analytics.IAPContext analyticsContext)
        {
            string title = Strings.GetString("LID_FAILED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_FAILED_TRANSACTION_MESSAGE", itemName);

            if(!AJavaTools.Properties.IsBuildAmazon()) //already has amaxon message with same text
                StandardDialog.CreateOK(title, message);

            EndPurchaise();
            // The platform error code is copied into the shared context before the failure is
            // reported.
            analyticsContext.failCode = errCore;
            Env.gameAnalytics.IAPS__PURCHASE_FAILED (analyticsContext);
        }

        /// <summary>
        /// Undoes the two steps taken at the start of PurchaseIAP: the auto resolver goes back on
        /// and the modal wait is hidden.
        /// </summary>
        private void EndPurchaise()
        {
            Env.netflow.EnableAutoResolver();
            DialogWait.HideModal();
        }

        /// <summary>
        /// Builds a PlayerPrefs key from the outcome and the last played mission's order number.
        /// For example, a win on mission order 7 gives "complete_mission_7". The last played
        /// mission id must resolve to a MissionRef.
        /// </summary>
        private string GetStatName(bool win)
        {
            string result =  string.Empty;
            if(win)
            {
                result = "complete_mission_";
            }
            else
            {
                result = "failure_mission_";
            }
            return result + reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID).order_number;
        }

        private bool IsFirstWinMissionSession()
        {
            // The counter is incremented by UpdateMissionSessionStats, so a value of 1 means
            // exactly one recorded win on this mission.
            return PlayerPrefs.GetInt(GetStatName(true), 0) == 1;
        }

        private bool IsFirstLoseMissionSession()
        {
            return PlayerPrefs.GetInt(GetStatName(false), 0) == 1;
        }

        private bool IsThirdLoseMissionSession()
        {
            // Matches only when the loss counter is exactly 3. The fourth and later losses return
            // false.
            return PlayerPrefs.GetInt(GetStatName(false), 0) == 3;
        }

        private void UpdateMissionSessionStats(bool win)
        {
            string statName = GetStatName(win);
            // A missing key reads as 0, so the first update stores 1.
            int statValue = PlayerPrefs.GetInt(statName, 0) + 1;

            PlayerPrefs.SetInt(statName, statValue);
        }

        public bool IsWhatsNewHasBadge()
        {
            var path = GetWhatsNewDialogPath();
            // A badge shows when the reference defines a path that differs from the last one
            // stored as read. A new path in the reference therefore brings the badge back.
            return !string.IsNullOrEmpty(path) && !String.Equals(PlayerPrefs.GetString(WHATS_NEW_PLAYER_PREF_ID, string.Empty), path);
        }

        public void SetWhatsNewWasReaded()
        {
            // Stores the current path, which clears the badge until the path in the reference
            // changes.
            PlayerPrefs.SetString(WHATS_NEW_PLAYER_PREF_ID, GetWhatsNewDialogPath());
        }

        public bool IsWhatsNewAvailable()
        {
            return !string.IsNullOrEmpty(GetWhatsNewDialogPath());
        }

        public string GetWhatsNewDialogPath()
        {
            // An empty string means no what's-new dialog is configured.
            return RefUtils.GetStringOrDefault(this.reference, WHATS_NEW_PATH_REF_ID, string.Empty);
        }

        #region Clan wars season
        /// <summary>
        /// Returns without showing anything while the popup is already shown, while no
        /// ScreensManager exists, or during either drone tutorial. Otherwise it shows only the
        /// first queued entry and does not remove it from the queue.
        /// </summary>
        public void TryToShowClanWarsRewardDialog()
        {
            if (ClanWarsSeasonRewardDialog.IsPopupShown())
                return;

            if (!ScreensManager.Exists())
                return;

            if (TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress)
                return;

            string rewardsIdsList = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, string.Empty);
            if (!String.IsNullOrEmpty(rewardsIdsList))
            {
                // ReadAll parses the comma-separated key-value text written by
                // AddClanWarsSeasonRewardToList.
                var rewardsListPref = RefUtils.ReadAll<ClanWarSeasonPrefsSave>(rewardsIdsList);
                if (rewardsListPref.Count > 0)
                {
                    //Find
                    var rewardRef = this.reference.Get<ClanWarSeasonRewardRef>(rewardsListPref[0].rewardId);
                    var eventRef = this.reference.Find<ClanWarSeasonRef>(rewardsListPref[0].eventId);

                    ClanWarsSeasonRewardDialog.CreatePopupsForReward(rewardRef, rewardsListPref[0].rank, null);
                }
            }
        }

        /// <summary>
        /// The season's end mail: the reward whose places hold the clan's rank is queued and shown once
        /// the mail is marked read; its items are the server's grant.
        /// </summary>
        public void ClanWarsSeasonFinished(ClanWarsSeasonFinishedBody body, string mailID)
        {
            // The season is resolved now. The reward is picked only after the server confirms that
            // the mail is read.
            ClanWarSeasonRef seasonRef = reference.Find<ClanWarSeasonRef>(body.season);
            Env.mail.MarkMailAsReadCGS(mailID, () =>
            {
                Env.mail.ValidateRemovedMail(mailID);
                // The place range is inclusive on both ends, and the first reward that matches
                // wins. For example, rank 3 falls in a reward with place_from 1 and place_to 5. If
                // the season or a matching reward is missing, nothing is queued.
                var reward = seasonRef == null ? null : seasonRef.rewards.Find(r => r.place_from <= body.rank && body.rank <= r.place_to);
                if (reward != null)
                {
                    AddClanWarsSeasonRewardToList(reward.id, body.rank, body.season);
                    TryToShowClanWarsRewardDialog();
                }
            });
        }

        public void AddClanWarsSeasonRewardToList(string rewardId, long rank, string eventId)
        {
            string rewardsIdsList = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW);
                // Entries are joined with commas, and each entry is itself three comma-separated
                // pairs. For example: "rewardId-a,rank-2,eventId-s1,rewardId-b,rank-9,eventId-s1".
                // Grouping them back into entries depends on ReadAll.
                rewardsIdsList += (String.IsNullOrEmpty(rewardsIdsList) ? String.Empty : ",") + "rewardId-" + rewardId + ",rank-" + rank + ",eventId-" + eventId;
            PlayerPrefs.SetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, rewardsIdsList);
        }

        public void RemoveClanWarsSeasonRewardFromList(string id)
        {
            string rewardsIdsList = PlayerPrefs.GetString(CLANWARS_SEASON_REWARDS_FOR_SHOW);

            if (!String.IsNullOrEmpty(rewardsIdsList))
            {
                var rewardsListPref = RefUtils.ReadAll<ClanWarSeasonPrefsSave>(rewardsIdsList);

                //Find and remove
                var rewardPref = rewardsListPref.Find(p => p.rewardId == id);
                if (rewardPref != null)
                {
                    rewardsListPref.Remove(rewardPref);
                }

                // The whole string is rebuilt from the entries that remain. When none remain, an
                // empty string is stored.
                string result = String.Empty;
                foreach (var reward in rewardsListPref)
                {
                    result += (String.IsNullOrEmpty(result) ? String.Empty : ",") + "rewardId-" + reward.rewardId + ",rank-" + reward.rank + ",eventId-" + reward.eventId;
                }
                PlayerPrefs.SetString(CLANWARS_SEASON_REWARDS_FOR_SHOW, result);
            }
        }
        #endregion

        #region PVP Event
        private void AddPVPEventRewardToList(string rewardId, long rank, string eventId, bool isClanEvent = false)
        {
            string rewardsIdsList = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW);
            // Same format as the clan wars queue, with a fourth pair, isClanEvent, added to each
            // entry.
            rewardsIdsList += (String.IsNullOrEmpty(rewardsIdsList) ? String.Empty : ",") + "rewardId-" + rewardId + ",rank-" + rank + ",eventId-" + eventId + ",isClanEvent-" + isClanEvent;
            PlayerPrefs.SetString(PVP_EVENT_REWARDS_FOR_SHOW, rewardsIdsList);
        }

        //() - name {12, 13, bla{1}Nahago}
        //(,) - separator
        //rewardId-sadasd,rank-123,eventId-123123
        public void RemovePVPEventRewardFromList(string id)
        {
            // Rebuilds the queue without the first entry whose rewardId matches, keeping the other
            // entries in their stored order.
            string rewardsIdsList = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW);

            if (!String.IsNullOrEmpty(rewardsIdsList))
            {
                var rewardsListPref = RefUtils.ReadAll<PVPEventRewardPrefsSave>(rewardsIdsList);

                //Find
                var rewardPref = rewardsListPref.Find(p => p.rewardId == id);
                if (rewardPref != null)
                {
                    rewardsListPref.Remove(rewardPref);
                }

                string result = String.Empty;
                foreach(var reward in rewardsListPref)
                {
                    result += (String.IsNullOrEmpty(result) ? String.Empty : ",") + "rewardId-" + reward.rewardId + ",rank-" + reward.rank + ",eventId-" + reward.eventId + ",isClanEvent-" + reward.isClanEvent;
                }
                PlayerPrefs.SetString(PVP_EVENT_REWARDS_FOR_SHOW, result);
            }
        }

        public void TryToShowPVPEventRewardDialogs()
        {
            if (PVPEventRewardDialog.IsPopupShown())
                return;

            if (!ScreensManager.Exists())
                return;

            if (TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress)
                return;

            string rewardsIdsList = PlayerPrefs.GetString(PVP_EVENT_REWARDS_FOR_SHOW, string.Empty);
            if (!String.IsNullOrEmpty(rewardsIdsList))
            {
                // Only the first queued entry is shown. Removing it from the queue is left to
                // RemovePVPEventRewardFromList.
                var rewardsListPref = RefUtils.ReadAll<PVPEventRewardPrefsSave>(rewardsIdsList);
                if (rewardsListPref.Count > 0)
                {
                    //Find
                    var rewardRef = this.reference.Get<PVPEventRewardRef>(rewardsListPref[0].rewardId);
                    var eventRef = this.reference.Find<PVPEventRef>(rewardsListPref[0].eventId);

                    // The popup type comes from the event reference. It falls back to PVPEvent
                    // when the event is no longer in the reference.
                    EventType eventType = (EventType)(eventRef != null ? eventRef.eventType : EventType.PVPEvent);
                    PVPEventRewardDialog.CreatePopupsForReward(rewardRef, rewardsListPref[0].rank, null, eventType, rewardsListPref[0].isClanEvent);
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows the support drone explanation at most once. It is skipped while any tutorial runs,
        /// after the support drone tutorial is completed, and once the PlayerPrefs flag is set.
        /// </summary>
        public void TryToShowSDExplanationDialog()
        {
            if (!ScreensManager.Exists())
                return;

            if (TutorialProps.InProgress)
                return;

            if (rules.gameState.SupportDroneTutorialCompleted)
                return;

            if (TutorialProps.SupportDroneTutorialInProgress)
                return;

            int dialogWasDisplayed = PlayerPrefs.GetInt(SUPPORT_DRONE_INFO_BEFORE_TUTORIAL, 0);
            if (dialogWasDisplayed == 1)
                return;

            //We display what if there is a wepon on SD or user has fragments to pair with SD
            var supportDroneWeapons = rules.gameState.Inventory.GetSupportDroneWeapons();
            // If no weapon is on the support drone, the dialog still shows when the player has
            // craft parts with a drone fusion value or a drone weapon fusion value; otherwise it
            // does not show.
            if (supportDroneWeapons.Count == 0)
            {
                var partsForFusion = rules.gameState.Inventory.GetAllCountableItemsOfType<CraftPartRef>(reference, entity => (entity.fusion_value_for_drone > 0) || (entity.fusion_value_for_drone_weapon > 0));
                if (partsForFusion.Count == 0)
                    return;
            }
            SupportDroneExplanationDialog.Create();
            // The flag is set right after the dialog is created, so it is not shown again even if
            // it is closed at once.
            PlayerPrefs.SetInt(SUPPORT_DRONE_INFO_BEFORE_TUTORIAL, 1);
        }
        
        private void AddUpgradeWithTimer(string upgrade, string upgradableItem)
        {
            string upgradesStartedWithTimer = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
            // Each entry is stored as "upgrade,item", and entries are joined with ';'.
            string newForm = upgrade + "," + upgradableItem;
            PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, upgradesStartedWithTimer + (String.IsNullOrEmpty(upgradesStartedWithTimer) ? String.Empty : ";") + newForm);
        }

        public string[] GetUpgradesStartedWithTimer()
        {
            string upgradesStartedWithTimer = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
            // An empty stored value splits into one empty element. UpdateUpgradesStartedWithTimer
            // skips that element.
            return upgradesStartedWithTimer.Split(";".ToCharArray());
        }

        public void UpdateUpgradesStartedWithTimer()
        {
            string newString = String.Empty;
            var Upgrades = GetUpgradesStartedWithTimer();
            for (int i = 0; i < Upgrades.Length; ++i)
            {
                // Entries of two characters or fewer, and entries that do not split into exactly
                // two parts, are dropped. An entry is kept only while the inventory does not yet
                // have that upgrade on the item. For example, "u1,gun" stays while
                // HasUpgrade("gun", "u1") is false.
                if (!String.IsNullOrEmpty(Upgrades[i]) && Upgrades[i].Length > 2)
                {
                    var valueArray = Upgrades[i].Split(",".ToCharArray());
                    if (valueArray.Length == 2 && !rules.gameState.Inventory.HasUpgrade(valueArray[1], valueArray[0]))
                    {
                        newString += (String.IsNullOrEmpty(newString) ? String.Empty : ";") + Upgrades[i];
                    }
                } 
            }
            // The filtered list replaces the stored one, so finished and malformed entries are
            // removed for good.
            PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, newString);
        }
    }
}
