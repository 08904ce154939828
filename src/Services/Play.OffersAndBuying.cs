/*
 * Decides which promotional dialogs to show and routes store purchases through a currency check.
 * The dialogs are one-time offers after a mission, early chapter unlocks, story dialogs and a
 * pending watch offer. Offer selection reads the game state in rules, the reference data in
 * reference, and PlayerPrefs flags, several of which are cleared or overwritten once a popup has
 * been shown. Every TryToBuy overload ends in the widest one, which may first ask for a
 * hard-currency confirmation and then runs the closure from AgreeToBuy. That closure buys
 * outright, offers conversion priced with tier coefficients, or reports failure. BuyArmor and
 * EvolveTrap change local rules state before sending a server command, while
 * SaveDoubleRewardCVAMission updates rules only in its response callback.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.Localization;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	using Object = UnityEngine.Object;

	using FuseItem = Zenmetor.ContractKiller3.Game.Server.FuseItemData;

	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
        /// <summary>
        /// Opens a dialog for each one-time offer of the last played mission that passes every
        /// filter: forced id, not forbidden, monetization, mission result, store availability and
        /// whether the item can be added. Nothing happens when no mission id is recorded. The loop
        /// does not stop after a match, so one call can create several dialogs.
        /// </summary>
        public void TryToShowOneTimeOffer()
	    {
			string lastPlayedMissionID = this.rules.gameState.LastPlayedMissionID;
			if (!string.IsNullOrEmpty(lastPlayedMissionID))
			{
				var lastPlayedMissionRef = this.reference.Get<MissionRef>(lastPlayedMissionID);
            	bool hadIAP = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;
            	bool missionCompleted = rules.gameState.PlayerData.CompletedMissions_02.Find(m => m.Id == lastPlayedMissionID) != null;
            	// The last objective result is kept in prefs as an int; when the key is absent
            	// GetInt returns 0 and that value is cast as it is.
            	var lastMissionResult = (ObjectiveResult)PlayerPrefs.GetInt("LastMissionObjectiveResult");
				var forcedOfferId = string.Empty;
				// If several offers are forced, the last one in list order wins, because the loop
				// keeps overwriting the id.
				foreach(var offerRef in lastPlayedMissionRef.one_time_offer_refs)
				{
					if (Env.offers.IsOneTimeOfferForced(offerRef.id))
					{
						forcedOfferId = offerRef.id;
					}
				}
            	foreach(var offerRef in lastPlayedMissionRef.one_time_offer_refs)
            	{
					// With a forced id set, every other offer is skipped; with none, all offers go
					// through the filters below.
					if(!string.IsNullOrEmpty(forcedOfferId) && !string.Equals(forcedOfferId, offerRef.id))
						continue;

					if(Env.offers.IsOneTimeOfferForbidden(offerRef.id))
						continue;

					// Only forced offers skip the monetization filter; they must still pass the
					// result, availability and store checks.
					if(!Env.offers.IsOneTimeOfferForced(offerRef.id))
					{
						var conditionsResult = false;
						// An offer marked Any always passes. With at least one IAP bought, Yes
						// passes and No fails; with none bought it is the reverse.
						conditionsResult |= offerRef.HasMonetized == MonetizationType.Any;
						conditionsResult |= hadIAP && offerRef.HasMonetized == MonetizationType.Yes;
						conditionsResult |= !hadIAP && offerRef.HasMonetized == MonetizationType.No;
						if (!conditionsResult)
							continue;
					}
            		
            		// Win and LoseAny depend on whether the mission is in the completed list, not
            		// on the last attempt, so a mission finished earlier counts as Win even after
            		// a later loss.
            		var resultOfferConditionTypeMatched = false;
            		resultOfferConditionTypeMatched |= offerRef.MissionResultTypes.Contains(MissionResultType.Any);
            		resultOfferConditionTypeMatched |= missionCompleted && offerRef.MissionResultTypes.Contains(MissionResultType.Win);
            		resultOfferConditionTypeMatched |= !missionCompleted && offerRef.MissionResultTypes.Contains(MissionResultType.LoseAny);
            		if (!resultOfferConditionTypeMatched)
					{
						// The specific loss reason from prefs is checked only when the broad
						// categories missed; timer expiry and bomb explosion both map to LoseTime,
						// and any other result leaves the flag false.
						switch (lastMissionResult)
						{
							case ObjectiveResult.Forfeit:
								resultOfferConditionTypeMatched = offerRef.MissionResultTypes.Contains(MissionResultType.LoseForfeit);
								break;
							case ObjectiveResult.PlayerDied:
								resultOfferConditionTypeMatched = offerRef.MissionResultTypes.Contains(MissionResultType.LoseDeath);
								break;
							case ObjectiveResult.TimerExpired:
							case ObjectiveResult.BombExploded:
								resultOfferConditionTypeMatched = offerRef.MissionResultTypes.Contains(MissionResultType.LoseTime);
								break;
						}
					}
					if (!resultOfferConditionTypeMatched)
						continue;

					if (!Env.store.IsItemAvailable(offerRef))
						continue;
            		
            		// Whether the store item is a pack decides which dialog type opens.
            		var storeItem = this.reference.Get<StoreItemRef>(offerRef.Get_store_item_id());
            		if (storeItem != null && Env.store.CanBeAdded(storeItem.item.id))
            		{
                    	// The recommendation is logged just before the dialog is created, and only
                    	// for offers that reached this point.
                    	Env.gameAnalytics.ECO__ITEM_RECOMMENDED(offerRef.id, storeItem);
                    	if (storeItem is ItemPackRef)
                    	{
                        	OneTimeOfferDialogPack.Create(offerRef);
                    	}
                    	else
                    	{
                        	// The flag tells the dialog whether the mission that triggered it is a
                        	// trial.
                        	OneTimeOfferDialogItem.Create(offerRef, lastPlayedMissionRef.mission_type == MissionType.trial);
                    	}
					}
            	}
			}
	    }
        
        /// <summary>
        /// A chapter stays hidden unless the promo is active at server time, the chapter has an
        /// unlock store id, that store item exists and IsHiddenInStore returns false for it.
        /// </summary>
        public bool IsChapterEarlyUnlockHidden(ChapterRef chapter)
        {
            bool isHidden = true;
            if (this.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, chapter))
            {
                var storeId = chapter.Get_unlock_store_item_id();
                if (!string.IsNullOrEmpty(storeId))
                {
                    var storeItem = this.reference.Find<StoreItemRef>(storeId);
                    if (storeItem != null)
                    {
                        isHidden = IsHiddenInStore(storeItem);
                    }
                }
            }
            return isHidden;
        }
        
        /// <summary>
        /// The per-chapter pref defaults to 1, so a chapter that has never been shown qualifies;
        /// after its dialog opens the pref is set to 0, so each chapter appears at most once. The
        /// method exits early while the tutorial lock is on or no ScreensManager exists.
        /// </summary>
        public void TryToShowPresentationEarlyUnlockPopup()
        {
	        if (TutorialProps.EarlyUnlockPromotionLocked ||
		        ScreensManager.Exists() == false)
	        {
		        return;
	        }

	        var chapters = this.reference.GetAll<ChapterRef>();
	        foreach (var chapter in chapters)
	        {
		        if (IsChapterEarlyUnlockHidden(chapter) == false &&
                    PlayerPrefs.GetInt(EARLY_UNLOCK_PREFIX + chapter.id, 1) > 0)
		        {
			        var storeId = chapter.Get_unlock_store_item_id();
			        if (!string.IsNullOrEmpty(storeId))
			        {
				        Env.gameAnalytics.ECO__ITEM_RECOMMENDED(chapter.id, reference.Get<StoreItemRef>(storeId));
                        EarlyUnlockDialog.Create(chapter);
				        PlayerPrefs.SetInt(EARLY_UNLOCK_PREFIX + chapter.id, 0);
			        }
		        }
	        }
        }
        
        /// <summary>
        /// The action runs only while online; offline, an OK warning appears and the action is
        /// dropped rather than queued.
        /// </summary>
        public void CheckConnectionAndInvoke(Action action)
        {
            if (Env.Online)
            {
                action.InvokeEvent();
            }
            else
            {
                StandardDialog.CreateOK(
                    Strings.GetString("LID_WARNING"),
                    Strings.GetString("LID_CHECK_YOUR_CONNECTION"),
                    null);
            }
        }

        /// <summary>
        /// Uses the first story dialog matching both mission and placement, and returns null when
        /// there is none. For AfterMission, the mission id is remembered in prefs, so the same
        /// mission's dialog is not repeated back to back. Playing another mission overwrites the id
        /// and allows it again.
        /// </summary>
        public StoryDialog TryToShowStoryDialog(string missionId, StoryDialogPlacement placement)
        {
            StoryDialogRef storyDialogRef = this.reference.GetAll<StoryDialogRef>().Find((StoryDialogRef s) =>
            {
                return s.mission == missionId
                                  && s.placement == placement;
            });

            if (null != storyDialogRef)
            {
                if (placement == StoryDialogPlacement.AfterMission)
                {
                    if (PlayerPrefs.GetString("last_story_dialog_mission_id", string.Empty) == missionId)
                    {
                        return null;
                    }
                    PlayerPrefs.SetString("last_story_dialog_mission_id", missionId);
                }

                return StoryDialog.Create(storyDialogRef);
            }

            return null;
        }
        
        /// <summary>
        /// The early return during drone tutorials, or when no ScreensManager exists, leaves the
        /// stored offer id in place, so the offer stays pending for a later call.
        /// </summary>
        public void TryToShowCVAOffer()
        {
            if (false == ScreensManager.Exists() ||
                TutorialProps.DroneTutorialInProgress ||
                TutorialProps.SupportDroneTutorialInProgress)
            {
                return;
            }
            string offerId = PlayerPrefs.GetString(CVA_OFFER_ID);
            try 
            {
                if (string.IsNullOrEmpty(offerId) == false)
                {
                    ADebug.Log("DDD: Play.TryToShowCVAOffer -> "+ offerId);
                    CVAOfferRef cvaOfferRef = reference.Find<CVAOfferRef>(offerId);
                    if (cvaOfferRef != null)
                    {
                        CVAOfferDialog.Create(cvaOfferRef, CVAOfferDialog.DialogType.WATCH);    
                    }
                    else
                    {
                        ADebug.LogError("DDD: CVA offer not found.");
                    }
                }
            }
            catch(Exception e)
            {
                ADebug.LogError("DDD: Play.TryToShowCVAOffer -> "+ e);
            }
            // The pending id is cleared outside the try block, so a missing offer or an exception
            // still consumes it and the offer is tried only once.
            PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
        }
        
        /// <summary>
        /// The server command goes first; local rules change only in the response callback, and
        /// currency is rechecked only when rules reports the save succeeded.
        /// </summary>
        public void SaveDoubleRewardCVAMission(string missionId)
        {
            Env.cgs.SendCmd_saveDoubleCVAMission(new Cmd_saveDoubleCVAMission.Request.Parameters
            {
                finishedMissionId = missionId
            },
            (saveDoubleCVAMissionResponse) =>
            {
                if (rules.SaveDoubleRewardCVAMission(missionId, Env.serverTime.UtcNow))
                {
                    Env.CheckCurrency();
                }
            });
        }
        
        /// <summary>
        /// Turns the item into a tier for fuse pricing: a store item is unwrapped, a weapon upgrade
        /// is replaced by its upgradable weapon, and a BaseUpgradeRef supplies its own tier.
        /// Anything else asks rules.GetTierFuse, and a null item keeps tier 1.
        /// </summary>
        public TierCoefficientsRef GetTierCoeffForItemFuse(EntityRef item)
        {
            var tier = 1f;
            if(item!=null)
            {
                var current = item;
                if(item is StoreItemRef)
                    current = (item as StoreItemRef).item;

                if(current is WeaponUpgradeRef)
                    current = this.reference.Get<PlayerWeaponRef>((current as WeaponUpgradeRef).upgradable_item_id);

                if (current is BaseUpgradeRef)
                {
                    tier = (current as BaseUpgradeRef).tier;
                    current = null;
                }

                if (current != null)
                    tier = this.rules.GetTierFuse(current);

            }
            return this.rules.GetCoeffsByTier(tier);
		}
        
        public TierCoefficientsRef GetTierCoeffForItem(string itemId)
        {
            return GetTierCoeffForItem(this.reference.Get<EntityRef>(itemId));
        }
        
        /// <summary>
        /// Works like the fuse version, except that a support drone is replaced by its current
        /// level ref and a weapon upgrade is replaced by mainItem. Example: a weapon upgrade with a
        /// null mainItem leaves current null, so tier stays 1 and the tier-1 coefficients are
        /// returned.
        /// </summary>
        public TierCoefficientsRef GetTierCoeffForItem(
            EntityRef item, EntityRef mainItem = null)
        {
            var tier = 1f;
            if(item != null)
            {
                var current = item;
                if(item is StoreItemRef)
                    current = (item as StoreItemRef).item;

                if(current is SupportDroneRef)
                    current = this.rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(current);

                if(current is WeaponUpgradeRef)
                    current = mainItem;

                if (current is BaseUpgradeRef)
                {
                    tier = (current as BaseUpgradeRef).tier;
                    current = null;
                }

                if (current != null)
                    tier = this.rules.GetTier(current);
            }

			return this.rules.GetCoeffsByTier(tier);
		}

		/// <summary>
		/// Adapts a three-argument callback: conversion is never asked for, and the conversion flag
		/// passed back is dropped.
		/// </summary>
		public void TryToBuy(
            StoreItemRef item, CountableItemType currency, long price, Action<StoreItemRef, CountableItemType, long> buy)
	    {
			this.TryToBuy(item, currency, price, false,
				(i, c, p, b) =>
				{
					buy(i, c, p);
				});
	    }
		
		public void TryToBuy(
			StoreItemRef item, CountableItemType currency, long price, bool askForConversion,
			Action<StoreItemRef, CountableItemType, long, bool> buy)
		{
			// No failure callback is given, and the purchase is treated as not happening while an
			// opponent is being found.
			this.TryToBuy(item, currency, price, askForConversion, buy, null, false);
		}

		/// <summary>
		/// Returns a deferred closure so that the same logic can run at once or as the OK handler
		/// of the confirmation dialog. Currency is checked when the closure runs, not when it is
		/// built.
		/// </summary>
		private Action AgreeToBuy(EntityRef buyingItem,  EntityRef mainItem ,StoreItemRef sItem,
			CountableItemType currency, long price, bool askForConversion,
			Action<StoreItemRef, CountableItemType, long, bool> buy, Action onFail,
			bool findingOpponent)
		{
			return () =>
			{
				// Coefficients are computed on every run but are used only to price a conversion.
				var coeff = this.GetTierCoeffForItem(buyingItem, mainItem);
	            if (this.rules.HasEnoughCurrency(currency, price))
	            {
					// The flag is false because the player already holds enough of the chosen
					// currency.
					buy.InvokeEvent(sItem, currency, price, false);
	            }
	            else
	            {
	                // lack is the missing amount. Conversion is offered only when the caller
	                // allows it and rules permit converting that lack; its hard-currency price is
	                // scaled by the tier coefficients.
	                long lack = this.rules.GetLackOfCurrency(currency, price);
	                if (askForConversion && 
	                    this.rules.IsConversionToHCAvailable(currency, lack))
	                {
	                    long hcPrice = this.rules.GetConvertedHCPrice(currency, coeff, lack);
	                    this.ShowCurrencyConvertDialog(currency, lack, hcPrice, findingOpponent, 
	                        (ok) => 
	                        {
								if (ok)
								{
									// true tells the buy callback that the purchase depends on the
									// conversion just accepted.
									buy.InvokeEvent(sItem, currency, price, true);
								}
								else
								{
									onFail.InvokeEvent();
									GameMessenger.Get<MessageBuyOperationFailed>().Send();
								}
	                        });
	                }
	                else
	                {
						// Failure runs the caller's handler, broadcasts the failure message, then
						// shows the currency-specific insufficiency UI.
						onFail.InvokeEvent();
						GameMessenger.Get<MessageBuyOperationFailed>().Send();
	                    this.ShowInsufficiencyOf(currency, findingOpponent);
	                }
	            }
			};
		}
		
		/// <summary>
		/// Saved at once, so the preference survives even if the app stops before the next
		/// automatic save.
		/// </summary>
		public void SetHcConfirm(bool confirm)
		{
			PlayerPrefs.SetInt(HC_CONFIRM_ENABLED, confirm ? 1 : 0);
			PlayerPrefs.Save();
		}
		
		public bool GetHcConfirm()
		{
			// Defaults to 0, so confirmation is off until the player turns it on.
			var hcConfirmValue = PlayerPrefs.GetInt(HC_CONFIRM_ENABLED, 0);
			return hcConfirmValue!=0;
		}
		
		/// <summary>
		/// All three must hold: the currency is hc, the reference flag under the same key is true
		/// (false when missing), and the local preference is on. Example: the preference is on but
		/// the reference flag is absent, so no dialog appears.
		/// </summary>
		public bool NeedHcConfirmDialog(CountableItemType currency)
		{
			var result = currency == CountableItemType.hc;
			result = result && Env.play.reference.GetBoolOrDefault(HC_CONFIRM_ENABLED, false);
			result = result && GetHcConfirm();
			return result;
		}

	    public void TryToBuy(
			StoreItemRef sItem, CountableItemType currency, long price, bool askForConversion,
			Action<StoreItemRef, CountableItemType, long, bool> buy, Action onFail,
			bool findingOpponent = false)
	    {
			// A null store item passes null for both entity arguments, which gives tier 1 in the
			// coefficient lookup.
			this.TryToBuy(
				sItem == null ? null : sItem.item,
				sItem == null ? null : sItem.item,
				sItem, currency, price, askForConversion, buy, onFail, findingOpponent);
	    }
		
		public void TryToBuy(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, CountableItemType currency, long price, bool askForConversion,
			Action<StoreItemRef, CountableItemType, long, bool> buy, Action onFail = null,
			bool findingOpponent = false)
	    {
			// Cancelling only broadcasts the failure message; onFail is not called on this path.
			if (NeedHcConfirmDialog(currency))
			{
				StandardDialog.CreateOKCancel(
					Strings.GetString("LID_HC_CONFIRM_TITLE"),
					Strings.GetString("LID_HC_CONFIRM_TEXT"),
					AgreeToBuy(buyingItem, mainItem, sItem, currency, price, askForConversion, buy, onFail, findingOpponent),
					()=>{
						GameMessenger.Get<MessageBuyOperationFailed>().Send();
					});
			}
			else
			{
				AgreeToBuy(buyingItem, mainItem, sItem, currency, price, askForConversion, buy, onFail, findingOpponent).Invoke();
			}
	    }
	    
		/// <summary>
		/// fc shows a plain OK dialog and tc shows its own dialog with the opponent flag. Any other
		/// currency opens the bank, and only hc also triggers the insufficient-funds hook.
		/// </summary>
		public void ShowInsufficiencyOf(CountableItemType currency, bool findingOpponent)
		{
			if (currency == CountableItemType.fc)
			{
				StandardDialog.CreateOK(
				                 Strings.GetString("LID_NOT_ENOUGH_FC_TITLE"),
				                 Strings.GetString("LID_NOT_ENOUGH_FC_BODY"),
				                 null);
			}
			else if (currency == CountableItemType.tc)
			{
				NotEnoughTCDialog.Create(findingOpponent);
			}
			else
			{
				TopBoard.OpenBank();
				if (currency == CountableItemType.hc)
				{
					Env.playhaven.InsufficientFundsHC();
				}
			}
		}

		public void ShowCurrencyConvertDialog(CountableItemType currency, long count, long hcPrice, bool findingOpponent, Action<bool> onClose)
		{
			CurrencyConversionDialog.Create(currency, count, hcPrice, findingOpponent, onClose);
		}

		public string GetLocalizedName(StoreItemRef item)
		{
            return Strings.GetString(item.Get_lid());
        }

	    public string GetWeaponTypeIconPath(WeaponType type)
		{
			// The enum's name is appended to the prefab folder path.
			return "GUI/Menu/Prefabs/WeaponTypeIcons/" + type;
		}

		public string GetAlternateWeaponTypeIconPath(WeaponType type)
		{
			return "GUI/Menu/Prefabs/AlternateWeaponTypeIcons/" + type;
		}
		
		/// <summary>
		/// Only craft parts and drone weapons have a fuse icon; every other entity returns null.
		/// </summary>
		public string GetFuseIconPath(EntityRef entity)
		{
			if(entity is CraftPartRef)
				return (entity as CraftPartRef).icon_path;
			if(entity is SupportDroneWeaponRef)
				return (entity as SupportDroneWeaponRef).store_icon;
			return null;
		}

		/// <summary>
		/// A drone weapon prefers its store item's icon pack and falls back to its own pack id when
		/// no store item exists; other entities get an empty string.
		/// </summary>
		public string GetFuseIconPack(EntityRef entity)
		{
			if(entity is CraftPartRef)
				return string.Empty;
			if(entity is SupportDroneWeaponRef)
			{
				var store_item=Env.play.GetStoreItemFor(entity);
				return store_item == null ? (entity as SupportDroneWeaponRef).pack_id : store_item.Get_icon_pack_id();
			}
			return string.Empty;
		}

		/// <summary>
		/// The hc flag chooses both the price table and the currency that is checked.
		/// </summary>
		public bool HasEnoughCurrencyForFuse(EntityRef item,int inventoryIndex, List<FuseItem> fuseItems, bool hc)
		{
			var price = rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, hc);
			return rules.HasEnoughCurrency(hc ? CountableItemType.hc : CountableItemType.fc, price);
		}

		/// <summary>
		/// Returns the first store item wrapping this entity, or null when none matches.
		/// </summary>
		public StoreItemRef GetStoreItemFor(EntityRef entityRef)
		{
			return this.reference.GetAll<StoreItemRef>().Find(i=>
				i.item.id==entityRef.id);
		}
		/// <summary>
		/// Keeps only visible store items for this entity in the given category; the result can be
		/// empty.
		/// </summary>
		public List<StoreItemRef> GetStoreItemsInCategoryFor(EntityRef entityRef, string category_id)
		{
			return this.reference.GetAll<StoreItemRef>().FindAll(i=>
				i.item.id==entityRef.id
				&& i.Get_category_id()==category_id && !i.Get_hidden()
				);
		}

        /// <summary>
        /// Takes the localization id from the first weapon type reference with a matching type.
        /// </summary>
        public string GetWeaponTypeLid(WeaponType type)
		{
			var types = this.reference.GetAll<PlayerWeaponTypeRef>();
			var reference = types.Find(typeRef => typeRef.weapon_type == type);
			return reference.lid;
		}

		/// <summary>
		/// Suffered damage is floored before it is subtracted. Example: durability 10 with 3.7
		/// damage gives 7. Armor that is not in the inventory reports its full durability.
		/// </summary>
		public int GetArmorRemainingHits(ArmorRef armorRef)
		{
			int remainingHits = armorRef.durability;
			ArmorData playerArmor = this.rules.gameState.Inventory.GetArmor(armorRef.id);
			if (playerArmor != null)
			{
				remainingHits -= Mathf.FloorToInt(playerArmor.SufferedDamage);
			}
			return remainingHits;
		}
		
		/// <summary>
		/// Returns 0 when the level has no reference entry; GetLevelProgress relies on that.
		/// </summary>
		public int GetLevelExp(int level)
		{
			PlayerLevelRef levelRef = PlayRules.GetPlayerLevelRef(this.reference, level);
			return levelRef == null ? 0 : levelRef.level_experience;
		}
		
		/// <summary>
		/// Progress is a fraction between the current and next level thresholds. Example:
		/// thresholds 100 and 300 with 200 exp give 0.5. A next level of 0, meaning no reference
		/// entry, returns 1.
		/// </summary>
		public float GetLevelProgress()
		{
			int level = this.rules.GetPlayerLevel();
			int currentExp = this.rules.GetPlayerExpNew(level, this.rules.GetPlayerLevelPercent());
			int currentLevelExp = GetLevelExp(level);
			int nextLevelExp = GetLevelExp(level + 1);
			if (nextLevelExp == 0)
				return 1.0f;
			return (float)(currentExp - currentLevelExp) / (float)(nextLevelExp - currentLevelExp);
		}

		/// <summary>
		/// Sorts in ascending store order.
		/// </summary>
		public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2)
		{
			return item1.Get_order().CompareTo(item2.Get_order());
		}

		public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2)
		{
			StoreItemRef item1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
			StoreItemRef item2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
			return CompareItemsByOrder(item1, item2);
		}

		/// <summary>
		/// Currency is consumed and the armor added locally before the request is sent; the server
		/// response is ignored.
		/// </summary>
		public void BuyArmor(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
		{
			this.rules.ConsumeCurrency(
				item, currency, price, withConversion,
				this.GetTierCoeffForItem(item));
			this.rules.AddBoughtArmor(item, true, EventSource.Store);

			// Send request
			Env.cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			},
			response =>
			{
			});
		}

		/// <summary>
		/// Reads a "check;rank" rule string that defaults to "true;ClanLeader". "false" turns
		/// checking off, and then the method returns false. An unparsable first part keeps checking
		/// with the leader rank. Permission is granted only with clan state present and a member
		/// rank at least the required one.
		/// </summary>
		public bool GetCallToClanPermission()
		{
			bool checkRank = true;
			ClanMemberState.Rank necessaryRank = ClanMemberState.Rank.ClanLeader;
			
			var rulesStr = Env.play.rules.reference.GetStringOrDefault("push_notification_rules", "true;ClanLeader");
			var ps = rulesStr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			if(ps != null && ps.Length>0 && !string.IsNullOrEmpty(ps[0]))
			{
				if(bool.TryParse(ps[0],out checkRank))
				{
					if(checkRank && ps.Length>=2 && !string.IsNullOrEmpty(ps[1]))
						necessaryRank = (ClanMemberState.Rank)Enum.Parse(typeof(ClanMemberState.Rank), ps[1]);
				}
				else
				{
					checkRank = true;
				}
			}
			if (checkRank && Env.clan.rules.state != null)
			{
				var currMem = Env.clan.rules.GetCurrentMember();
				return (int) currMem.rank >= (int)necessaryRank;
			}
			return false;
		}

		/// <summary>
		/// The evolve ref is fetched before EvolveTrap changes the level, so the consume analytics
		/// describe the step being paid for. The order is consume, log, evolve, log, then send to
		/// the server.
		/// </summary>
		public void EvolveTrap(StoreItemRef item, CountableItemType currency, long price, bool conversion)
		{
			var trap = item.item as TrapRef;
			var evolveRef = Env.play.rules.GetEvolveRef(trap);
			
			Env.play.rules.ConsumeCurrency(currency, price, conversion);
			
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Consume(evolveRef, item, currency, price);
			
			this.rules.EvolveTrap(trap);
			
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Fuse(item);

			// Send request
			Env.cgs.SendCmd_evolveTrap(new Cmd_evolveTrap.Request.Parameters
				{
					itemId = item.id,
					currencyType = currency,
					currencyAmount = price,
					withConversion = conversion
				},
				response =>
				{
                });
		}

		/// <summary>
		/// True when the trap level is between 1 and the number of evolve steps, and the owned
		/// count covers the items the current step needs.
		/// </summary>
		public bool HasTrapEvolving(Zenmetor.ContractKiller3.Model.TrapRef trapRef)
		{
			int trapLevel = this.rules.GetTrapLevel(trapRef);
			if(trapLevel > 0 && trapLevel <= trapRef.evolves.Count)
			{
				var evolveRef = this.rules.GetEvolveRef(trapRef);
				if (evolveRef.Get_itemsCount() <= this.rules.GetTrapCount(trapRef))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stops at the first trap that can evolve.
		/// </summary>
		public bool HasTrapsEvolving()
		{
			var trapRefs = this.reference.GetAll<TrapRef>();
			foreach (var trapRef in trapRefs)
			{
				if(this.HasTrapEvolving(trapRef))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Traps without a stored level report 0.
		/// </summary>
		public int GetTrapLevel(string trapId)
		{
			int level = 0;

			return this.rules.gameState.trapLevels.TryGetValue(trapId, out level) ? level : 0;
		}
	}
}
