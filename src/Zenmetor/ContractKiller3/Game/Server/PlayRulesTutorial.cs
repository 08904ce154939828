/*
 * Drives the tutorial's scripted purchases. SetStep looks up the step in a fixed table, runs any
 * matching action and then records the step in the tutorial data. Three steps make real purchases:
 * the item or upgrade ids come from reference parameters, the price is deducted through
 * PlayRules.ConsumeCurrency, and the inventory is changed. Two cheat steps replace the whole game
 * state with one prebuilt by GameStateFactory.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesTutorial
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Tutorial.PlayRulesTutorial"); }
		}

		const string ASSAULT_WEAPON_PARAM_ID = "tutorial_assault_id";
		const string HEAVY_WEAPON_PARAM_ID = "tutorial_heavy_id";
		const string TESLA_WEAPON_PARAM_ID = "tutorial_tesla_id";
		const string WEAPON_FOR_UPGRADE_PARAM_ID = "tutorial_weapon_for_upgrade";
		const string WEAPON_UPGRADE_PARAM_ID = "tutorial_weapon_upgrade";
		const string BASE_UPGRADE_PARAM_ID = "tutorial_base_upgrade";

		/// <summary>
		/// Steps missing from this table have no side effect, and SetStep only records them.
		/// </summary>
		static readonly Dictionary<TutorialData.Step, Action<PlayRules>> TutorialStepActions = new Dictionary<TutorialData.Step, Action<PlayRules>>
		{
			{ TutorialData.Step.After_Mission_001_WithAssault, After_Mission_001_WithAssault },
			{ TutorialData.Step.After_Mission_003_WithUpgrade, After_Mission_003_WithUpgrade },
			{ TutorialData.Step.BaseWithUpgrade, BaseWithUpgrade },
			{ TutorialData.Step.Cheat_BeforePVP, Cheat_BeforePVP },
			{ TutorialData.Step.Cheat_All, Cheat_All },
		};

		/// <summary>
		/// The action runs first and rules.gameState is read afterwards. For the cheat steps this
		/// means the step is written into the newly assigned state, not into the one that was
		/// discarded.
		/// </summary>
		public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep)
		{
			Action<PlayRules> tutorialAction;
			if (TutorialStepActions.TryGetValue(tutorialStep, out tutorialAction))
			{
				tutorialAction.Invoke(rules);
			}

			rules.gameState.TutorialData.SetCurrentStep(tutorialStep);
		}

		public static string GetAssaultWeaponId(IReference reference)
		{
			return reference.GetString(ASSAULT_WEAPON_PARAM_ID);
		}

		public static string GetHeavyWeaponId(IReference reference)
		{
			return reference.GetString(HEAVY_WEAPON_PARAM_ID);
		}

		public static string GetTeslaWeaponId(IReference reference)
		{
			return reference.GetString(TESLA_WEAPON_PARAM_ID);
		}

		public static string GetWeaponForUpgrade(IReference reference)
		{
			return reference.GetString(WEAPON_FOR_UPGRADE_PARAM_ID);
		}

		public static string GetWeaponUpgrade(IReference reference)
		{
			return reference.GetString(WEAPON_UPGRADE_PARAM_ID);
		}

		/// <summary>
		/// Two lookups: the id is read from the reference parameter, then the typed ref is fetched
		/// by that id.
		/// </summary>
		public static PlayerWeaponRef GetWeaponForUpgradeRef(IReference reference)
		{
			return reference.Get<PlayerWeaponRef>(GetWeaponForUpgrade(reference));
		}

		public static WeaponUpgradeRef GetWeaponUpgradeRef(IReference reference)
		{
			return reference.Get<WeaponUpgradeRef>(GetWeaponUpgrade(reference));
		}

		public static string GetBaseUpgrade(IReference reference)
		{
			return reference.GetString(BASE_UPGRADE_PARAM_ID);
		}

		public static BaseUpgradeRef GetBaseUpgradeRef(IReference reference)
		{
			return reference.Get<BaseUpgradeRef>(GetBaseUpgrade(reference));
		}

		static void After_Mission_001_WithAssault(PlayRules rules)
		{
			BuyWeapon(rules, GetAssaultWeaponId(rules.reference));
		}

		static void After_Mission_003_WithUpgrade(PlayRules rules)
		{
			BuyWeaponUpgradeForSC(rules, GetWeaponForUpgradeRef(rules.reference), GetWeaponUpgradeRef(rules.reference));
		}

		static void BaseWithUpgrade(PlayRules rules)
		{
			BuyBaseUpgradeForTC(rules, GetBaseUpgradeRef(rules.reference));
		}

		static void Cheat_BeforePVP(PlayRules rules)
		{
			rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_BeforePVP(rules.reference));
		}

		static void Cheat_All(PlayRules rules)
		{
			rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_All(rules.reference));
		}

		/// <summary>
		/// Adds the weapon, then equips it. Equipping comes second so that the weapon is already in
		/// the inventory.
		/// </summary>
		static void AddWeapon(PlayRules rules, string weaponId)
		{
			rules.gameState.Inventory.AddWeapon(weaponId);
			rules.gameState.Inventory.EquipWeapon(weaponId);
		}

		/// <summary>
		/// Takes the first store item whose item_id matches and charges its full soft-currency
		/// price with no cap, unlike the upgrade purchases below. The null upgrade and item
		/// arguments mark this as a plain item purchase.
		/// </summary>
		static void BuyWeapon(PlayRules rules, string weaponId)
		{
			var requestProduct = rules.reference.GetAll<StoreItemRef>().Find(item => item.item_id == weaponId);
			var price = rules.GetPrice(requestProduct, CountableItemType.sc);

			rules.ConsumeCurrency(requestProduct, CountableItemType.sc, price, null, null);
			AddWeapon(rules, weaponId);
		}

		/// <summary>
		/// Charges against the current soft-currency balance, then applies the upgrade to the
		/// weapon under the upgrade's parameter.
		/// </summary>
		static void BuyWeaponUpgradeForSC(PlayRules rules, PlayerWeaponRef weapon, UpgradeRef upgrade)
		{
			ConsumeCurrency(rules, weapon, upgrade, CountableItemType.sc, rules.gameState.Inventory.SoftCurrency);
			rules.gameState.Inventory.ChangeUpgrade(weapon.id, upgrade.parameter_id, upgrade.id);
		}

		/// <summary>
		/// Passes no upgradable item to the charge. The upgrade target comes from
		/// upgrade.upgradable_item_id, and the charge is taken from the third-currency balance.
		/// </summary>
		static void BuyBaseUpgradeForTC(PlayRules rules, UpgradeRef upgrade)
		{
			ConsumeCurrency(rules, null, upgrade, CountableItemType.tc, rules.gameState.Inventory.ThirdCurrency);
			rules.gameState.Inventory.ChangeUpgrade(upgrade.upgradable_item_id, upgrade.parameter_id, upgrade.id);
		}

		/// <summary>
		/// Weapon upgrades are priced through the weapon-specific store item, and any other upgrade
		/// through the store item of its own id. The price is capped at the player's balance, so
		/// the tutorial purchase always goes through. For example, a price of 500 against a balance
		/// of 300 charges 300.
		/// </summary>
		static void ConsumeCurrency(PlayRules rules, EntityRef upgradableItem, UpgradeRef upgrade, CountableItemType currency, long playerMoney)
		{
			StoreItemRef storeItem = null;
			if(upgrade is WeaponUpgradeRef)
			{
				storeItem = rules.GetStoreItemForWeaponUpgrade(upgradableItem as PlayerWeaponRef, upgrade as WeaponUpgradeRef);
			}
			else
			{
				storeItem = rules.GetStoreItemOf(upgrade.id);
			}

			var price = rules.GetPrice(storeItem, currency);

			if (price > playerMoney)
				price = playerMoney;

			rules.ConsumeCurrency(storeItem, currency, price, upgrade, upgradableItem);
		}

		/// <summary>
		/// Resolves the mission id from the given parameter key and appends a completion record
		/// without checking whether one is already there.
		/// </summary>
		static void CompleteMission(PlayRules rules, string tutorialMissionParamId)
		{
			string missionId = rules.reference.GetString(tutorialMissionParamId);
			rules.gameState.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(missionId));
		}
	}
}
