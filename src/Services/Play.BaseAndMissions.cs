/*
 * Sends player actions to the game server and keeps the local rules object in step with each one.
 * Most purchase calls show a wait modal, change rules locally, then send the command from the
 * callback of Env.netflow.FlushOperationsQueue. The server callback updates server time, hides the
 * modal, applies the result and re-enables the auto resolver. The mission queries read a cache
 * that MCC_Init builds from the player's completed missions and MCC_Release clears, so MCC_Init
 * must run before any MCC_ query. Update polls energy once a second and broadcasts energy and
 * restore-time messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Zenmetor.ContractKiller3;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Analytics;

namespace Services {
	/// <summary>
	/// Play service provide client-server transaction for Rules.
	/// This transaction should update Rules - so Rules are predictable for client transactions
	/// </summary>
	public partial class Play :	Service, IClanInventoryListener, IPlayRulesCallbackReceiver {
		#region CommonMethods
		/// <summary>
		/// Collects from another player supply
		/// </summary>
		/// <param name="onCollect">On collection complete handler</param>
		public void CollectSupply(Action<float> onCollect) {
			// The modal and the collectingSupplyInProcess flag stay set until the server response
			// arrives; both are cleared at the top of the response callback.
			DialogWait.ShowModal();
			collectingSupplyInProcess = true;
		   	Env.netflow.FlushOperationsQueue(() => {
				Env.supplyCollector.PauseServiceOnWaitingCollect();
				// The command is sent from the flush callback, so it goes out after the queued
				// operations have been flushed, and the supply collector is paused while the reply
				// is awaited.
				Env.cgs.SendCmd_collectSupply(new Cmd_collectSupply.Request.Parameters(), (s) => {
					// Update local time from server
					Env.serverTime.UpdateServerTime(s.serverTime);
                    collectingSupplyInProcess = false;
                    DialogWait.HideModal();

					// Update player and Rules
					var diff = s.vaultResultValue - rules.gameState.Inventory.ThirdCurrency;
					rules.AddCurrency(diff, CountableItemType.tc, EventSource.Game, true);
					
					// Update player data
					rules.gameState.PlayerData.SupplyCountNew = s.supplyResultValue;
					// Both supply fields come straight from the response;
					// Env.supplyCollector.Collect runs after them, so it sees the new count and
					// collection time.
					rules.gameState.PlayerData.LastTimeOfCollectSupply = s.lastTimeOfCollectSupply;
					Env.supplyCollector.Collect();
					Env.netflow.EnableAutoResolver();

					// make a callback
					LangUtils.InvokeEvent(onCollect, Mathf.Max(diff, 0));
				});
			});
		}
		/// <summary>
		/// Buys the base upgrade for cash / core / SC4
		/// </summary>
		/// <param name="sItem">Item to buy</param>
		/// <param name="currency">currency</param>
		/// <param name="price">final price (may depends of conversion)</param>
		/// <param name="withConversion">make or not a conversion</param>
		/// <param name="finishBuyProcedure">callback on buy completes</param>
		public void BuyBaseUpgrade(StoreItemRef sItem, CountableItemType currency, long price, bool withConversion, Action finishBuyProcedure) {
			DialogWait.ShowModal();
					
			// An existing watchdog item for this id is reported as a speed-up of a running
			// upgrade. Otherwise, if the store allows the item to be added, it is reported as the
			// start of a timed upgrade.
			var watchdog = Env.watchdog.GetItem(sItem.id);
			if (watchdog == null && Env.store.CanBeAdded(sItem.item.id, (sItem.item as BaseUpgradeRef).upgradable_item_id))
				Analytics.Calculator.BeginUpgradeWithTimer(false);
			if (watchdog != null)
				Analytics.Calculator.SetSpeedUpgrade(sItem.item as UpgradeRef);

			// The price is taken from the local inventory before the server is asked, so the spend
			// shows at once while the modal is up.
			rules.ConsumeCurrency(
				sItem,
				currency,
				price,
				withConversion,
				GetTierCoeffForItem(sItem, null), 
				null,
				null
			);

			Env.netflow.FlushOperationsQueue(() => {
				Env.cgs.SendCmd_buyBaseUpgrade(new Cmd_buyBaseUpgrade.Request.Parameters {
					itemId = sItem.id,
					currencyType = currency,
					currencyAmount = price,
					withConversion = withConversion 
				},(s) => {
					Env.serverTime.UpdateServerTime(s.serverTime);
					DialogWait.HideModal();

					// Whether the upgrade finishes instantly is decided only after the response.
					// Instant upgrades close the timer analytics and refresh the started-upgrade
					// list. Timed ones are registered against the equipped base unit set.
					var instant = rules.CanUpgradeInstantAdded(sItem, currency);
					if (instant)
						Analytics.Calculator.EndUpgradeWithTimer(false, true);

					// The server time is updated just above, so UtcNow here stamps the upgrade
					// start with the server-corrected clock.
					rules.BuyBaseUpgrade(sItem, Env.serverTime.UtcNow, instant);
					if (!instant) {
						var units = rules.gameState.Inventory.GetEquippedBaseUnitSet();
						AddUpgradeWithTimer(sItem.item.id, units);
					}
					else
						UpdateUpgradesStartedWithTimer();
					

					Env.gameAnalytics.ECO__ITEM_SOURCE(sItem, EventSource.Store);
					
					// The caller's callback runs after rules and timers are updated, so it sees
					// the upgrade already applied.
					if (finishBuyProcedure != null)
						finishBuyProcedure();
				
					Env.netflow.EnableAutoResolver();
				});
			});
		}
		/// <summary>
		/// Consumes the price locally and sends the purchase. Each dropped item id comes back
		/// paired with an action that grants it through rules.GiveRewardForMysteryBox. Nothing is
		/// granted until the caller invokes those actions.
		/// </summary>
		public void BuyAndOpenMysteryBox(
			StoreItemRef sItem, 
			CountableItemType currency, 
			long price,
			bool withConversion, 
			Action<List<KeyValuePair<string, Action>>> onComplete
		) {
			DialogWait.ShowModal();
			rules.ConsumeCurrency(
				sItem,
				currency,
				price,
				withConversion,
				GetTierCoeffForItem(sItem, null),
				null,
				null
			);
			
			#region Analytics
			// The sink GUID is read before the request is sent, so every drop reported in the
			// callback is linked to this purchase's transaction.
			var transactionGUID = Analytics.Calculator.GetSINK_GUID(sItem.item.id);
			Env.gameAnalytics.ECO__ITEM_SOURCE(sItem, EventSource.Store);
			#endregion
			
			Env.netflow.FlushOperationsQueue(() => {
				Env.cgs.SendCmd_buyAndOpenMysteryBox(new Cmd_buyAndOpenMysteryBox.Request.Parameters {
						itemId = sItem.id,
						currencyType = currency,
						currencyAmount = price,
						withConversion = withConversion
					},(s) => {
						DialogWait.HideModal();

						List<KeyValuePair<string, Action>> rewards = new List<KeyValuePair<string, Action>>();
						foreach (string item in s.droppedItems) {
							Debug.LogWarning(item);
							// The reward is looked up by the dropped store item id; rewardItem is
							// declared inside the loop, so each add action captures its own item.
							StoreItemRef rewardItem = reference.Get<StoreItemRef>(item);
							
							Action add = () => {
								rules.GiveRewardForMysteryBox(rewardItem.id, sItem.item.id);
							};
							rewards.Add(new KeyValuePair<string, Action>(item, add));
						}

						// The rewards reach the caller before any drop analytics are sent.
						LangUtils.InvokeEvent(onComplete, rewards);
						Env.netflow.EnableAutoResolver();
						
						#region Analytics
						Env.gameAnalytics.CUSTOM__MBOX_CONTENT(sItem.item.id);
						foreach (string item in s.droppedItems) {
							StoreItemRef rewardItem = reference.Get<StoreItemRef>(item);
							Env.gameAnalytics.CUSTOM__DROP_CONTENT(sItem.item.id, rewardItem.item.id);
							// Only drops that the store says can be added are reported further.
							// Currency rewards are reported as currency acquired under the
							// currency's entity id. Any other item is reported as an item source
							// built from an EconomyContext.
							if (rewardItem != null && Env.store.CanBeAdded(rewardItem.item.id, String.Empty)) {
								EntityRef entRef = reference.Get<EntityRef>(rewardItem.item.id);
								if (entRef is CurrencyRef) {
									// The purchase's GUID is stored under the reward's id, so the
									// follow-up currency event is tied to the box purchase.
									Analytics.Calculator.SetSINK_GUID(entRef.id, transactionGUID);
									Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(
										(long)rewardItem.Get_amount(),
										CountableItem.fromString(entRef.id),
										EventSource.MysteryBox,
										null,
										sItem.item.id
									);
								} else {
									Analytics.Calculator.SetSINK_GUID(rewardItem.item.id, transactionGUID);
									var context = new EconomyContext() {
										purchasedItemRef = rewardItem.item,
										storeItemRef = rewardItem,
										itemId = rewardItem.item.id,
										itemCategoryId = rewardItem.Get_category_id(),
										itemAmount = rewardItem.Get_amount()
									};
									Env.gameAnalytics.ECO__ITEM_SOURCE(context, EventSource.MysteryBox, sItem.item.id);
								}
							}
						}
						#endregion
					});
			});
		}
		#endregion
		#region Upgrades
		/// <summary>
		/// Determines whether all base upgrades completed
		/// </summary>
		/// <returns><c>true</c> if all base upgrades are completed; otherwise, <c>false</c>.</returns>
		public bool AreAllBaseUpgradesCompleted() {
			// Gathers the BaseUpgradeRef entries of the upgrades in the equipped base unit set.
			List<BaseUpgradeRef> united_inventory_upgrades_unit_set = InventoryUtils.
				GetUpgradesRef<BaseUpgradeRef>(reference, rules.gameState.Inventory.GetUpgrades(rules.gameState.Inventory.GetEquippedBaseUnitSet()));
			// An upgrade with children still has a next level, so the result is true only when no
			// equipped upgrade has children. An empty list also yields true.
			var isBaseUpgradeList = !united_inventory_upgrades_unit_set.Any(u => u.Children.Count > 0);
			return isBaseUpgradeList;
		}
		#endregion
		#region Bragging
		/// <summary>
		/// Sends the defense brag mail.
		/// </summary>
		/// <param name="text">Brag text.</param>
		/// <param name="pvpType">PvP type.</param>
		public void SendDefenseBragMail(string text, Cmd_sendDefenseBragMail.Type pvpType) {
			// Brag data is cleared locally before sending; the server response is ignored.
			rules.ResetBragData();
			Env.cgs.SendCmd_sendDefenseBragMail(
				new Cmd_sendDefenseBragMail.Request.Parameters {
					text = text,
					type = pvpType
				}, (s) => { });
		}
		#endregion
		#region Other (separating)
		/// <summary>
		/// Checks the energy.
		/// </summary>
		/// <returns>
		/// True if energy is full or false
		/// </returns>
		public bool IsEnergyFull() {
			// Exact equality: any energy below the maximum counts as not full.
			return rules.GetEnergy() == rules.GetMaxEnergy();
		}

		/// <summary>
		/// Throttles the energy check in Update to once per second.
		/// </summary>
		private readonly DoRarely _energyRestoreCheck = new DoRarely();

		/// <summary>
		/// Once a second, restores the energy bars whose restore time has passed and tells the game the
		/// bars and the seconds to the next one (-1 when full).
		/// </summary>
		public override void Update() {
			base.Update();
			// Skips the check until rules and game state exist, and on every frame the throttle
			// does not allow.
			if (rules == null || rules.gameState == null || !_energyRestoreCheck.DoEvery(1f)) {
				return;
			}
			DateTime now = Env.serverTime.UtcNow;
			// Energy is read before the time-based recalculation so a change can be detected. The
			// message carries the value read again after it.
			int energy = rules.GetEnergy();
			if (rules.GetEnergyParamsByTime(now) != energy) {
				GameMessenger.Get<MessageEnergyChanged>().Send(rules.GetEnergy());
			}
			// Seconds to the next bar are rounded up. With a restore time of 300 s and 120.4 s
			// elapsed since the last spend or restore, 179.6 becomes 180; full energy sends -1.
			int remaining = IsEnergyFull() ? -1 : (int)Math.Ceiling(RefUtils.GetInt(reference, "energy_restore_time")
				- (now - rules.gameState.PlayerData.LastEnergyWaistOrRestore).TotalSeconds);
			GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send(remaining);
		}
		#endregion
		#region Missions
		public void MCC_Init() {
			// Rebuilds the cache from scratch. With no completed missions the method returns here,
			// before _blockingMap and _lastCompletedMissionRef are rebuilt.
			_completedMissions.Clear();
			if (rules.gameState.PlayerData.CompletedMissions_02.Count == 0) {
				return;
			}
			Dictionary<string, EntityRef> allMissions = reference.GetRefDict<MissionRef>();

			// Init _completedMissions
			for (int i = 0; i < rules.gameState.PlayerData.CompletedMissions_02.Count; i++) {
				CompletedMissionData completedMission = rules.gameState.PlayerData.CompletedMissions_02[i];
				EntityRef er = null;
				// Completed ids that no longer exist in the reference data are skipped.
				if (!allMissions.TryGetValue(completedMission.Id, out er)) {
					continue;
				}
				// Only repeatable completions carry a time. Others get DateTime.MinValue, which
				// MCC_IsMissionInCurrentSet treats as having no time.
				var crmData = completedMission as CompletedRepeatableMissionData;
				var mission = er as MissionRef;
				// Dictionary.Add throws on a repeated key, so each id may appear only once in the
				// completed list.
				_completedMissions.Add(completedMission.Id, new MCCData {
					mission = mission,
					completionTime = crmData != null ? crmData.CompletionTime : DateTime.MinValue
				});
				// The list's final entry counts as the last completed mission, but only when it
				// resolves to a mission; a skipped final entry leaves the field unset.
				if (i == rules.gameState.PlayerData.CompletedMissions_02.Count - 1) {
					_lastCompletedMissionRef = mission;
				}
			}

			// Init _blockingMap
			_blockingMap.Clear();
			// Inverts each mission's obsolete_missions_list. If mission M lists A, the map gets A
			// -> [M], so completing M later locks A.
			foreach(KeyValuePair<string, EntityRef> kvp in allMissions) {
				MissionRef mission = kvp.Value as MissionRef;
				if (mission == null) {
					continue;
				}
				foreach(string missingMission in mission.obsolete_missions_list) {
					List<MissionRef> blockedMissions = null;
					if (!_blockingMap.TryGetValue(missingMission, out blockedMissions)) {
						blockedMissions = new List<MissionRef>();
						_blockingMap.Add(missingMission, blockedMissions);
					}
					blockedMissions.Add(mission);
				}
			}
		}

		public void MCC_Release() {
			_completedMissions.Clear();
			_blockingMap.Clear();
			_lastCompletedMissionRef = null;
		}

		/// <summary>
		/// With ignoreLastCompleted set, the most recently completed mission is treated as not
		/// completed.
		/// </summary>
		private bool MCC_IsMissionCompleted(MissionRef mission, bool ignoreLastCompleted) {
			if (ignoreLastCompleted && mission == _lastCompletedMissionRef) {
				return false;
			}
			MCCData mccData = null;
			if (_completedMissions.TryGetValue(mission.id, out mccData)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every parent must be in the completed cache; a mission with no parents passes. With the
		/// flag set, a parent that is the last completed mission fails the check.
		/// </summary>
		private bool MCC_AreParentsCompleted(MissionRef mission, bool ignoreLastCompleted) {
			MCCData mccData = null;
			for (int i = 0; i < mission.Parents.Count; i++) {
				if (ignoreLastCompleted && (mission.Parents[i] as MissionRef) == _lastCompletedMissionRef) {
					return false;
				}
				if (!_completedMissions.TryGetValue(mission.Parents[i].id, out mccData)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Looks up the missions that list this one as obsolete. If any of them is completed, this
		/// mission is locked; the last completed one is skipped when the flag is set.
		/// </summary>
		private bool MCC_IsMissionLockedByAnyCompleted(MissionRef mission, bool ignoreLastCompleted) {
			List<MissionRef> blockedMissions = null;
			if (_blockingMap.TryGetValue(mission.id, out blockedMissions)) {
				for (int i = 0; i < blockedMissions.Count; i++) {
					if (ignoreLastCompleted && blockedMissions[i] == _lastCompletedMissionRef) {
						continue;
					}
					if (MCC_IsMissionCompleted(blockedMissions[i], ignoreLastCompleted)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A mission is locked when any parent is incomplete, or when a completed mission has made
		/// it obsolete.
		/// </summary>
		private bool MCC_IsMissionLocked(MissionRef mission, bool ignoreLastCompleted) {
			bool parentsCompleted = MCC_AreParentsCompleted(mission, ignoreLastCompleted);
			if (!parentsCompleted) {
				return true;
			}
			bool lockedByAnyCompleted = MCC_IsMissionLockedByAnyCompleted(mission, ignoreLastCompleted);
			return lockedByAnyCompleted;
		}

		/// <summary>
		/// Picks the set's current mission: the first mission in set order that is not completed.
		/// Failing that, it picks the completed one with the earliest stored time; for A at 10:00,
		/// B at 9:00 and C at 11:00, B wins. Completions without a time are never chosen.
		/// </summary>
		private bool MCC_IsMissionInCurrentSet(MissionRef mission, bool ignoreLastCompleted) {
			if (mission.missions_set_ref == null) {
				return false;
			}
			MissionRef currentMission = null;
			DateTime oldestCompletionTime = DateTime.MaxValue;
			// Need to find the mission in this set without CompletedRepeatableMissionData
			// or with earliest CompletionTime
			foreach (MissionRef m in mission.missions_set_ref.missions) {
				if (ignoreLastCompleted && m == _lastCompletedMissionRef) {
					continue;
				}
				MCCData mccData = null;
				if (!_completedMissions.TryGetValue(m.id, out mccData)) {
					currentMission = m;
					break;
				}
				if (mccData.completionTime != DateTime.MinValue && mccData.completionTime < oldestCompletionTime) {
					currentMission = m;
					oldestCompletionTime = mccData.completionTime;
				}
			}
			return currentMission == mission;
		}

		/// <summary>
		/// Determines whether the mission is shown (in mission tab by examples)
		/// </summary>
		/// <param name="mission">Mission.</param>
		/// <param name="ignoreLastCompleted">Ignore if mission is last mission in completed missions list</param>
		public bool MCC_IsMissionShown(MissionRef mission, bool ignoreLastCompleted = false) {
			// Shown means unlocked and either not yet completed or the current mission of its set;
			// a null mission is never shown.
			if (mission == null) {
				return false;
			}
			bool locked = MCC_IsMissionLocked(mission, ignoreLastCompleted);
			if (locked) {
				return false;
			}
			if (!MCC_IsMissionCompleted(mission, ignoreLastCompleted)) {
				return true;
			}
			return MCC_IsMissionInCurrentSet(mission, ignoreLastCompleted);
		}


		/// <summary>
		/// Determines whether this instance is mission shown the specified id.
		/// </summary>
		/// <returns><c>true</c> if this instance is mission shown the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="id">The identifier.</param>
		public bool IsMissionShown(string id)
		{
			// Uses the player's stored completed list rather than the MCC cache.
			return IsMissionShown(id, rules.gameState.PlayerData.CompletedMissions_02);
		}

		/// <summary>
		/// Determines whether this mission is shown the specified id.
		/// </summary>
		/// <returns><c>true</c> if this instance is  mission shown the specified id; otherwise, <c>false</c>.</returns>
		/// <param name="id">The mission identifier.</param>
		/// <param name="completedMissions">The list of completed missions.</param>
		public bool IsMissionShown(string id, List<CompletedMissionData> completedMissions)
		{
			// Same shape as MCC_IsMissionShown, but every test is delegated to rules with the
			// given completed list.
			return !rules.IsMissionLocked(id, completedMissions) && (!rules.IsMissionCompleted(id, completedMissions) || rules.IsMissionCurrentMissionInSet(id, completedMissions));
		}

		public bool IsChapterCompleted(ChapterRef chapter) {
			// Takes the first boss mission of the chapter; a chapter without a boss is never
			// completed or found.
			var boss = reference.GetAll<MissionRef>().Find(
				m => m.chapter_ref == chapter && m.mission_type == MissionType.boss);
			if (boss != null) {
				return rules.IsMissionCompleted(boss.id);
			}
			return false;
		}

		public bool IsChapterBossFound(ChapterRef chapter) {
			var boss = reference.GetAll<MissionRef>().Find(
				m => m.chapter_ref == chapter && m.mission_type == MissionType.boss);
			if (boss != null) {
				return IsMissionShown(boss.id);
			}
			return false;
		}

		/// <summary>
		/// Calculates the time when repeatable mission reset
		/// </summary>
		/// <returns>The time when mission resets.</returns>
		public DateTime GetTimeWhenMissionResets(MissionRef mission) {
			// Only a repeatable completion record for this mission counts.
			CompletedRepeatableMissionData crm = rules.gameState.PlayerData.CompletedMissions_02.Find(
				d => d.Id == mission.id && d is CompletedRepeatableMissionData) as CompletedRepeatableMissionData;
			bool reset = crm != null && mission.reset_timer > 0;
			// Reset time is completion time plus reset_timer seconds: completed at 12:00:00 with
			// 3600 gives 13:00:00. Without a record, or with a timer of zero or less, it returns
			// DateTime.MinValue.
			return reset ? crm.CompletionTime + new TimeSpan(0, 0, mission.reset_timer) : DateTime.MinValue;
		}
		#endregion
		#region Missions sets
		public void UnlockRepeatableMissionsSet(string storeItemId, CountableItemType currency, bool withConversion) {
			var storeItemRef = reference.Get<StoreItemRef>(storeItemId);
			var setRef = storeItemRef.item as MissionsSetRef;
			// The price is computed locally and charged with a tier coefficient of 1. The set is
			// unlocked in rules before the command is sent, and the response is ignored.
			long price = rules.GetPrice(storeItemRef, currency);
			rules.ConsumeCurrency(storeItemRef, currency, price, withConversion,
				rules.GetCoeffsByTier(1f), null, null);
			Env.gameAnalytics.ECO__ITEM_SOURCE(storeItemRef, EventSource.Store);
			rules.UnlockRepeatableMissionsSet(setRef.id);
			Env.cgs.SendCmd_unlockRepeatableMissionsSet(
				new Cmd_unlockRepeatableMissionsSet.Request.Parameters {
					id = storeItemRef.id,
					price = price,
					currencyType = currency,
					withConversion = withConversion 
				},
				(s) => {
					
				}
			);
		}
		#endregion
		#region Battle
		public void ConsumeEnergyItem(CountableItemType itemType) {
			// The item is consumed locally and both messages go out before the server is told; the
			// response is ignored.
			rules.ConsumeEnergyItem(itemType);
			GameMessenger.Get<MessageCountableAmountChanged>().Send(
				CountableItem.id(itemType), rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(itemType)));
			GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
			Env.cgs.SendCmd_consumeEnergyItem(new Cmd_consumeEnergyItem.Request.Parameters {
				type = itemType
			}, (s) => {
				// do nothing
			});
		}
		#endregion
		#region Leaderboards
		public void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete) {
			Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), (response) => { 
				// Update local time from server
				Env.serverTime.UpdateServerTime(response.serverTime);

				// Server time is updated first, then event state, player and clan leaderboard
				// data; the caller gets the active list last.
				UpdateLeaderboardsParams(response.activeLeaderboards, response.lastLeaderboardSync, response.currentEventBracketLeaderboardNameForSend, response.seasonEngaged);
				LangUtils.InvokeEvent(onComplete, response.activeLeaderboards);
			});
		}

		private void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend, string seasonEngaged) {
			// Each check runs before rules receive the new list, so it compares the stored event
			// names with the fresh server list.
			CheckEventWasFinished(rules.gameState.PlayerData.CurrentEventName, activeLeaderboards, EventType.PVPEvent);
			CheckEventWasFinished(rules.gameState.PlayerData.CurrentBracketEventName, activeLeaderboards, EventType.PVPBracketEvent);
			rules.UpdateLeaderboardsParams(activeLeaderboards, lastLeaderboardSync, currentEventBracketLeaderboardNameForSend);

			Env.clan.rules.UpdateLeaderboardsParams(activeLeaderboards, seasonEngaged);
		}

		private void CheckEventWasFinished(string eventName, List<LeaderboardInfo> activeLeaderboards, EventType eventType) {
			if (!string.IsNullOrEmpty(eventName)) {
				// If the stored event has no entry among the active leaderboards, its event
				// variables are cleared in rules. An empty name is skipped.
				LeaderboardInfo event_leaderboard = activeLeaderboards.Find(l =>
					string.Equals(l.leaderboard, eventName));
				if (event_leaderboard == null) {
					rules.EmptyEventVars(eventType);
				}
			}
		}

		public string GetLeaderboardName() {
			foreach (string leaderboardName in rules.gameState.PlayerData.ActiveLeaderboards) {
				// Matches on the part before the first underscore, so a suffixed TopScoreVP name
				// is returned as stored. With no match, the bare base name is used.
				string[] spec = leaderboardName.Split('_');
				if (spec[0] == "TopScoreVP") {
					return leaderboardName;
				}
			}
			return "TopScoreVP";
		}

		public string GetClanLeaderboardName() {
			return "ClanScoreVP";
		}
		#endregion
		#region Storage methods
		/// <summary>
		/// Sets the tutorial step.
		/// </summary>
		/// <param name="tutorialStep">Tutorial step.</param>
		public void SetTutorialStep(TutorialData.Step tutorialStep) {
			PlayTutorial.SetStep(rules, tutorialStep);
			// After the step is stored locally, mail and leaderboards are synced; the completion
			// callback does nothing.
			Env.SyncMailLeaderboards(() => { });
		}

		/// <summary>
		/// Sets the game settings.
		/// </summary>
		/// <param name="data">Settings data.</param>
		public void SetGameSettings(GameSettingsData data) {
			// Settings take effect locally and in rules before the server is told; the response is
			// ignored.
			ApplyGameSettings(data);
			rules.SetGameSettings(data.MusicEnabled, data.SoundsEnabled, data.SensivityLevel, data.NotificationsEnabled, data.BraggingEnabled);
			Env.cgs.SendCmd_setGameSettings(
				new Cmd_setGameSettings.Request.Parameters {
					musicEnabled = data.MusicEnabled,
					soundsEnabled = data.SoundsEnabled,
					sensivityLevel = data.SensivityLevel,
					notificationsEnabled = data.NotificationsEnabled,
					braggingEnabled = data.BraggingEnabled
				}, (response) => { });
		}

		public void OnPushNotificationsButtonPressed(int currencyAmount, Action onResponse) {
			Env.cgs.SendCmd_pushNotificationsButtonPressed(
				new Cmd_pushNotificationsButtonPressed.Request.Parameters(),
				(response) => {
					// The currency amount is applied to rules only after the server replies.
					rules.OnPushNotificationsButtonPressed(currencyAmount);
					LangUtils.InvokeEvent(onResponse);
				});
		}

		public void OnRatedOrDeniedButtonPressed(bool denied) {
			// The auto resolver stays off and the modal stays up until the reply, then both are
			// restored before rules are updated.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.cgs.SendCmd_ratedOrDeniedButtonPressed(
				new Cmd_ratedOrDeniedButtonPressed.Request.Parameters(),
				(s) => {
					DialogWait.HideModal();
					Env.netflow.EnableAutoResolver();
					rules.OnRatedOrDeniedButtonPressed();
				});
		}

		public void ChangeNickname(string nickname, Action<Cmd_changeNickname.Response> onResponse) {
			Env.cgs.SendCmd_changeNickname(
				new Cmd_changeNickname.Request.Parameters { nickname = Convert.ToBase64String(Encoding.UTF8.GetBytes(nickname)) },
				(response) => {
					// Rules, Gluon player info and clan data change only on SUCCESS; the callback
					// receives every result.
					if (response.result == Cmd_changeNickname.Response.Result.SUCCESS) {
						rules.ChangeNickname(nickname);
						Gluon.Instance.playerInfo.nickName = nickname;
						Env.clan.ProcessPlayerNicknameChanged(nickname);
					}
					LangUtils.InvokeEvent(onResponse, response);
				});
		}
		#endregion

		public void CheckPartnerCurrency() {
			Env.cgs.SendCmd_checkPartnerCurrency(
					new Cmd_checkPartnerCurrency.Request.Parameters(),
					response => {
						// The response is used only to update server time.
						Env.serverTime.UpdateServerTime(response.serverTime);
					},
					this,
					true
					);
		}
	}
}
