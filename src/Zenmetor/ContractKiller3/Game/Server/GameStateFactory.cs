/*
 * Builds a new GameState from a GameStateRef record looked up by id in IReference. CreateEmpty
 * first fills in defaults. Each Set...FromRef helper then clears one part of the inventory or
 * player data and refills it from the record. The three public entry points differ only in the
 * record id they pass, and CreateInitial also clears the VIP event name first. Order matters:
 * drone parts are added after consumables are reset, and player data is written last.
 * GameStateVersion must be assigned beforehand, or every created state gets a null version.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using GameState = Zenmetor.ContractKiller3.Game.Server.GameState;
using Analytics;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class GameStateFactory
	{
        /// <summary>
        /// Copied into every state by CreateEmpty; as a static string it stays null until something
        /// assigns it.
        /// </summary>
        public static string GameStateVersion;

        public static GameState CreateInitial(IReference reference)
        {
            // Only the normal initial state clears this; the cheated tutorial states leave the VIP
            // event name as it was.
            Calculator.SetVIPEventName(string.Empty);
            return CreateFromRef("initial", reference);
        }

		public static GameState CreateCheatedTutorial_BeforePVP(IReference reference)
		{
			return CreateFromRef("cheated_tutorial_before_PvP", reference);
		}

        public static GameState CreateCheatedTutorial_All(IReference reference)
		{
			return CreateFromRef("cheated_tutorial", reference);	
		}

		/// <summary>
		/// All named states go through here, so a record id missing from the reference fails for
		/// every entry point the same way.
		/// </summary>
		private static GameState CreateFromRef( string refId, IReference reference )
		{
			GameStateRef stateRef = reference.Get<GameStateRef>(refId);
			GameState state = CreateEmpty(reference);
			SetCurrencyFromRef(state, stateRef);
			SetBaseUnitSetFromRef(state, stateRef);
			SetConsumablesFromRef(state, stateRef);
			SetWeaponsFromRef(state, stateRef, reference);
			SetWeaponUpgradesFromRef(state, stateRef, reference);
			SetBodySkinsFromRef(state, stateRef, reference);
			SetCompletedMissions(state, stateRef);
			SetTutorialStep(state, stateRef);
			// Must come after SetConsumablesFromRef, whose ClearCountable call would otherwise
			// remove these parts; here they are added on top of the record's consumables.
			AssignInitialDroneParts(state, reference);
			state.pvpWinPoints = 0;
			state.bracketEventPoints = 0;
			CreatePlayerDataFromRef(state.PlayerData, stateRef);
			return state;
		}

		private static void CreatePlayerDataFromRef(PlayerData playerData, GameStateRef stateRef)
		{
			// A single timestamp is read once so all five timers start at exactly the same
			// instant.
			DateTime now = DateTime.UtcNow;
			playerData.LastTimeOfCollectSupply = now;
			playerData.LastLeaderboardSync = now;
			playerData.LastEnergyWaistOrRestore = now;
			playerData.baseAttackedMaxTimeOfFinish = now;
			playerData.pvpUnBlockTime = now;
			playerData.IAPsPurchased = 0;
			playerData.RealMoneySpent = 0f;
			playerData.Experience = stateRef.xp;
			playerData.Level = stateRef.level;
			playerData.LevelPercent = stateRef.level_percent;
			playerData.EnergyBars = stateRef.pvp_energy;
			playerData.SupplyCountNew = stateRef.supply_count;
			playerData.Wins = 0;
			playerData.Loses = 0;
			playerData.CurrentEventName = string.Empty;
			playerData.CurrentBracketEventName = string.Empty;
			playerData.CurrentBracketEventBracketName = string.Empty;
			playerData.LastFinishedEventName = string.Empty;
			playerData.APInLastFinishedEvent = 0;
			playerData.ChallengesTodayCount = 0;
		}

		private static GameState SetBaseUnitSetFromRef(this GameState state, GameStateRef stateRef)
		{
			// Takes the base unit set straight from the record, replacing any set chosen by
			// CreateEmpty's inventory setup.
			state.Inventory.SetAndEquipBaseUnitSet(stateRef.base_unit_set);
			return state;
		}

		private static GameState SetCurrencyFromRef(this GameState state, GameStateRef stateRef)
		{
			// Currency is cleared before adding, so the result equals the record's amounts rather
			// than adding to existing values.
			state.Inventory.ClearCurrency();
			state.Inventory.AddSoftCurrency(stateRef.sc);
			state.Inventory.AddHardCurrency(stateRef.hc);
			state.Inventory.AddThirdCurrency(stateRef.tc);
			return state;
		}

        private static GameState SetConsumablesFromRef(this GameState state, GameStateRef stateRef)
		{
			state.Inventory.ClearCountable();
			foreach (string consumable in stateRef.GetConsumables())
			{
				// Each consumable id is added with its own count from the record, for example an
				// id with count 3 adds 3 of that item.
				state.Inventory.AddCountableItem(consumable, stateRef.GetConsumableCount(consumable));
			}
			return state;
		}

		private static GameState SetWeaponsFromRef(this GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearWeapons();
			foreach (string weapon in stateRef.GetWeapons())
			{
				// Each weapon is added and equipped in the order the record lists them.
				GameStateUtils.AddAndEquipWeapon(reference, state.Inventory, weapon);
			}
			return state;
		}

		private static GameState SetBodySkinsFromRef(this GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearBodySkins();
			foreach (string bodySkin in stateRef.GetBodySkins())
			{
				GameStateUtils.AddAndEquipBodySkin(reference, state.Inventory, bodySkin);
			}
			return state;
		}

		private static GameState SetWeaponUpgradesFromRef(this GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearWeaponUpgrades();
			// The key is the id passed as the first argument to ChangeUpgrade, and the value lists
			// upgrade ids. For example, a key with two upgrades makes two ChangeUpgrade calls,
			// each using that upgrade's own parameter_id from its WeaponUpgradeRef.
			foreach (KeyValuePair<string, List<string>> upgrades in stateRef.GetWeaponUpgrades())
			{
				foreach (string upgrade in upgrades.Value)
				{
					WeaponUpgradeRef weaponRef = reference.Get<WeaponUpgradeRef>(upgrade);
					state.Inventory.ChangeUpgrade(upgrades.Key, weaponRef.parameter_id, upgrade);
				}
			}
			return state;
		}

		private static GameState SetCompletedMissions(this GameState state, GameStateRef stateRef)
		{
			state.PlayerData.CompletedMissions_02.Clear();
			foreach (string missionID in stateRef.GetCompletedMissions())
			{
				state.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(missionID));
			}
			return state;
		}

		private static GameState SetTutorialStep(this GameState state, GameStateRef stateRef)
		{
			// Enum.Parse here is case-sensitive and throws if tutorial_step does not exactly name
			// a Step member, so the record's text must match an enum name.
			state.TutorialData.SetCurrentStep((TutorialData.Step)Enum.Parse(typeof(TutorialData.Step), stateRef.tutorial_step));
			return state;
		}

		private static GameState CreateEmpty(IReference reference)
		{
			GameState state = new GameState();
            
			state.version = GameStateVersion;
			state.AP = 0;
			state.consecutiveWins = 0;
			state.consecutivePvpFinds = 0;
			state.bracketEventPoints = 0;
			state.pvpWinPoints = 0;
			state.contributedToday = 0L;
			state.dailyLimitResetsCount = 0;
			// MinValue is earlier than any real time, so any comparison against the current time
			// treats this as long past.
			state.lastContributionTime = DateTime.MinValue;
			state.contribExp = 0L;
			state.nickname = "trololo";
			state.TutorialData = CreateInitialTutorialData();
			state.gameSettingsData = CreateInitialGameSettingsData();
            state.RatedOrDenied = false;
            state.isFullEngergyCVAViewed = false;
            state.doubleRewardCVAMissions = new List<string>();
			state.Inventory.Clear();
            // The base room set is chosen before the record is applied, and the record does not
            // override it.
            state.Inventory.SetBaseRoomSet( GetStartRoomSetId( reference ) );
			state.IsDuelAllIn = false;
			state.DroneTutorialCompleted = false;
			state.SubsStartHcAddTime = null;
			state.PushNotificationsPrized = false;
			state.endlessModeFloorFromLastCheckpoint = 0;
			state.endlessModeScoreFromLastCheckpoint = 0L;
			state.lastClanLeaveTime = DateTime.MinValue;
			return state;
		}

		public static void AssignInitialDroneParts(GameState state, IReference reference)
		{
			string robotPartsStringRef = reference.GetString("initial_drone_parts");
			// The reference string holds the ingredient list, and each entry supplies a part id
			// and an amount.
			var ingredients = RefUtils.ReadAll<CraftRecipeRef.Ingredient>(robotPartsStringRef);
			foreach (var ingredient in ingredients)
			{
				state.Inventory.AddCountableItem(ingredient.craftPartId, ingredient.amount);
			}
		}

		
		private static TutorialData CreateInitialTutorialData()
		{
			TutorialData result = new TutorialData();
			result.SetCurrentStep(TutorialData.Step.Start);
			return result;
		}
		
		private static GameSettingsData CreateInitialGameSettingsData()
		{
			GameSettingsData settings;
            (settings = new GameSettingsData()) .MusicEnabled = true;
			settings.SoundsEnabled = true;
			settings.SensivityLevel = 1;
            settings.NotificationsEnabled = false;
            settings.BraggingEnabled = true;
			return settings;
		}

		private static string GetStartRoomSetId( IReference reference )
		{
			// Picks randomly with an empty UpgradesData, so two new states can start with
			// different room sets.
			return reference.GetRandomBaseRoomSetId( new UpgradesData() );
		}
	}
}
