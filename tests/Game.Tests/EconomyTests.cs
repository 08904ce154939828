/*
 * Drives the offline game's economy through the same calls its screens make, and in places through
 * the shipped screens themselves, then checks the inventory, the rules and the labels shown. Every
 * test boots a fresh game with TestGame.Boot or TestPrefabs.BootWithoutTutorial, and in finally
 * calls TestGame.Quit so the next test starts from the same state. A purchase changes the local
 * inventory at once and queues a command. NextFrame lets the offline proxy answer that command,
 * and CommandsAnswered then confirms that nothing is pending. Tests that use screens also require
 * EngineHost.ExceptionCount to stay at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	/// <summary>
	/// The economy of the offline game, through Env.play as the screens call it, or through the screen
	/// itself where it ships: the store, upgrades, crafting and fusing, the support drone, energy, the
	/// mystery box and the supply. The new game state starts with 1000 sc, 50 hc, 100 tc, 0 fc, the
	/// sniper w_sniper_01, 5 energy bars, one ep item and 5 drone parts.
	/// </summary>
	public class EconomyTests
	{
		/// <summary>
		/// Reads Env.play on every access rather than caching it, so after each Quit and Boot it
		/// sees the new game.
		/// </summary>
		static PlayRules Rules
		{
			get { return Env.play.rules; }
		}

		static InventoryData Inventory
		{
			get { return Env.play.rules.gameState.Inventory; }
		}

		/// <summary>
		/// Looks the id up in the reference data of the game that is currently booted.
		/// </summary>
		static T Ref<T>(string id) where T : EntityRef
		{
			return Env.play.reference.Get<T>(id);
		}

		/// <summary>Runs one frame: the offline proxy answers the commands sent before it.</summary>
		static void NextFrame()
		{
			EngineHost.RunFrame();
		}

		/// <summary>Whether every command sent so far has its answer.</summary>
		static bool CommandsAnswered()
		{
			// The flag becomes true only if FlushOperationsQueue runs the callback during this
			// call. The tests expect that to happen once nothing is pending, and not right after a
			// purchase before NextFrame.
			bool answered = false;
			Env.netflow.FlushOperationsQueue(() => answered = true);
			return answered;
		}

		/// <summary>The rules' check of a purchase, as the store and upgrade screens ask it.</summary>
		static bool CanBuy(string storeItemId, string mainItemId, CountableItemType currency, long price, bool withConversion)
		{
			// Besides the store item and the item it sells, the check takes the main item the
			// purchase applies to (the weapon for a weapon upgrade), the server's current time,
			// and the tier coefficient for that pair.
			StoreItemRef item = Ref<StoreItemRef>(storeItemId);
			return Env.store.CanBeBought(item.id, item.item.id, mainItemId, currency, price, withConversion,
				Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(item.item, Ref<EntityRef>(mainItemId)));
		}

		/// <summary>As a store screen's buy button does: the buy runs if the player has the currency.</summary>
		static void BuyFromStore(Action<StoreItemRef, CountableItemType, long, bool> buy, StoreItemRef item, CountableItemType currency, long price)
		{
			// With true, a buy the player is short for goes on to the currency conversion dialog,
			// as the shortfall test shows; with false, a short buy ends in the failure callback
			// instead.
			Env.play.TryToBuy(item, currency, price, true, buy);
		}

		/// <summary>A click on a dialog's buy button, which takes clicks from its fifth frame in the tutorial.</summary>
		static void Click(StoreBuyButton button)
		{
			// The command a click sends still needs a NextFrame of its own to get its answer.
			for (int frame = 0; frame < 5; frame++)
				NextFrame();
			button.GetComponent<UIButton>().OnClick();
		}

		#region Store

		[Fact]
		public void BuyingAWeaponChargesItsPriceAndTheServerHearsOfItNextFrame()
		{
			TestGame.Boot();
			try
			{
				// 1000 sc less 500 leaves 500. The weapon appears in both the inventory and the
				// player's weapons before the server has answered.
				BuyFromStore(Env.play.BuyWeapon, Ref<StoreItemRef>("si_w_assault_01"), CountableItemType.sc, 500);

				Assert.Equal(500, Inventory.SoftCurrency);
				Assert.True(Inventory.HasWeapon("w_assault_01"));
				Assert.NotNull(Env.player.GetWeapon("w_assault_01"));
				Assert.False(CommandsAnswered());

				NextFrame();
				Assert.True(CommandsAnswered());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void BuyingACountableItemAddsTheStoreItemsAmount()
		{
			TestGame.Boot();
			try
			{
				// The count is taken first because the starting state may already hold knives; one
				// purchase for 150 sc adds 3 and leaves 1000 - 150 = 850 sc.
				long knives = Inventory.GetCountableItemCount("knife");

				BuyFromStore(Env.play.BuyCountable, Ref<StoreItemRef>("si_knife"), CountableItemType.sc, 150);

				Assert.Equal(850, Inventory.SoftCurrency);
				Assert.Equal(knives + 3, Inventory.GetCountableItemCount("knife"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void BuyingAnItemPackGivesEveryItemInIt()
		{
			TestGame.Boot();
			try
			{
				ItemPackRef pack = Ref<ItemPackRef>("pack_starter");
				long medkits = Inventory.GetCountableItemCount("medkit");

				// The lambda ignores the store item it is given and passes the pack itself to
				// BuyItemPack. The pack costs 30 hc (50 - 30 = 20) and, judging by the asserts,
				// holds 5000 sc, a medkit and the assault rifle.
				BuyFromStore((i, c, p, w) => Env.play.BuyItemPack(pack, c, p, w), pack, CountableItemType.hc, 30);

				Assert.Equal(20, Inventory.HardCurrency);
				Assert.Equal(1000 + 5000, Inventory.SoftCurrency);
				Assert.Equal(medkits + 1, Inventory.GetCountableItemCount("medkit"));
				Assert.True(Inventory.HasWeapon("w_assault_01"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void WithConfirmationOnAHardCurrencyPurchaseRunsOnlyFromTheDialogsOK()
		{
			TestGame.Boot();
			try
			{
				// With hard currency confirmation on, the buy stops at a dialog: hc stays at 50
				// until ButtonOK is clicked and a frame has run.
				Env.play.SetHcConfirm(true);
				ItemPackRef pack = Ref<ItemPackRef>("pack_starter");

				BuyFromStore((i, c, p, w) => Env.play.BuyItemPack(pack, c, p, w), pack, CountableItemType.hc, 30);
				Assert.Equal(50, Inventory.HardCurrency);
				Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>());

				GameObject.Find("ButtonOK").GetComponent<UIEventTrigger>().OnClick();
				NextFrame();
				Assert.Equal(20, Inventory.HardCurrency);
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void BuyingABodySkinAddsItOnceAndEquippedItDressesThePlayerInTheNextMission()
		{
			TestGame.Boot();
			try
			{
				// 50 + 100 = 150 hc, exactly the skin's price, so the buy leaves 0. Afterwards
				// CanBeBought is false because the skin can only be owned once.
				Rules.AddCurrency(100, CountableItemType.hc, EventSource.Game, false);
				StoreItemRef skin = Ref<StoreItemRef>("si_skin_agent");
				Assert.True(Env.store.CanBeBought(skin));

				BuyFromStore(Env.play.BuyBodySkin, skin, CountableItemType.hc, 150);

				Assert.Equal(0, Inventory.HardCurrency);
				Assert.True(Inventory.HasBodySkin("skin_agent"));
				Assert.False(Env.store.CanBeBought(skin));

				// Equipped as its store plate equips it, the skin's body and first-person hands come
				// into the mission.
				Env.play.EquipItem("skin_agent");
				Assert.Equal("skin_agent", Inventory.GetEquippedBodySkin());
				GameplayTests.PlayMission(MissionDescriptor.CreatePVE(Ref<MissionRef>("Mission_1")), nodes => { });
				// Unity names an instantiated object after its prefab with "(Clone)" added, so
				// this checks that the skin's Agent prefab became the protagonist.
				Assert.Equal("Agent(Clone)", GameplayController.PlayerController.Protagonist.name);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				// Cleared so the mission that was played doesn't carry over into later tests.
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The store on the item's category, opened from the menu, with the item's plate tapped: its content (the weapon's
		/// or the outfit's) shows the item, and its equip button while the player has the item and it isn't equipped.
		/// </summary>
		static GameObject StoreEquipButton(ScreensManager menu, string storeItemId)
		{
			StoreItemRef item = Ref<StoreItemRef>(storeItemId);
			StoreScreen store = TestPrefabs.OpenStore(menu, item.category_id);
			// Single throws unless exactly one plate holds the item, so a store that lists the
			// item twice, or not at all, fails here.
			TestPrefabs.Tap(store.GetComponentsInChildren<BaseItemPlate>().Single(plate => plate.Item == item).gameObject);
			StoreScreenContent content = store.GetCurrentStoreScreenContent();
			StoreScreenContentWeapon weapon = content as StoreScreenContentWeapon;
			// The cast throws for any content that is neither a weapon nor a skin content.
			return weapon != null ? weapon.EquipButton : ((StoreScreenContentSkin)content).EquipButton;
		}

		[Fact]
		public void TheStoresEquipPutsOnAnOwnedWeaponAndBodySkinAndNotAnItemThePlayerHasNot()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				// Both equip buttons are hidden while the player owns neither item.
				Assert.False(StoreEquipButton(menu, "si_w_assault_01").activeSelf);
				Assert.False(StoreEquipButton(menu, "si_skin_agent").activeSelf);

				// AddStoreItemGeneric grants the items without a purchase, so the equip buttons
				// can then be tapped.
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_w_assault_01"), false, false, EventSource.Store);
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_skin_agent"), false, false, EventSource.Store);
				TestPrefabs.Tap(StoreEquipButton(menu, "si_w_assault_01"));
				TestPrefabs.Tap(StoreEquipButton(menu, "si_skin_agent"));
				// The assault rifle is added after the sniper in the equipped list rather than
				// replacing it.
				Assert.Equal(new[] { "w_sniper_01", "w_assault_01" }, Inventory.GetEquippedWeaponIds());
				Assert.Equal("skin_agent", Inventory.GetEquippedBodySkin());
				NextFrame();
				Assert.True(CommandsAnswered());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>The item's big plate on the equipment store, and a tap on its buy button (the sale's while on sale).</summary>
		internal static BigItemPlate BuyOnBigPlate(EquipmentStoreScreen store, string storeItemId)
		{
			// Single throws if the store shows no plate, or several plates, for the id.
			BigItemPlate plate = store.GetComponentsInChildren<BigItemPlate>().Single(p => p.Item.id == storeItemId);
			// Taps whichever of the two buy buttons is active, the regular one or the sale one.
			TestPrefabs.Tap(plate.BuyButton.gameObject.activeSelf ? plate.BuyButton.gameObject : plate.BuyButtonSale.gameObject);
			return plate;
		}

		[Fact]
		public void AMedkitAndTheArmorBoughtOnTheEquipmentStoreTakeTheirPriceAndAddToTheInventory()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				EquipmentStoreScreen store = TestPrefabs.OpenEquipmentStore(menu);
				Assert.Equal("Consumables", menu.TopBoard.Title.nonLocalizedText);

				// The medkits' tab comes first; a medkit's hard currency price (2) goes before its soft one.
				long medkits = Inventory.GetCountableItemCount("medkit");
				// 50 - 2 = 48 hc, while sc stays at 1000, so only the hard currency price was
				// charged.
				BigItemPlate medkit = BuyOnBigPlate(store, "si_medkit");
				Assert.Equal("Medkit", medkit.Name.nonLocalizedText);
				Assert.Equal(48, Inventory.HardCurrency);
				Assert.Equal(medkits + 1, Inventory.GetCountableItemCount("medkit"));
				Assert.Equal(1000, Inventory.SoftCurrency);

				// The armor's tab: bought for 300 sc, it is owned and put on.
				TestPrefabs.Tap(store.CategoriesControl.Items.Single(t => t.name == "armor").gameObject);
				NextFrame();
				BigItemPlate armor = BuyOnBigPlate(store, "si_armor_01");
				Assert.Equal("300", armor.BuyButton.Number.nonLocalizedText);
				// 1000 - 300 = 700 sc. The armor is equipped and its plate shows as owned without
				// a separate equip step.
				Assert.Equal(700, Inventory.SoftCurrency);
				Assert.Equal("armor_01", Inventory.GetEquippedArmor().Id);
				Assert.True(armor.OwnedPlate.activeSelf);
				NextFrame();
				Assert.True(CommandsAnswered());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Upgrades

		[Fact]
		public void AWeaponUpgradeBoughtOnTheUpgradesScreenRaisesTheWeaponsDamageAndPower()
		{
			TestPrefabs.BootWithoutTutorial(null);
			try
			{
				PlayerWeaponDescriptor sniper = Env.player.GetWeapon("w_sniper_01");
				// The starting sniper has 100 damage and 100 power, and its first damage upgrade
				// can be bought for 200 sc without conversion.
				Assert.Equal(100, sniper.damage_value);
				Assert.Equal(100, Env.play.GetPower(sniper));
				Assert.True(CanBuy("si_wu_sniper_01_damage_1", "w_sniper_01", CountableItemType.sc, 200, false));

				// The first mission's briefing on the map shows the equipped sniper, whose plate's upgrade
				// button opens its upgrades: the first damage upgrade (to 120) is selected, for 200 sc.
				CampaignScreenSidePanelBriefing briefing = MissionsTests.TapNode<CampaignScreenSidePanelBriefing>(MissionsTests.OpenCampaign(), "Mission_1");
				UpgradesScreen screen = TestPrefabs.Open<UpgradesScreen>(() => TestPrefabs.Tap(briefing.LeftWeaponParent.GetComponentInChildren<WeaponPlate>().UpgradeButton));
				// Waits up to the limit of 5 for the screen to select the first damage upgrade's
				// plate.
				TestGame.RunUntil(() => screen.GetPlateForUpgradeId("wu_sniper_01_damage_1").Selected, 5);
				NextFrame();
				Assert.Equal("Sniper rifle", screen.Name.nonLocalizedText);
				Assert.Equal("120", screen.UpgradeInfoPlate.ValueLabel.nonLocalizedText);

				// Its buy button buys it.
				TestPrefabs.Tap(screen.UpgradeInfoPlate.BuyButtons.ButtonOffsetTop.GetComponentInChildren<StoreBuyButton>().gameObject);
				// The 200 sc is charged at the tap (1000 - 200 = 800); the purchased flag, the new
				// damage and the earned plate state are checked only after NextFrame.
				Assert.Equal(800, Inventory.SoftCurrency);
				NextFrame();
				Assert.True(Rules.IsUpgradePurchaised("w_sniper_01", "wu_sniper_01_damage_1"));
				Assert.Equal(120, Env.player.GetWeapon("w_sniper_01").damage_value);
				Assert.Equal(120, Env.play.GetPower(sniper));
				Assert.Equal(TreeNodePlateState.EARNED, screen.GetPlateForUpgradeId("wu_sniper_01_damage_1").State);
				// The analytics' session spend on weapon upgrades (hc.sc.tc) counts the 200 sc.
				Assert.Equal("000000.000200.000000", Analytics.Calculator.WeaponUpgradeSpentPerSession());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheAssaultRiflesUpgradesScreenOpensFromItsPlateWithItsPictureWhoseArrowShowsTheSelectedParameter()
		{
			TestPrefabs.BootWithoutTutorial(null);
			try
			{
				// Mission_2's briefing shows the assault rifle that the player owns on its left plate, whose
				// upgrade button opens its upgrades with the rifle's picture; the first damage upgrade is
				// selected, and the damage arrow stands out from the fire rate's.
				MissionsTests.MissionsDone("Mission_1");
				// Finishing Mission_1 and taking the assault rifle lets Mission_2's briefing show
				// the rifle on its left plate.
				MissionsTests.TakeTheAssaultRifle();
				CampaignScreenSidePanelBriefing briefing = MissionsTests.TapNode<CampaignScreenSidePanelBriefing>(MissionsTests.OpenCampaign(), "Mission_2");
				UpgradesScreen screen = TestPrefabs.Open<UpgradesScreen>(() => TestPrefabs.Tap(briefing.LeftWeaponParent.GetComponentInChildren<WeaponPlate>().UpgradeButton));
				// The screen's picture (UpgradesIcon) can appear later than the selection, so both
				// are waited for, up to 30.
				TestGame.RunUntil(() => screen.GetPlateForUpgradeId("wu_assault_01_damage_1").Selected && screen.GetComponentInChildren<UpgradesIcon>() != null, 30);
				Assert.Equal("Assault rifle", screen.Name.nonLocalizedText);
				Transform arrows = screen.GetComponentInChildren<UpgradesIcon>().ArrowsPositions;
				// Runs the game for 1 so the arrows' scaling can play out before their x scales
				// are compared.
				GameplayTests.RunFor(1f);
				Assert.True(arrows.Find("damage").GetChild(0).localScale.x > arrows.Find("fire_rate").GetChild(0).localScale.x);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void BuyingABaseUpgradeRaisesTheBasesHealthAndPower()
		{
			TestGame.Boot();
			try
			{
				// The health and power are read before the purchase, so the upgrade's effect can
				// be checked as a difference.
				BaseDescriptor descriptor = Env.play.GetEquippedBaseDescriptor();
				float health = descriptor.player_health;
				long power = descriptor.power;
				BaseUpgradeRef upgrade = Ref<BaseUpgradeRef>("bu_health_1");
				Assert.True(CanBuy("si_bu_health_1", "base_1", CountableItemType.tc, 50, false));
				bool finished = false;

				// As BaseTierUpgradePlate buys it.
				Env.play.TryToBuy(upgrade, descriptor.Ref as EntityRef, Rules.GetStoreItemOf(upgrade.id), CountableItemType.tc, 50, true,
					(i, c, p, w) => descriptor.Buy(upgrade, i, c, p, w, () => finished = true));

				// 100 tc less 50 leaves 50 at once; the completion callback and the new values
				// come only after a frame.
				Assert.Equal(50, Inventory.ThirdCurrency);
				NextFrame();
				Assert.True(finished);
				// The descriptor is fetched again because the upgraded values are read from a
				// fresh one.
				BaseDescriptor upgraded = Env.play.GetEquippedBaseDescriptor();
				Assert.Equal(health + 25, upgraded.player_health);
				Assert.Equal(power + 20, upgraded.power);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Crafting, fusing and traps

		[Fact]
		public void CraftingTurnsTheRecipesPartsIntoTheItem()
		{
			TestGame.Boot();
			try
			{
				StoreItemRef heavy = Ref<StoreItemRef>("si_w_heavy_01");
				// Three parts complete the heavy weapon's recipe; crafting uses all of them and
				// leaves sc at 1000, so it charges no currency.
				Rules.AddCountable("part_w_heavy_01", 3);
				Assert.True(Env.store.CanBeCraftedNow(heavy));

				Env.play.CraftItem(heavy);

				Assert.Equal(0, Inventory.GetCountableItemCount("part_w_heavy_01"));
				Assert.True(Inventory.HasWeapon("w_heavy_01"));
				Assert.NotNull(Env.player.GetWeapon("w_heavy_01"));
				Assert.Equal(1000, Inventory.SoftCurrency);
				NextFrame();
				Assert.True(CommandsAnswered());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void FusingPartsIntoTheDroneRaisesItsXpAndLevelForTheFusePrice()
		{
			TestGame.Boot();
			try
			{
				SupportDroneRef drone = Ref<SupportDroneRef>("drone_01");
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				long held = Inventory.GetCountableItemCount("part_drone_01");
				// 50 + 100 = 150 hc, enough for the 122 hc fuse price.
				Rules.AddCurrency(100, CountableItemType.hc, EventSource.Game, false);
				List<FuseItemData> parts = new List<FuseItemData> { new FuseItemData { id = "part_drone_01", count = 4, inventoryIndex = -1 } };
				// 4 parts of 50 xp at tier 1: 10 * level 1 * 1 entry + 5 * 200 xp = 1010 tc, or 1010 * 10 / 100 * 1.2 = 122 hc.
				Assert.Equal(122, Rules.GetItemsFusePriceForLevelUp(drone, -1, parts, true));
				Assert.True(Rules.CanFuseItems(drone, -1, parts, true));

				Env.play.FuseToItem(drone, -1, parts, true, false);

				// 150 - 122 = 28 hc. Four parts of 50 xp give the 200 xp that reach level 2.
				Assert.Equal(150 - 122, Inventory.HardCurrency);
				Assert.Equal(held - 4, Inventory.GetCountableItemCount("part_drone_01"));
				Assert.Equal(200, Rules.GetUpgradableLevelItemXP(drone));
				Assert.Equal(2, Rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(drone).level);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheSupportDroneScreenShowsTheDroneAndItsSlotsAndTheEquippedWeaponsPlateOpensItsScreen()
		{
			TestPrefabs.BootWithoutTutorial(null);
			try
			{
				// A drone with its minigun equipped.
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_dw_minigun_01"), false, false, EventSource.Store);
				// Puts the minigun into the inventory slot of the drone's first weapon.
				Rules.EquipItem("dw_minigun_01", Inventory.GetSupportDroneWeapons()[0].Inventory_index);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();

				// The base categories' drone plate opens the drone screen: the level-1 drone (power 50 of 120,
				// 300 health), whose model carries the minigun in its slot, the minigun's plate in the first slot
				// (power 20) and the second slot locked until level 3.
				BaseCategoriesScreen categories = TestPrefabs.Open<BaseCategoriesScreen>(menu.BottomBoard.OnBaseTapped);
				SupportDroneScreen drone = TestPrefabs.Open<SupportDroneScreen>(() => TestPrefabs.Tap(categories.DronesPlate.gameObject));
				Assert.Equal("Support drone", drone.ItemName.nonLocalizedText);
				Assert.Equal("50", drone.PowerLabel.nonLocalizedText);
				Assert.Equal("120", drone.MaxPowerLabel.nonLocalizedText);
				Assert.Equal("300", drone.HealthLabel.nonLocalizedText);
				Assert.Equal(1, drone.ModelRotator.RotationPivot.Find("MinigunSlot").childCount);
				SupportDroneWeaponPlate[] slots = drone.SlotsContainer.GetComponentsInChildren<SupportDroneWeaponPlate>();
				Assert.Equal(new[] { "Minigun slot", "Rocket launcher slot" }, slots.Select(slot => slot.SlotName.nonLocalizedText));
				Assert.Equal("20", slots[0].PowerLabel.nonLocalizedText);
				Assert.True(slots[1].LockedBlock.activeSelf);
				Assert.Equal("Level 3", slots[1].LockedDroneLevel.nonLocalizedText);

				// The minigun's plate opens the drone weapon's screen: damage 4, a 5 s cooldown.
				SupportDroneWeaponScreen weapon = TestPrefabs.Open<SupportDroneWeaponScreen>(() => TestPrefabs.Tap(slots[0].WeaponBlock));
				Assert.Equal("Drone minigun", weapon.ItemName.nonLocalizedText);
				Assert.Equal("4", weapon.DamageLabel.nonLocalizedText);
				Assert.Equal("5", weapon.CooldownLabel.nonLocalizedText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void EvolvingATrapAtTheStoreTakesItsPriceAndTrapsAndRaisesItsLevel()
		{
			TestGame.Boot();
			try
			{
				TrapRef mine = Ref<TrapRef>("trap_mine");
				StoreItemRef item = Ref<StoreItemRef>("si_trap_mine");
				// Two mines won: the first of its kind brings the trap in at level 1.
				Env.store.AddStoreItemGeneric(item, false, false, EventSource.Game);
				Assert.False(Env.play.HasTrapEvolving(mine));
				Env.store.AddStoreItemGeneric(item, false, false, EventSource.Game);
				Assert.True(Env.play.HasTrapEvolving(mine));

				// As the trap's store content buys the evolution for sc: level 1 takes 2 mines and 200 sc.
				BuyFromStore(Env.play.EvolveTrap, item, CountableItemType.sc, 200);

				// 1000 - 200 = 800 sc. Both mines are used up and the trap reaches level 2.
				Assert.Equal(800, Inventory.SoftCurrency);
				Assert.Equal(2, Rules.GetTrapLevel(mine));
				Assert.Equal(0, Rules.GetTrapCount(mine));
				// Level 2 asks 3 mines.
				Env.store.AddStoreItemGeneric(item, false, false, EventSource.Game);
				Env.store.AddStoreItemGeneric(item, false, false, EventSource.Game);
				Assert.False(Env.play.HasTrapEvolving(mine));
				NextFrame();
				Assert.True(CommandsAnswered());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Energy, mystery box, supply

		[Fact]
		public void AChallengeRefillBoughtInItsDialogGivesTheDaysChallengesBack()
		{
			TestGame.Boot();
			try
			{
				// Using up the day's challenges gives the refill something to restore.
				Rules.gameState.PlayerData.ChallengesTodayCount = Rules.consts.challengePerDay;
				RefillChallengesDialog dialog = RefillChallengesDialog.Create();

				Click(dialog.ButtonBuy);
				NextFrame();
				// The refill costs 10 of the 50 hc.
				Assert.Equal(50 - 10, Inventory.HardCurrency);
				Assert.Equal(0, Rules.gameState.PlayerData.ChallengesTodayCount);
				// Unity's overloaded == reports a destroyed object as null, so this checks that
				// the dialog closed itself after the purchase.
				Assert.True(dialog == null);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ADuelSpendsEnergyAndAnEnergyItemRestoresIt()
		{
			TestGame.Boot();
			try
			{
				// The stored duel data supplies the opponent that StartDuel uses.
				Rules.StoreDuelData(new DuelData { opponentId = "opponent" });
				bool started = false;

				Env.play.StartDuel(null, false, () => started = true);
				NextFrame();

				Assert.True(started);
				// The duel's callback runs after the frame, and energy drops from 5 bars to 4.
				Assert.Equal(4, Rules.GetEnergy());

				// The single ep item from the starting state restores the bar and leaves none.
				Env.play.ConsumeEnergyItem(CountableItemType.ep);
				Assert.Equal(5, Rules.GetEnergy());
				Assert.Equal(0, Inventory.GetCountableItemCount("ep"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void BuyingAMysteryBoxChargesItAndItsDrawLandsInTheInventory()
		{
			TestGame.Boot();
			try
			{
				MysteryBoxRef box = Ref<MysteryBoxRef>("mbox_basic");
				List<KeyValuePair<string, Action>> rewards = null;

				// As StoreScreenContentMysteryBox.OnBuy buys it.
				Env.play.TryToBuy(box, CountableItemType.hc, 20, true,
					(i, c, p, w) => Env.play.BuyAndOpenMysteryBox(i, c, p, w, r => rewards = r));
				// 50 - 20 = 30 hc at once, but the rewards arrive only with the answer after
				// NextFrame.
				Assert.Equal(30, Inventory.HardCurrency);
				Assert.Null(rewards);

				NextFrame();
				Assert.Single(rewards);
				Assert.Contains(rewards[0].Key, box.items.Select(i => i.storeItemId));
				// The inventory is encoded to JSON before and after the reward is applied, so any
				// change shows without knowing which item was drawn.
				string before = Zenmetor.JSON.JSONCodec.Encode(Inventory, true);
				rewards[0].Value();
				Assert.NotEqual(before, Zenmetor.JSON.JSONCodec.Encode(Inventory, true));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void SupplyBuiltUpWhileAwayIsCollectedIntoTheVault()
		{
			TestGame.Boot();
			try
			{
				// The player comes back an hour after the last collect: base_1 makes 10 tc an hour.
				Rules.gameState.PlayerData.LastTimeOfCollectSupply = Env.serverTime.UtcNow.AddHours(-1);
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				TestGame.RunUntil(() => Env.supplyCollector.canCollect, 120);
				// The range allows for the time that passes while waiting, beyond the full hour's
				// 10 tc.
				Assert.InRange(Env.supplyCollector.collectedCount, 10, 10.1);
				float collected = -1;

				// As LandingScreen.OnCollectFausets collects it.
				Env.play.CollectSupply(count => collected = count);
				NextFrame();

				Assert.Equal(10, collected);
				// 100 tc at the start plus 10 gives 110, and only the time since the collect is
				// left in the collector.
				Assert.Equal(110, Inventory.ThirdCurrency);
				Assert.True(Env.supplyCollector.collectedCount < 1);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Rules and limits

		[Fact]
		public void TheStoreRefusesLockedOwnedMispricedAndUnaffordableItems()
		{
			TestGame.Boot();
			try
			{
				// The energy weapon is sold for tc from level 2 on.
				StoreItemRef energyWeapon = Ref<StoreItemRef>("si_w_energy_01");
				// The item is locked at level 1 and unlocked once the level is set to 2.
				Assert.True(Env.store.IsPurchaisingLocked(energyWeapon));
				Rules.gameState.PlayerData.Level = 2;
				Assert.False(Env.store.IsPurchaisingLocked(energyWeapon));

				// The sniper is refused because it is already owned, and the assault rifle at 400
				// because that is not its price; at its 500 sc price it can be bought.
				Assert.False(CanBuy("si_w_sniper_01", "w_sniper_01", CountableItemType.sc, 800, false));
				Assert.False(CanBuy("si_w_assault_01", "w_assault_01", CountableItemType.sc, 400, false));
				Assert.True(CanBuy("si_w_assault_01", "w_assault_01", CountableItemType.sc, 500, false));

				// With 200 sc the assault rifle needs 300 sc more, which 3 hc can pay; hc itself is not converted.
				Rules.ConsumeCurrency(CountableItemType.sc, 800);
				Assert.False(CanBuy("si_w_assault_01", "w_assault_01", CountableItemType.sc, 500, false));
				Assert.True(CanBuy("si_w_assault_01", "w_assault_01", CountableItemType.sc, 500, true));
				// With 50 hc the 60 hc heavy weapon is refused even with conversion allowed.
				Assert.False(CanBuy("si_w_heavy_01", "w_heavy_01", CountableItemType.hc, 60, true));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ShortCurrencyIsRefusedUnlessTheShortfallIsPaidInHardCurrency()
		{
			TestGame.Boot();
			try
			{
				bool bought = false;
				bool failed = false;
				// fc starts at 0. With conversion off, the 30 fc buy calls only the failure
				// callback and charges nothing.
				Env.play.TryToBuy(Ref<StoreItemRef>("si_part_w_heavy_01"), CountableItemType.fc, 30, false,
					(i, c, p, w) => bought = true, () => failed = true);
				Assert.False(bought);
				Assert.True(failed);
				Assert.Equal(0, Inventory.FourthCurrency);

				// Bought from the conversion dialog's button: 300 sc short, at 100 sc per hc.
				Rules.ConsumeCurrency(CountableItemType.sc, 800);
				BuyFromStore(Env.play.BuyWeapon, Ref<StoreItemRef>("si_w_assault_01"), CountableItemType.sc, 500);
				Assert.False(Inventory.HasWeapon("w_assault_01"));
				// 300 sc short at 100 sc per hc costs 3 hc: the 200 sc goes to 0 and 50 hc goes to
				// 47.
				Click(UnityEngine.Object.FindObjectOfType<CurrencyConversionDialog>().GetComponentInChildren<StoreBuyButton>());
				Assert.Equal(0, Inventory.SoftCurrency);
				Assert.Equal(47, Inventory.HardCurrency);
				Assert.True(Inventory.HasWeapon("w_assault_01"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ATimedUpgradeWaitsForItsTimerUnlessPaidInHardCurrency()
		{
			TestGame.Boot();
			try
			{
				PlayerWeaponDescriptor sniper = Env.player.GetWeapon("w_sniper_01");
				// The second damage level opens with the first.
				Assert.False(CanBuy("si_wu_sniper_01_damage_2", "w_sniper_01", CountableItemType.sc, 500, false));
				sniper.Buy(Ref<WeaponUpgradeRef>("wu_sniper_01_damage_1"), Ref<StoreItemRef>("si_wu_sniper_01_damage_1"), CountableItemType.sc, 200, false, null);
				NextFrame();
				Assert.True(CanBuy("si_wu_sniper_01_damage_2", "w_sniper_01", CountableItemType.sc, 500, false));

				// 300 s for sc.
				sniper.Buy(Ref<WeaponUpgradeRef>("wu_sniper_01_damage_2"), Ref<StoreItemRef>("si_wu_sniper_01_damage_2"), CountableItemType.sc, 500, false, null);
				NextFrame();
				Assert.False(Rules.IsUpgradePurchaised("w_sniper_01", "wu_sniper_01_damage_2"));
				// The timer's key is the weapon id and the upgrade id joined by ';'. The range
				// allows for the time that passes after the 300 s timer starts.
				WatchdogItem timer = Env.watchdog.GetItem("w_sniper_01;wu_sniper_01_damage_2");
				Assert.InRange((timer.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds, 295, 300);

				// Moving the expiry to now and running a frame completes the upgrade, which raises
				// damage to 150.
				timer.ExpirationTime = Env.serverTime.UtcNow;
				NextFrame();
				Assert.True(Rules.IsUpgradePurchaised("w_sniper_01", "wu_sniper_01_damage_2"));
				Assert.Equal(150, Env.player.GetWeapon("w_sniper_01").damage_value);

				// 600 s for tc, none for hc.
				BaseDescriptor baseDescriptor = Env.play.GetEquippedBaseDescriptor();
				// Paid in hc, the base upgrade completes within the frame with no timer, leaving
				// 50 - 8 = 42 hc.
				baseDescriptor.Buy(Ref<BaseUpgradeRef>("bu_ai_1"), Ref<StoreItemRef>("si_bu_ai_1"), CountableItemType.hc, 8, false, null);
				NextFrame();
				Assert.True(Rules.IsUpgradePurchaised("base_1", "bu_ai_1"));
				Assert.Null(Env.watchdog.GetItem("si_bu_ai_1"));
				Assert.Equal(42, Inventory.HardCurrency);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void CraftingNeedsEveryPartAndPartsStopOnceTheRecipeIsFullOrTheItemOwned()
		{
			TestGame.Boot();
			try
			{
				StoreItemRef heavy = Ref<StoreItemRef>("si_w_heavy_01");
				// With 2 of the 3 parts the recipe still accepts parts, and crafting does nothing.
				Rules.AddCountable("part_w_heavy_01", 2);
				Assert.True(Env.store.CanBeAdded("part_w_heavy_01"));
				Assert.False(Env.store.CanBeCraftedNow(heavy));
				Env.play.CraftItem(heavy);
				Assert.Equal(2, Inventory.GetCountableItemCount("part_w_heavy_01"));
				Assert.False(Inventory.HasWeapon("w_heavy_01"));

				// The third part fills the recipe, so further parts are refused.
				Rules.AddCountable("part_w_heavy_01", 1);
				Assert.False(Env.store.CanBeAdded("part_w_heavy_01"));
				Env.play.CraftItem(heavy);
				Assert.True(Inventory.HasWeapon("w_heavy_01"));

				// Once the item is owned, parts are still refused, and extra parts don't allow it
				// to be crafted again.
				Assert.False(Env.store.CanBeAdded("part_w_heavy_01"));
				Rules.AddCountable("part_w_heavy_01", 3);
				Assert.False(Env.store.CanBeCraftedNow(heavy));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void FusingForTheThirdCurrencyPriceChargesThirdCurrency()
		{
			TestGame.Boot();
			try
			{
				SupportDroneRef drone = Ref<SupportDroneRef>("drone_01");
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				long held = Inventory.GetCountableItemCount("part_drone_01");
				List<FuseItemData> parts = new List<FuseItemData> { new FuseItemData { id = "part_drone_01", count = 1, inventoryIndex = -1 } };
				// 10 * level 1 * 1 entry + 5 * 50 xp.
				Assert.Equal(260, Rules.GetItemsFusePriceForLevelUp(drone, -1, parts, false));
				// 100 tc is less than the 260 price; after adding 200 tc the player holds 300,
				// which is enough.
				Assert.False(Rules.CanFuseItems(drone, -1, parts, false));
				Rules.AddCurrency(200, CountableItemType.tc, EventSource.Game, false);
				Assert.True(Rules.CanFuseItems(drone, -1, parts, false));
				// Asking for one more part than the player holds is refused.
				parts[0].count = (int)held + 1;
				Assert.False(Rules.CanFuseItems(drone, -1, parts, false));
				parts[0].count = 1;

				Env.play.FuseToItem(drone, -1, parts, false, false);

				// 300 - 260 = 40 tc, and sc is untouched. One part gives the drone 50 xp.
				Assert.Equal(300 - 260, Inventory.ThirdCurrency);
				Assert.Equal(1000, Inventory.SoftCurrency);
				Assert.Equal(50, Rules.GetUpgradableLevelItemXP(drone));
				Assert.Equal(held - 1, Inventory.GetCountableItemCount("part_drone_01"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void EnergyComesBackOneBarPerRestorePeriodUpToTheMax()
		{
			TestGame.Boot();
			try
			{
				// Two and a half restore periods (1200 s) ago, with 2 of 5 bars.
				PlayerData player = Rules.gameState.PlayerData;
				player.EnergyBars = 2;
				// 3000 s is 2.5 periods of 1200 s, so two bars come back (2 + 2 = 4), and the last
				// restore time moves on by only 2400 s.
				player.LastEnergyWaistOrRestore = Env.serverTime.UtcNow.AddSeconds(-3000);
				TestGame.RunUntil(() => Rules.GetEnergy() != 2, 60);
				Assert.Equal(4, Rules.GetEnergy());
				// The half period still counts towards the next bar.
				Assert.InRange((Env.serverTime.UtcNow - player.LastEnergyWaistOrRestore).TotalSeconds, 600, 610);

				// Ten hours would restore far more bars than the 5 maximum allows.
				player.LastEnergyWaistOrRestore = Env.serverTime.UtcNow.AddHours(-10);
				TestGame.RunUntil(() => Rules.GetEnergy() != 4, 60);
				Assert.Equal(5, Rules.GetEnergy());

				// From 3 bars, one ef item brings energy to the maximum of 5.
				player.EnergyBars = 3;
				Rules.AddCountable("ef", 1);
				Env.play.ConsumeEnergyItem(CountableItemType.ef);
				Assert.Equal(5, Rules.GetEnergy());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheMysteryBoxDrawsByWeightAmongTheItemsThePlayerCanStillGet()
		{
			TestGame.Boot();
			try
			{
				Env.store.AddStoreItemGeneric(Ref<StoreItemRef>("si_w_energy_01"), false, false, EventSource.Store);
				// The fixed Unity seed makes the 300 draws the same on every run.
				UnityEngine.Random.seed = 7;
				// A separate OfflineProxy answers each command directly, with no frames and no
				// command queue.
				Services.OfflineProxy proxy = new Services.OfflineProxy();
				Dictionary<string, int> draws = new Dictionary<string, int>();
				for (int i = 0; i < 300; i++)
				{
					Cmd_buyAndOpenMysteryBox cmd = new Cmd_buyAndOpenMysteryBox(new Cmd_buyAndOpenMysteryBox.Request.Parameters { itemId = "mbox_basic" });
					Cmd_buyAndOpenMysteryBox.Response response = (Cmd_buyAndOpenMysteryBox.Response)cmd.DecodeResponse(proxy.Answer(cmd));
					string drawn = response.droppedItems.Single();
					int count;
					// TryGetValue leaves count at 0 for an item not drawn yet.
					draws.TryGetValue(drawn, out count);
					draws[drawn] = count + 1;
				}

				// Weights 5, 3, 1; the owned energy weapon (0.5) is left out.
				Assert.False(draws.ContainsKey("si_w_energy_01"));
				Assert.True(draws["si_sc_big"] > draws["si_part_drone_01"]);
				Assert.True(draws["si_part_drone_01"] > draws["si_dw_minigun_01"]);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void SupplyStopsAtItsCapAndGoesIntoTheVaultOnlyUpToTheVaultsCap()
		{
			TestGame.Boot();
			try
			{
				// 20 hours at 10 tc an hour, but base_1 holds 100 supply and 500 tc in its vault.
				Rules.gameState.PlayerData.LastTimeOfCollectSupply = Env.serverTime.UtcNow.AddHours(-20);
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				TestGame.RunUntil(() => Env.supplyCollector.collectedCount > 0, 120);
				Assert.Equal(100, Env.supplyCollector.collectedCount, 3);

				// 100 + 350 = 450 tc, so the 500 cap leaves room for only 50. The other 50 stays
				// in the collector, the vault is full and nothing more can be collected.
				Rules.AddCurrency(350, CountableItemType.tc, EventSource.Game, false);
				float collected = -1;
				Env.play.CollectSupply(count => collected = count);
				NextFrame();

				Assert.Equal(50, collected);
				Assert.Equal(500, Inventory.ThirdCurrency);
				Assert.Equal(50, Env.supplyCollector.collectedCount, 3);
				Assert.True(Env.supplyCollector.isVaultFull);
				Assert.False(Env.supplyCollector.canCollect);

				// The vault's cap also holds for currency added directly, so tc stays at 500.
				Rules.AddCurrency(100, CountableItemType.tc, EventSource.Game, false);
				Assert.Equal(500, Inventory.ThirdCurrency);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion
	}
}
