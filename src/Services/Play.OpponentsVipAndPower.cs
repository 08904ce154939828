/*
 * Handles the client side of PvP opponent search, duel start and finish, VIP event rewards, and
 * power and unlock lookups for store items. Server commands are sent through Env.cgs, and their
 * callbacks apply the matching local state changes through rules. For PvP, an opponent is found
 * first (FindOpponent or FindWGOpponent), which stores duel data and _lastDuelOpponentStats; then
 * StartDuel and FinishDuel run. StartDuel pauses Helpshift notifications and FinishDuel's callback
 * resumes them. VIP rewards are verified through the server, and then dialogs are queued and shown
 * in a fixed order.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Analytics;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public partial class Play : Service, Zenmetor.ContractKiller3.Game.Server.IClanInventoryListener, Zenmetor.ContractKiller3.Game.Server.IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// Currency is consumed and logged only inside the server callback, so nothing is charged
		/// unless the command completes. The opponent is built from the current walled-garden bot,
		/// carrying the initial game state's weapons.
		/// </summary>
		public void FindWGOpponent(CountableItemType currency, long price, bool withConversion, Action<Zenmetor.ContractKiller3.Game.Server.OpponentStatsPVP> Done)
		{
			Env.cgs.SendCmd_findWGOpponent(delegate()
			{
				rules.ConsumeCurrency(currency, price, withConversion);
				Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);
				// An empty bot id is passed because this path never has server bot data, unlike
				// FindOpponent.
				rules.ProcessFindingOpponent(string.Empty);

				PVPWalledGardenBotRef wgBotRef = Env.play.rules.GetCurrentWalledGardenBot();
				var opponent = Env.play.rules.CreateWalledGardenOpponent(wgBotRef);
				opponent.name = Env.play.GetPVPWalledGardenBotName(wgBotRef);
				string tutorialWeaponID = Zenmetor.ContractKiller3.Game.Server.PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
				GameStateRef gameState = Env.play.reference.Get<GameStateRef>("initial");
				opponent.weapons = new List<string>(gameState.GetWeapons());

				// The tutorial assault weapon is added only when it has an id and is not already
				// listed, so the list holds no duplicate.
				if (!string.IsNullOrEmpty(tutorialWeaponID) && !opponent.weapons.Contains(tutorialWeaponID))
				{
					opponent.weapons.Add(tutorialWeaponID);
				}

				// Upgrades stay null, and that same null is passed to both power lookups below.
				opponent.weaponUpgrades = null;

				PlayerWeaponRef sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, opponent.weapons);
				opponent.sniperPower = Env.play.rules.GetPowerForOpponentWeapon(sniper, opponent.weaponUpgrades);

				PlayerWeaponRef assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, opponent.weapons);
				opponent.assaultPower = Env.play.rules.GetPowerForOpponentWeapon(assault, opponent.weaponUpgrades);

				// The stats are cached before Done runs, so code triggered by Done can already
				// read them.
				_lastDuelOpponentStats = opponent;
				Done(opponent);
			});
		}

		/// <summary>
		/// Bridges TryToBuy and a search call. The store item argument from the purchase callback
		/// is dropped, and only the currency, price and conversion flag are forwarded. On failure
		/// onFail runs instead.
		/// </summary>
		public void TryToFindOpponent(Action<CountableItemType, long, bool> findOpponent, Action onFail)
		{
			TryToBuy(null, rules.GetPvpFindCurrency(), rules.GetPvpFindPrice(), true,
				delegate(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
				{
					findOpponent(currency, price, withConversion);
				}, onFail);
		}

		public void FindOpponent(string id, CountableItemType currency, long price, bool withConversion, Action<Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response> onFound)
		{
			Env.cgs.SendCmd_findOpponent(
				new Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Request.Parameters {
					opponentID = id,
					withConversion = withConversion
				},
				delegate(Zenmetor.ContractKiller3.Game.Server.Cmd_findOpponent.Response response)
				{
					// When the server answers with bot data, any opponentStats in the response are
					// replaced by a bot built locally from the player's own loadout.
					if (response.botData != null)
					{
						response.opponentStats = CreateBotOpponent(response.botData.botPower, response.botData.botId);
					}

					// Victory points, currency use and duel data apply only when an opponent
					// exists.
					if (response.opponentStats != null)
					{
						Calculator.SetOpponentVP(response.opponentStats.victoryPoints);

						// Skip processing for revenge
						if (string.IsNullOrEmpty(id))
						{
							// This runs only for a fresh search (empty id). A given id skips the
							// charge and the analytics sink.
							rules.ConsumeCurrency(currency, price, withConversion);
							Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);
							rules.ProcessFindingOpponent(response.botData == null ? string.Empty : response.botData.botId);
						}
						rules.StoreDuelData(response.duelData);
					}

					// This is set even when opponentStats is null, which clears any earlier
					// opponent.
					_lastDuelOpponentStats = response.opponentStats;
					
					onFound(response);
				}
			);

		}

		// Create just the bot base data.
		// The rest of opponent data belongs to the player.
		//
		private Zenmetor.ContractKiller3.Game.Server.OpponentBasePVP CreateBotBase(long weaponPower, string unitSetId)
		{
			var ret = new Zenmetor.ContractKiller3.Game.Server.OpponentBasePVP();

			ret.UnitSetId = unitSetId;
			// The bot base's upgrades depend only on the server-given bot power and the unit set
			// id.
			ret.Upgrades = rules.GetBotBaseUpgrades(weaponPower, unitSetId);

			return ret;
		}


		private Zenmetor.ContractKiller3.Game.Server.OpponentStatsPVP CreateBotOpponent(long weaponPower, string botId)
		{
			// The bot id is written into game state before any stats are built, even an empty one.
			rules.gameState.PvPBot = botId;

			var ret = new Zenmetor.ContractKiller3.Game.Server.OpponentStatsPVP();
			
			// Victory points fall near the player's own. For example, 1000 win points gives
			// Unity's Random.Range(800, 1200), an int from 800 to 1199, because the int overload
			// excludes the maximum.
			ret.victoryPoints = UnityEngine.Random.Range(
				(int)(rules.gameState.pvpWinPoints * 0.8f),
				(int)(rules.gameState.pvpWinPoints * 1.2f));


			var gameStateRef = reference.Find<GameStateRef>("initial");

			// The bot mirrors the player's equipped weapons. Its sniper and assault power use the
			// player's own upgrades for those weapons.
			ret.weapons = new List<string>(rules.gameState.Inventory.GetEquippedWeaponIds());
			ret.weaponUpgrades = null;

			// We use only sniper and assault weapons in pvp.
			PlayerWeaponRef sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, ret.weapons);
			ret.sniperPower = Env.play.rules.GetPowerForOpponentWeapon(sniper, rules.gameState.Inventory.GetUpgrades(sniper.id));

			PlayerWeaponRef assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, ret.weapons);
			ret.assaultPower = Env.play.rules.GetPowerForOpponentWeapon(assault, rules.gameState.Inventory.GetUpgrades(assault.id));
			
			// The base comes from the "initial" game state's base unit set, scaled by the bot
			// power.
			ret.baseData = CreateBotBase(weaponPower, gameStateRef.base_unit_set);

			// *Semen* - the archetype of all bots.
			//
			ret.id = botId;
			// Without a bot id or a static bot entry, the fixed fallback name is used.
			StaticBotRef staticBotRef = string.IsNullOrEmpty(botId) ? null : reference.Get<StaticBotRef>(botId);
			ret.name = (staticBotRef == null) ? "Semen" : staticBotRef.name;

			// Level, drone weapons, drone and skin are copied from the player or the reference
			// defaults.
			ret.level = rules.GetPlayerLevel();

			ret.equippedSupportDroneWeapons = rules.GetEquippedSupportDroneWeaponsData();
			ret.supportDrone = rules.gameState.Inventory.GetSupportDrone();
			ret.opponentSkin = RefUtils.GetString(reference, "default_player_body_skin_id");
			return ret;
		}

		public void StartDuel(string mailId, bool allIn, Action onComplete)
		{
			// This needs to be reset before Env.flags.Set(EnvFlags.GameplayRunning)
			// and before all things that synhonysly call Env.flags.Set(EnvFlags.GameplayRunning).
			// Otherwise player may get CVA.
			//
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
			// The flag is set right after the offer id is cleared, as the comment above requires.
			Env.flags.Set(EnvFlags.GameplayRunning);

			// Pending operations are flushed before the start command, so the server sees them
			// first.
			Env.netflow.FlushOperationsQueue(() => 
				StartDuelImpl(mailId, allIn, onComplete));

			// Offers for both a win and a loss are preloaded, because the result is not known yet.
			if (AAds_Wrapper.Instance != null)
			{
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(rules.GetCVAPVPOffer(true));
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(rules.GetCVAPVPOffer(false));
			}
		}
		
		private void StartDuelImpl(String mailID, bool allIn, Action onComplete)
		{
			// Notifications stay paused for the whole duel until FinishDuel's callback resumes
			// them.
			Env.helpShift.PauseDisplayNotifications();

			Env.cgs.SendCmd_startDuel(
				new Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Request.Parameters {
					opponentID = rules.gameState.ActiveDuelData.opponentId,
					revengedMailID = mailID,
					allIn = allIn,
				},
				delegate(Zenmetor.ContractKiller3.Game.Server.Cmd_startDuel.Response response)
				{
					// Local duel state starts only after the server acknowledges, using server
					// time.
					rules.StartDuel(mailID, allIn, Env.serverTime.UtcNow);
					GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
					LangUtils.InvokeEvent(onComplete);					
				});
		}
		
		public void FinishDuel(Zenmetor.ContractKiller3.Game.Server.MissionResult missionResult)
		{
			// The modal blocks input until the finish response arrives.
			DialogWait.ShowModal();
			var forfeited = Zenmetor.ContractKiller3.GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.Forfeit;
			var offer = rules.GetCVAPVPOffer(missionResult.win);
			// A video counts as available only when the duel was not forfeited and an offer
			// exists. It also needs a preloaded ad for the first zone id that contains the
			// lower-cased environment name. If no zone matches, FirstOrDefault passes null.
			var isOfferVideoAvailable = !forfeited && offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(
				offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());
			Env.cgs.SendCmd_finishDuel(
				new Zenmetor.ContractKiller3.Game.Server.Cmd_finishDuel.Request.Parameters
				{
					result = missionResult,
					isOfferVideoAvailaible = isOfferVideoAvailable,
				},
				delegate(Zenmetor.ContractKiller3.Game.Server.Cmd_finishDuel.Response response)
				{
					DialogWait.HideModal();
					
					// Server time is updated before the response is processed, so that handling
					// sees current time.
					Env.serverTime.UpdateServerTime(response.serverTime);

					OnFinishDuelCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);
					if (isOfferVideoAvailable)
					{
						// The offer id is saved only after completion handling and only when a
						// video was reported available.
						PlayerPrefs.SetString(CVA_OFFER_ID, offer.id);
					}
					Env.helpShift.ResumeDisplayNotifications();
				}
			);
		}

		public StoreItemRef GetRefillEnergyItem(bool full)
		{
			// true selects the ef item and false selects ep. The match must also be in the
			// "energy" category, and the result is null when nothing matches.
			string itemId = CountableItem.id(full ? CountableItemType.ef : CountableItemType.ep);
			StoreItemRef result = reference.GetAll<StoreItemRef>().Find(
				i => (i.item.id == itemId && i.Get_category_id().Equals("energy")));
			return result;
		}

		private void OnVerifyVIPEventReward(Zenmetor.ContractKiller3.Game.Server.Cmd_verifyVIPEventReward.Response response)
		{
			// Two queues hold dialogs so they can run after all rewards are applied. Craft part
			// dialogs in queue always run before the entries in errorQueue.
			var errorQueue = new Queue<Action> ();
			var queue = new Queue<Action>();

			DialogWait.HideModal();

			// Pending rewards are cleared whatever the server verified, so unverified ids are
			// dropped.
			rules.gameState.PlayerData.PendingVIPEventRewards.Clear();
			int lastReward = 0;
			// The first and last verified ids set the analytics start and target values. The start
			// value is the numeric suffix of the reward before the first one, or 0 if it is the
			// first. For example, first id at index 2 and preceding id "a_40" gives 40.
			if (response.verifiedRewardIds.Count > 0)
			{	
				var vipEvent = Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
				var initialReward = vipEvent.rewards.Find(r => r.id == response.verifiedRewardIds[0]);
				int initialRewardIndex = vipEvent.rewards.IndexOf(initialReward);
				var finalReward = vipEvent.rewards.Find(r => r.id == response.verifiedRewardIds[response.verifiedRewardIds.Count - 1]);
				// Stored 1-based: a final reward at index 2 gives 3.
				lastReward = vipEvent.rewards.IndexOf(finalReward) + 1;

				int initialRewardValue;
				if (initialRewardIndex > 0)
				{
					var initialRewardStringValue = vipEvent.rewards[initialRewardIndex - 1].id.Split('_');
					initialRewardValue = int.Parse(initialRewardStringValue[initialRewardStringValue.Length - 1]);
				}
				else
				{
					initialRewardValue = 0;
				}
				Calculator.SetVIPEventInitialReward(initialRewardValue.ToString());
				var finalRewardValue = response.verifiedRewardIds[response.verifiedRewardIds.Count() - 1].Split('_');
				Calculator.SetVIPEventTargetReward(finalRewardValue[finalRewardValue.Length - 1]);

				var reward = reference.Get<VIPEventRewardRef>(response.verifiedRewardIds[response.verifiedRewardIds.Count() - 1]);
				Calculator.SetVIPEventReward(reward);
			}

			// Rewards are applied from the last verified id back to the first.
			for (var i = response.verifiedRewardIds.Count - 1; i >= 0; --i)
			{
				var id = response.verifiedRewardIds[i];
				var reward = reference.Find<VIPEventRewardRef>(id);
				var currentReward = response.verifiedRewardIds[i].Split('_');
				Calculator.SetVIPEventCurrentReward(currentReward[currentReward.Length - 1]);				
				// One sink GUID per reward is bound to every currency and store item that reward
				// grants.
				String guid = Calculator.CreateSINK_GUID(id);
				EconomyContext economyContext = new EconomyContext {
					itemId = id,
					itemCategoryId = "ts_event_reward",
					itemAmount = 1
				};
				Env.gameAnalytics.ECO__ITEM_SOURCE(economyContext, Zenmetor.ContractKiller3.Game.Server.EventSource.VIP);
				if (reward.sc > 0)
				{
					Calculator.SetSINK_GUID(CountableItem.id(CountableItemType.sc), guid);
				}
				if (reward.hc > 0)
				{
					Calculator.SetSINK_GUID(CountableItem.id(CountableItemType.hc), guid);
				}
				if (reward.tc > 0)
				{
					Calculator.SetSINK_GUID(CountableItem.id(CountableItemType.tc), guid);
				}
				if (reward.store_item_ids.Count > 0)
				{
					for(var j = 0;j < reward.store_item_ids.Count;++j)
					{
						var storeItem = reference.Get<StoreItemRef>(reward.store_item_ids[j]);
						Calculator.SetSINK_GUID(storeItem.item.id, guid);
					}
				}
				// Apply reward and get info for next reward.
				rules.GiveVIPEventReward(id);
				Env.gameAnalytics.PROG__TS_LEVEL_UP();
				var vipEvent = rules.RefreshAndGetCurrentVIPEvent();

				if (vipEvent != null)
				{
					reward = vipEvent.rewards.Find(r => r.id == id) ?? reward;
					int rewardIndex = vipEvent.rewards.IndexOf(reward);
					// A new-level dialog is queued when this reward shares its level with the
					// previous one and the next reward is higher. The first and last rewards are
					// skipped.
					if (rewardIndex > 0 && rewardIndex < vipEvent.rewards.Count - 1)
					{
						var prevReward = vipEvent.rewards[rewardIndex - 1];
						var nextReward = vipEvent.rewards[rewardIndex + 1];	
						if (reward.level == prevReward.level && reward.level < nextReward.level)
						{
							errorQueue.Enqueue(delegate { VIPEventNewLevelDialog.Create(vipEvent, nextReward.level);});
						}
					}
				}

				// Only the last verified reward, which this loop handles first, gets
				// shouldRedirect true.
				var shouldRedirect = i == response.verifiedRewardIds.Count - 1;
				var remainingIDs = reward.store_item_ids.ToList();

				// Craft part items are taken one by one from a copy of the ids until none remain.
				// Parts that are neither weapon nor body skin parts are removed without a dialog.
				while (true)
				{
					var craftPartStoreItem = remainingIDs.Select(s => reference.Get<StoreItemRef>(s))
									.FirstOrDefault(s => s.item is global::Zenmetor.ContractKiller3.Model.CraftPartRef);

					if (craftPartStoreItem == null) break;

					remainingIDs.Remove(craftPartStoreItem.id);

					var craftPart = craftPartStoreItem.item as global::Zenmetor.ContractKiller3.Model.CraftPartRef;
					if(!craftPart.IsWeaponPart() && !craftPart.IsBodySkinPart())
					{
						continue;
					}

					// Only the first craft dialog queued across all rewards gets goToCraft true.
					var goToCraft = (queue.Count == 0);
					queue.Enqueue(delegate { global::Zenmetor.ContractKiller3.CraftPartRewardDialog.Create(craftPartStoreItem, goToCraft); });
				}

				errorQueue.Enqueue(delegate { global::Zenmetor.ContractKiller3.VIPEventRewardDialog.Create(reward.hc_goal, reward.store_item_ids, shouldRedirect); });

			}

			if ( lastReward > 0 )
			{
				Calculator.SetVIPEventLastRewardLevel(lastReward.ToString());
			}

			while(queue.Count > 0)
			{
				queue.Dequeue()();
			}
			
			// Reward and level dialogs run after every craft dialog.
			while(errorQueue.Count > 0)
			{
				errorQueue.Dequeue()();
			}
			// Cleared only here, so the flag stays set until the server replies.
			_checkVIPEventCommandInProgress = false;
		}

		public void CheckAndProcessPendingVIPEventRewards()
		{
			// Nothing is sent when no rewards are pending. The command carries a copy of the
			// pending list, taken after the operations queue is flushed.
			if (rules.gameState.PlayerData.PendingVIPEventRewards.Count > 0)
			{
				DialogWait.ShowModal();
				_checkVIPEventCommandInProgress = true;
				Env.netflow.FlushOperationsQueue(() =>
				{
					Env.cgs.SendCmd_verifyVIPEventReward(
						new Zenmetor.ContractKiller3.Game.Server.Cmd_verifyVIPEventReward.Request.Parameters
						{
							rewardIds = rules.gameState.PlayerData.PendingVIPEventRewards.ToList()
						},
						OnVerifyVIPEventReward
					);
				});
			}
		}

		public long GetCurrentVIPEventHCSpent()
		{
			// Spent hard currency counts as 0 while no VIP event is running.
			if (Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(rules) == null)
				return 0;
			return rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
		}

		public VIPEventRewardRef GetPrevVIPGoal()
		{
			var vipEvent = Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (vipEvent == null) return null;
			var hcSpent = GetCurrentVIPEventHCSpent();
			// Returns the last reward whose goal has been reached, which assumes rewards are
			// ordered by rising goal. GetNextVIPGoal returns the first goal not yet reached.
			return vipEvent.rewards.FindLast(g => g.hc_goal <= hcSpent);
		}

		public VIPEventRewardRef GetNextVIPGoal()
		{
			var vipEvent = Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (vipEvent == null) return null;
			var hcSpent = GetCurrentVIPEventHCSpent();
			return vipEvent.rewards.Find(g => g.hc_goal > hcSpent);
		}

		public long GetHCToVIPReward()
		{
			var nextGoal = GetNextVIPGoal();
			if (nextGoal == null) return 0;
			// Goals 100 and 300 with 150 spent give the next goal 300 and return 150. The result
			// is 0 once every goal is reached.
			return nextGoal.hc_goal - GetCurrentVIPEventHCSpent();
		}

		public int GetCurrentVIPLevel()
		{
			// Returns the next goal's level. When all goals are reached it returns the last
			// reached goal's level, and 0 when there is no event or no goals.
			var nextGoal = GetNextVIPGoal();
			if (nextGoal == null)
			{
				var prevGoal = GetPrevVIPGoal();
				return (prevGoal == null) ? 0 
				                          : prevGoal.level;
			}
			return nextGoal.level;
		}

		public VIPEventRewardRef GetTopVIPRewardForLevel(int level)
		{
			var vipEvent = Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (vipEvent == null) return null;
			// Returns the last reward at that level, or null.
			return vipEvent.rewards.FindLast(r => r.level == level);
		}

		public int GetUnlockLevel(global::Zenmetor.ContractKiller3.Model.StoreItemRef itemRef)
		{
			// Returns the lowest lock level among currencies with a positive price. For example,
			// an sc price with lock 5 and an hc price with lock 3 gives 3. When no currency has a
			// price, int.MaxValue is returned. GetUnlockClanLevel does the same with clan locks.
			int requiredLevel = int.MaxValue;

			long spentSC = rules.GetPrice(itemRef, CountableItemType.sc);
			long spentHC = rules.GetPrice(itemRef, CountableItemType.hc);
			long spentTC = rules.GetPrice(itemRef, CountableItemType.tc);
			long spentFC = rules.GetPrice(itemRef, CountableItemType.fc);

			if (spentSC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, rules.GetLock(itemRef, CountableItemType.sc));
			}
			if (spentHC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, rules.GetLock(itemRef, CountableItemType.hc));
			}
			if (spentTC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, rules.GetLock(itemRef, CountableItemType.tc));
			}
			if (spentFC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, rules.GetLock(itemRef, CountableItemType.fc));
			}

			return requiredLevel;
		}

		public int GetUnlockClanLevel(global::Zenmetor.ContractKiller3.Model.StoreItemRef itemRef)
		{
			int requiredLevel = int.MaxValue;

			long spentSC = rules.GetPrice(itemRef, CountableItemType.sc);
			long spentHC = rules.GetPrice(itemRef, CountableItemType.hc);
			long spentTC = rules.GetPrice(itemRef, CountableItemType.tc);
			long spentFC = rules.GetPrice(itemRef, CountableItemType.fc);

			if (spentSC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, Env.clan.inventoryRules.GetClanLock(itemRef, CountableItemType.sc));
			}
			if (spentHC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, Env.clan.inventoryRules.GetClanLock(itemRef, CountableItemType.hc));
			}
			if (spentTC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, Env.clan.inventoryRules.GetClanLock(itemRef, CountableItemType.tc));
			}
			if (spentFC > 0)
			{
				requiredLevel = Mathf.Min(requiredLevel, Env.clan.inventoryRules.GetClanLock(itemRef, CountableItemType.fc));
			}
			return requiredLevel;
		}

		public string GetLastCompletedMissionId()
		{
			// Returns null for a missing or empty list, otherwise the last entry's id.
			if (rules.gameState.PlayerData.CompletedMissions_02 == null || rules.gameState.PlayerData.CompletedMissions_02.Count == 0)
			{
				return null;
			}

			return rules.gameState.PlayerData.CompletedMissions_02.Last().Id;
		}

		public float GetTier(string id)
		{
			// Items whose reference is not an ITierRef report tier 0.
			var itemTierRef = reference.Get<EntityRef>(id) as ITierRef;
			
			if (itemTierRef != null)
			{
				return itemTierRef.tier;
			}

			return 0;
		}

		public long GetPower(EntityRef itemRef)
		{
			// Each GetPower overload resolves power against the player's inventory through
			// InventoryUtils.
			return InventoryUtils.GetPower<IPowerRef>(reference, itemRef.id, itemRef as IPowerRef, rules.gameState.Inventory);
		}

		public long GetPower(IUpgradableParameterInfoProvider infoProvider)
		{
			return InventoryUtils.GetPower<IPowerRef>(reference, infoProvider.Id, infoProvider.Ref, rules.gameState.Inventory);			
		}
		
		public long GetPower(string id, IPowerRef iPowerRef)
		{
			return InventoryUtils.GetPower<IPowerRef>(reference, id, iPowerRef, rules.gameState.Inventory);
		}

		public long GetShownPower(EntityRef itemRef)
		{
			// -1 is passed as the inventory index when none is given.
			return GetShownPower(itemRef, -1);
		}

		public long GetShownPower(EntityRef itemRef, int inventoryIndex)
		{
			// Cases are checked in order. An owned drone uses the current support drone's level. A
			// drone weapon uses its current level if owned at the index, or its level for 0 XP if
			// not. Other owned items use inventory power, and unowned items use the reference's
			// base power, or 0.
			if (itemRef is global::Zenmetor.ContractKiller3.Model.SupportDroneRef && rules.gameState.Inventory.HasItem(itemRef.id))
			{
				var droneLevelRef = rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(rules.GetCurrentSupportDroneRef(), 0);
				return droneLevelRef.power;
			}
			else if (itemRef is global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef)
			{
				global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef weaponLevelRef = null;
				if (rules.gameState.Inventory.HasItem(itemRef.id, inventoryIndex))
				{
					weaponLevelRef = rules.GetCurrentUpgradableLevel<global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef>(itemRef, inventoryIndex);
				}
				else
				{
					weaponLevelRef = rules.GetUpgradableLevelForXP<global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef>(itemRef, 0);
				}
				return weaponLevelRef.power;
			}
			else if (rules.gameState.Inventory.HasItem(itemRef.id))
			{
				var power = GetPower(itemRef);
				return power;				
			}
			else if (itemRef is IPowerRef)
			{
				return (itemRef as IPowerRef).power;
			}
			
			return 0;
		}

		public long GetMaxPower(EntityRef entity)
		{
			// Weapons use maxPower. Drone weapons use the power of the level reached at the
			// highest XP. Other items give 0.
			if(entity is global::Zenmetor.ContractKiller3.Model.PlayerWeaponRef)
			{
				return GetMaxWeaponPower(entity as global::Zenmetor.ContractKiller3.Model.PlayerWeaponRef);
			}
			else if(entity as global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef != null)
			{
				return GetDroneWeaponLevelMax(entity as global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef).power;
			}

			return 0;
		}

		public long GetMaxWeaponPower(global::Zenmetor.ContractKiller3.Model.PlayerWeaponRef weapon)
		{
			return weapon.maxPower;
		}

		public global::Zenmetor.ContractKiller3.Model.SupportDroneLevelRef GetDroneLevelMax()
		{
			// Levels are found by XP, so long.MaxValue selects the top level and 0 selects the
			// first.
			return rules.GetUpgradableLevelForXP<global::Zenmetor.ContractKiller3.Model.SupportDroneLevelRef>( 
				rules.GetCurrentSupportDroneRef(), long.MaxValue);
		}

		public global::Zenmetor.ContractKiller3.Model.SupportDroneLevelRef GetDroneLevelMin()
		{
			return rules.GetUpgradableLevelForXP<global::Zenmetor.ContractKiller3.Model.SupportDroneLevelRef>( 
				rules.GetCurrentSupportDroneRef(), 0);
		}
		
		public global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef GetDroneWeaponLevelMax(SupportDroneWeaponRef weapon)
		{
			return rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>( weapon, long.MaxValue);
		}

		public global::Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef GetDroneWeaponLevelMin(SupportDroneWeaponRef weapon)
		{
			return rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weapon, 0);
		}
		
		public bool IsDroneUpgraded(EntityRef item)
		{
			if (item != null && rules.gameState.Inventory.HasSupportDrone(item.id))
			{
				var droneLevelRef = rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(item);
				// A drone counts as upgraded only when it is owned and its current level is above
				// 1.
				return droneLevelRef != null && droneLevelRef.level > 1;
			}
			return false;
		}
	}
}
