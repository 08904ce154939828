using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Gameplay;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Services;
using Zenmetor.GameplayUtils;
using Zenmetor.Localization;
using Step = Zenmetor.ContractKiller3.Game.Server.TutorialData.Step;

namespace Game.Tests
{
	public class TutorialTests
	{
		#region Main tutorial

		[Fact]
		public void ANewGameStartsTheTutorialAtItsFirstStepWithTheStoreAndPvPLocked()
		{
			try
			{
				TestGame.Boot();

				Assert.True(TutorialProps.InProgress);
				Assert.Equal(typeof(TutorialStep_Start), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Start, Env.play.rules.gameState.TutorialData.GetCurrentStep());
				Assert.True(TutorialProps.StoreLocked);
				Assert.True(TutorialProps.HideWeaponUpgrade);
				Assert.True(TutorialProps.PvPLocked);
				Assert.True(TutorialProps.BankDisabled);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AStateSavedAtALaterChapterContinuesFromItWithTheLocksItHasPassedOpen()
		{
			try
			{
				TestGame.Boot();
				TutorialData saved = Env.play.rules.gameState.TutorialData;

				ContinueFrom(Step.After_Mission_003);
				Assert.Equal(typeof(TutorialStep_After_Mission_003), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.After_Mission_003, saved.GetCurrentStep());
				Assert.False(TutorialProps.StoreLocked);
				Assert.False(TutorialProps.HideWeaponUpgrade);
				Assert.True(TutorialProps.DoNotShowBuyButtons);
				Assert.True(TutorialProps.BaseUpgradeLockedOnScreen);
				Assert.True(TutorialProps.PvPLocked);

				// The chapters count in play order, not in the order of the saved step's enum (Base comes after PVP there).
				ContinueFrom(Step.Base);
				Assert.Equal(typeof(TutorialStep_Base_Map), Env.tutorial.CurrentStepType);
				Assert.False(TutorialProps.BaseUpgradeLockedOnScreen);
				Assert.True(TutorialProps.PvPLocked);

				ContinueFrom(Step.PVP);
				Assert.False(TutorialProps.PvPLocked);
				Assert.True(TutorialProps.PVPIsFree);
				Assert.True(TutorialProps.SocialLocked);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheTutorialSavesTheStepAfterASeekOnlyOneAndEndsAfterCompleted()
		{
			try
			{
				TestGame.Boot();
				TutorialData saved = Env.play.rules.gameState.TutorialData;

				// The cheat step passes at once; the step after it is saved.
				ContinueFrom(Step.Cheat_All);
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Cheat_All), 10);
				Assert.Equal(typeof(TutorialStep_Complete), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Complete, saved.GetCurrentStep());

				ContinueFrom(Step.Completed);
				TestGame.RunUntil(() => Env.tutorial == null, 10);
				Assert.False(TutorialProps.AnyTutorialInProgress);
				Assert.False(TutorialProps.StoreLocked);
				Assert.False(TutorialProps.PvPLocked);
				Assert.False(saved.InProgress());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AGameStartedWithoutTheTutorialAfterOneWithItHasNoneInProgress()
		{
			try
			{
				TestGame.Boot();
				Assert.True(TutorialProps.InProgress);
				TestGame.Quit();

				TestPrefabs.BootWithoutTutorial(null);
				Assert.False(TutorialProps.AnyTutorialInProgress);
				Assert.False(TutorialProps.StoreLocked);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void EverySavedChapterHasItsStepAndNextPassesOverSeekOnlyAndNextChapterOverInterimSteps()
		{
			try
			{
				// Some steps read their mission from the reference when the list is made.
				TestGame.Boot();
				TutorialStepsList list = new TutorialStepsList();
				foreach (Step chapter in Enum.GetValues(typeof(Step)))
				{
					if (chapter != Step.Invalid && chapter != Step.Interim)
						Assert.Equal(chapter, list.Seek(chapter).Type);
				}
				Assert.Null(list.Seek(Step.Invalid));
				Assert.Null(list.Next());

				list.Seek(Step.WaitForSomeMissions);
				Assert.IsType<TutorialStep_Collect_Map>(list.Next());

				list.Seek(Step.Mission_001);
				Assert.Equal(Step.Interim, list.Next().Type);
				Assert.IsType<TutorialStep_After_Mission_001>(list.NextChapter());

				// The PvP chapter's last step is followed by the seek-only cheat.
				list.Seek(Step.PVP);
				Assert.IsType<TutorialStep_Complete>(list.NextChapter());
				Assert.IsType<TutorialStep_Completed>(list.Next());
				Assert.Null(list.Next());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AStepWaitingForItsMissionLetsTheTutorialGoOnOnlyWhenThatMissionStarts()
		{
			try
			{
				TestGame.Boot();
				ContinueFrom(Step.Wait_For_Mission_005);

				// The briefing's Fight says which mission starts: the reference names the step's own.
				GameMessenger.Get<MessageMissionStarted>().Send("Mission_1");
				EngineHost.RunFrame();
				Assert.Equal(typeof(TutorialStep_Wait_For_Mission_005), Env.tutorial.CurrentStepType);

				GameMessenger.Get<MessageMissionStarted>().Send("Mission_5");
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Wait_For_Mission_005), 10);
				Assert.Equal(typeof(TutorialStep_Mission_005), Env.tutorial.CurrentStepType);
				Assert.Equal(Step.Mission_005, Env.play.rules.gameState.TutorialData.GetCurrentStep());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// As after a cheat replaced the game state: the state says chapter, the tutorial goes on from it.
		/// </summary>
		static void ContinueFrom(Step chapter)
		{
			Env.play.rules.gameState.TutorialData.SetCurrentStep(chapter);
			Env.tutorial.Restart();
			EngineHost.RunFrame();
		}

		#endregion

		#region Main tutorial's menu steps

		[Fact]
		public void AfterTheFirstMissionTheTutorialLeadsThroughTheStoreToBuyTheAssaultRifleAndOnToTheNextMission()
		{
			try
			{
				// The landing screen's empty assault slot opens the store on the assault rifle, whose buy button the
				// tutorial points at: its tap leaves the purchase to the next saved step.
				Saved(Step.After_Mission_001);
				ScreensManager menu = Menu();
				WaitForStep(typeof(TutorialStep_WaitForAssaultStore), "LID_TUT_OPEN_STORE");
				WeaponPlateEmpty slot = (WeaponPlateEmpty)((LandingScreen)menu.GetCurrentScreen()).WeaponPanel.GetPlateForType(WeaponType.Assault);
				TestPrefabs.Open<StoreScreen>(() => TestPrefabs.Tap(slot.StoreButton));
				WaitForStep(typeof(TutorialStep_WaitForAssaultBuy), "LID_TUT_BUY_ASSAULT");
				TutorialElement buy = Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.SCBuy);
				Assert.True(IsPointedAt(buy));
				TestPrefabs.Tap(buy.gameObject);

				// Back on the landing screen, the assault rifle is the player's; the campaign button opens the map on
				// the second mission's briefing, whose Play starts it.
				WaitForStep(typeof(TutorialStep_BackFromStore), "LID_TUT_BACK_HOME");
				TestPrefabs.Open<LandingScreen>(menu.TopBoard.OnBackTapped);
				WaitForStep(typeof(TutorialStep_After_Mission_001_Finish), "LID_TUT_TO_CAMPAIGN");
				Assert.Contains(PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference), Env.play.rules.gameState.Inventory.GetEquippedWeaponIds());
				TestPrefabs.Open<PVECampaignScreen>(() => TestPrefabs.Tap(GameObject.Find("7. ButtonCampaign")));
				WaitForStep(typeof(TutorialStep_Mission_002), "LID_TUT_PLAY_MISSION");
				PlayFromBriefing(menu, Mission2Rooms);
				Assert.Equal("Mission_2", PrototypeGame.Mission.Ref.id);
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_ChangeCoverRight02), 30);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AfterTheThirdMissionTheTutorialLeadsFromTheNextBriefingToTheAssaultRiflesUpgradeAndBackToTheMission()
		{
			try
			{
				// The next mission's briefing shows the assault rifle, whose upgrade button the tutorial points at.
				Saved(Step.After_Mission_001_WithAssault, Step.After_Mission_003);
				MissionsTests.MissionsDone("Mission_1", "Mission_2", "Mission_3");
				ScreensManager menu = Menu();
				WaitForStep(typeof(TutorialStep_WaitForWeaponUpgradeScreen), null);
				PVECampaignScreen map = MissionsTests.CampaignShown();
				CampaignScreenSidePanelBriefing briefing = MissionsTests.TapNode<CampaignScreenSidePanelBriefing>(map, "Mission_4");
				WeaponPlate assault = briefing.GetComponentsInChildren<WeaponPlate>().Single(plate => plate.Ref.id == PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference));
				Assert.True(IsPointedAt(assault.UpgradeButton.transform));
				UpgradesScreen upgrades = TestPrefabs.Open<UpgradesScreen>(() => TestPrefabs.Tap(assault.UpgradeButton));

				// Its upgrade is selected and bought as the base's is; the top board's back leads to the map.
				WaitForStep(typeof(TutorialStep_TapWeaponStat), "LID_TUT_SELECT_UPGRADE");
				TestPrefabs.Tap(upgrades.GetPlateForUpgradeId(PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference)).gameObject);
				WaitForStep(typeof(TutorialStep_WaitForUpgradeBuy), "LID_TUT_BUY_UPGRADE");
				TestPrefabs.Tap(Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.UpgradeBuy).GetComponentInChildren<StoreBuyButton>().gameObject);
				WaitForStep(typeof(TutorialStep_BackFromWeaponUpgrade), "LID_TUT_BACK_TO_CAMPAIGN");
				TestPrefabs.Open<PVECampaignScreen>(menu.TopBoard.OnBackTapped);
				WaitForStep(typeof(TutorialStep_Mission_004), "LID_TUT_PLAY_MISSION");
				Assert.True(Env.play.rules.IsUpgradePurchaised(PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference), PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference)));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheTutorialsSupplyStepTakesTheLandingScreensCollectTapAndLeadsOnToTheBase()
		{
			try
			{
				Saved(Step.Collect);
				Menu();
				WaitForStep(typeof(TutorialStep_Collect_WaitForButton), "LID_TUT_COLLECT_SUPPLY");
				TutorialElement collect = Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.Collect);
				Assert.True(IsPointedAt(collect));
				TestPrefabs.Tap(collect.gameObject);
				WaitForStep(typeof(TutorialStep_Base_WaitForBaseCategoryScreen), "LID_TUT_OPEN_BASE");
				Assert.True(IsPointedAt(GameObject.Find("3. ButtonBaseManagment").transform));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheTutorialsBaseStepsLeadThroughTheBaseToItsUpgradesPointedBuyAndBackToTheLandingScreen()
		{
			try
			{
				Saved(Step.Base);
				ScreensManager menu = Menu();
				WaitForStep(typeof(TutorialStep_Base_WaitForBaseCategoryScreen), "LID_TUT_OPEN_BASE");
				BaseCategoriesScreen categories = TestPrefabs.Open<BaseCategoriesScreen>(() => TestPrefabs.Tap(GameObject.Find("3. ButtonBaseManagment")));
				WaitForStep(typeof(TutorialStep_Base_WaitForUpgradeScreen), "LID_TUT_OPEN_BASE_UPGRADES");
				Assert.True(IsPointedAt(categories.BasePlate));
				UpgradesScreen upgrades = TestPrefabs.Open<UpgradesScreen>(() => TestPrefabs.Tap(categories.BasePlate.gameObject));

				// The tutorial's upgrade is selected from its plate, then bought from the pointed buy button.
				WaitForStep(typeof(TutorialStep_Base_TapStat), "LID_TUT_SELECT_UPGRADE");
				TreeNodePlate plate = upgrades.GetPlateForUpgradeId(PlayRulesTutorial.GetBaseUpgrade(Env.play.reference));
				Assert.True(IsPointedAt(plate));
				TestPrefabs.Tap(plate.gameObject);
				WaitForStep(typeof(TutorialStep_Base_WaitForUpgradeBuy), "LID_TUT_BUY_UPGRADE");
				TutorialElement buy = Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.UpgradeBuy);
				Assert.True(IsPointedAt(buy));
				TestPrefabs.Tap(buy.GetComponentInChildren<StoreBuyButton>().gameObject);
				TestGame.RunUntil(() => menu.GetCurrentScreen() is LandingScreen, 60);
				WaitForStep(typeof(TutorialStep_PVP_WaitForLanding), "LID_TUT_OPEN_PVP");
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheTutorialsPvPStepsLeadThroughThePointedFindAndAttackToTheDuelWhoseWinEndsTheTutorial()
		{
			try
			{
				// The duel's room allows assault and heavy weapons: the tutorial has given the assault rifle.
				Saved(Step.After_Mission_001_WithAssault, Step.PVP);
				Menu();
				WaitForStep(typeof(TutorialStep_PVP_WaitForLanding), "LID_TUT_OPEN_PVP");
				TestPrefabs.Open<PVPLandingScreen>(() => TestPrefabs.Tap(GameObject.Find("5. ButtonPVP")));
				WaitForStep(typeof(TutorialStep_PVP_WaitForMatch), "LID_TUT_FIND_OPPONENT");
				TutorialElement find = Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.PVPFind);
				Assert.True(IsPointedAt(find));
				TestPrefabs.Open<PVPMatchupScreen>(() => TestPrefabs.Tap(find.gameObject));
				WaitForStep(typeof(TutorialStep_PVP_WaitForAttack), "LID_TUT_ATTACK");
				TutorialElement attack = Env.tutorial.hud.Elements.GetFirst(TutorialElements.ItemType.PVPAttack);
				Assert.True(IsPointedAt(attack));
				GameplayTests.PlayMission(() => TestPrefabs.Tap(attack.gameObject), MissionsTests.OneEnemy(MissionsTests.PvpBoss));
				Assert.True(PrototypeGame.Mission.IsPVP);
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_PVP_WaitForMissionFinish), 30);

				// The duel won, the menu comes back on the landing screen and the tutorial ends.
				MissionsTests.ShootTheBoss(GameplayTests.Enemies[0]);
				MissionsTests.ContinueFromDuelResult<ResultPVPDialog>("ButtonContinue", true);
				TestPrefabs.Open<LandingScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));
				TestGame.RunUntil(() => Env.tutorial == null, 60);
				Assert.False(Env.play.rules.gameState.TutorialData.InProgress());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The game on the saved steps (the last is the one it goes on from).
		/// </summary>
		static void Saved(params Step[] steps)
		{
			TestGame.Boot();
			foreach (Step step in steps)
				PlayTutorial.SetStep(Env.play.rules, step);
			Env.tutorial.Restart();
		}

		/// <summary>
		/// The menu scene (and the level HUD's tutorial HUD for the missions), open on the screen that the step leads to.
		/// </summary>
		static ScreensManager Menu()
		{
			TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu, TestPrefabs.TutorialHUDPath, TestPrefabs.TutorialHUD);
			TestPrefabs.Open<BaseScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));
			return ScreensManager.Instance;
		}

		/// <summary>
		/// Runs until the step runs and shows its message (the string's id; null: none) on the tutorial HUD of the
		/// screen on show (or the level's), then the frames that the tutorial's plates and buy buttons wait before they take a tap.
		/// </summary>
		static void WaitForStep(Type step, string messageId)
		{
			TestGame.RunUntil(() => Env.tutorial.CurrentStepType == step, 30);
			for (int frame = 0; frame < 5; frame++)
				EngineHost.RunFrame();
			if (ScreensManager.Exists())
				Assert.Same(ScreensManager.Instance.GetCurrentScreen().TutorialHUD, Env.tutorial.hud);
			GUIMessage shown = Env.tutorial.hud.Message;
			Assert.Equal(messageId == null ? null : Strings.GetString(messageId), shown.gameObject.activeSelf ? shown.Label.currentText : null);
		}

		/// <summary>
		/// The button (a widget of it) blinks and the arrow points at it.
		/// </summary>
		static bool IsPointedAt(Component button)
		{
			return button.GetComponentInChildren<Zenmetor.UIAnimation.UIAnimationAlpha>() != null && TutorialArrow.Instance.gameObject.activeSelf;
		}

		#endregion

		#region Main tutorial's missions

		[Fact]
		public void ANewGamesFirstMissionTeachesTheLookTheZoomTheShotAndTheCoverThroughThePlayersInput()
		{
			try
			{
				// Mission_1: two guards on posts ahead; the tutorial opens its briefing.
				TestGame.Boot();
				PlayFromBriefing(Menu(), nodes =>
				{
					GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post1", new Vector3(-1, 0, 8)),
						GameplayTests.Node<EnemyFiringNode>(nodes, "Post2", new Vector3(1, 0, 8)));
				});
				Assert.Equal("Mission_1", PrototypeGame.Mission.Ref.id);

				// The swipe turns the view, the fire button's first tap zooms it in, the next ones shoot.
				PlayerUnit player = GameplayController.PlayerController.Protagonist;
				WaitForStep(typeof(TutorialStep_ShowHands), "LID_TUT_LOOK_AROUND");
				player.aimingBehaviour.lookOrientation = Quaternion.Euler(0, 10, 0) * player.aimingBehaviour.lookOrientation;
				WaitForStep(typeof(TutorialStep_TapFireToZoom), "LID_TUT_TAP_FIRE_TO_ZOOM");
				Press(TutorialElements.ItemType.ZoomButton, MessageInput.Type.Fire);
				WaitForStep(typeof(TutorialStep_TapShootToKill), "LID_TUT_TAP_SHOOT_TO_KILL");
				Assert.True(GameplayController.PlayerController.PlayerCameraController.isZoomed);
				Unit first = GameplayTests.Enemies[0];
				GameplayTests.Kill(first, () => GameplayTests.HeadOf(first));

				// The cover button takes cover and zooms out; the last guard's death ends the mission.
				WaitForStep(typeof(TutorialStep_TapCoverButton), "LID_TUT_TAP_COVER");
				Press(TutorialElements.ItemType.CoverButton, MessageInput.Type.Crouch);
				Assert.False(GameplayController.PlayerController.PlayerCameraController.isZoomed);
				WaitForStep(typeof(TutorialStep_Mission_001_Finish), null);
				KillAll();
				ContinueFromResult();
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_After_Mission_001), 120);
				Assert.Equal(Step.After_Mission_001, Env.play.rules.gameState.TutorialData.GetCurrentStep());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheSecondMissionsStepsLeadThroughItsCoversAndWavesIntoItsSecondRoom()
		{
			try
			{
				Saved(Step.After_Mission_001_WithAssault, Step.Mission_002);
				PlayFromBriefing(Menu(), Mission2Rooms);
				Assert.Equal(new[] { "room_hall", "room_yard" }, Level.Instance.Rooms.Select(room => room.name));

				// The cover on the right, the first wave, the cover ahead, the second wave (a guard 5 s into the room).
				WaitForStep(typeof(TutorialStep_ChangeCoverRight02), "LID_TUT_CHANGE_COVER_RIGHT");
				Assert.Equal("Right", MissionsTests.Move(MessageInput.Type.Right).name);
				WaitForStep(typeof(TutorialStep_Mission02KillWave1), "LID_TUT_KILL_ALL");
				KillAll();
				WaitForStep(typeof(TutorialStep_ChangeCoverForward02), "LID_TUT_CHANGE_COVER_FORWARD");
				Assert.Equal("Cover", MissionsTests.Move(MessageInput.Type.Forward).name);
				WaitForStep(typeof(TutorialStep_Mission02KillWave2), "LID_TUT_KILL_ALL");
				TestGame.RunUntil(() => GameplayTests.Enemies.Count > 0, 600);
				KillAll();

				// On to the finish and through the door into the yard, whose guard's death ends the mission.
				WaitForStep(typeof(TutorialStep_ChangeCoverForward03), "LID_TUT_CHANGE_COVER_FORWARD");
				Assert.Equal(PlayerNode.NodeType.Finish, MissionsTests.Move(MessageInput.Type.Forward).Type);
				WaitForStep(typeof(TutorialStep_Mission02RoomChanged), "LID_TUT_GO_TO_NEXT_ROOM");
				Assert.True(MissionsTests.Move(MessageInput.Type.Forward).IsDoorNode);
				MissionsTests.Move(MessageInput.Type.Forward);
				WaitForStep(typeof(TutorialStep_Mission_002_Finish), null);
				Assert.Equal("room_yard", GameplayController.CurrentRoom.name);
				KillAll();
				ContinueFromResult();
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_After_Mission_002), 120);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheFourthMissionsStepsTeachTheKnifeOnTwoGuardsAndThePlantedBombEndsIt()
		{
			try
			{
				// Mission_4 offers the knife, of which a new player has two; its hall has two guards and the bomb ahead.
				Saved(Step.After_Mission_001_WithAssault, Step.Mission_004);
				MissionsTests.MissionsDone("Mission_1", "Mission_2", "Mission_3");
				long knives = Env.play.rules.gameState.Inventory.GetCountableItemCount("knife");
				PlayerNode bombNode = null;
				PlayFromBriefing(Menu(), nodes =>
				{
					bombNode = GameplayTests.BombNode(nodes, "BombNode", new Vector3(0, 0, 5));
					UnitNode.Connect(nodes.transform.Find("Start").GetComponent<PlayerNode>(), bombNode);
					GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post1", new Vector3(-2, 0, 10)),
						GameplayTests.Node<EnemyFiringNode>(nodes, "Post2", new Vector3(2, 0, 10)));
				});
				Assert.Contains(CountableItemType.knife, GameplayController.CurrentRoom.GetAvailableConsumables());

				// The knife button, then the knife thrown at a guard kills him, twice.
				for (int kill = 0; kill < 2; kill++)
				{
					WaitForStep(kill == 0 ? typeof(TutorialStep_Mission_004_TapKnifeButton1) : typeof(TutorialStep_Mission_004_TapKnifeButton2), "LID_TUT_TAP_KNIFE");
					Unit guard = GameplayTests.Enemies[0];
					ThrowAt(TutorialElements.ItemType.KnifeButton, CountableItemType.knife, guard);
					WaitForStep(kill == 0 ? typeof(TutorialStep_Mission_004_KillWithKnife1) : typeof(TutorialStep_Mission_004_KillWithKnife2), "LID_TUT_KILL_WITH_KNIFE");
					TestGame.RunUntil(() => guard.destructible.isDestructed, 120);
				}

				// Forward to the bomb's node, whose mark the player taps: the bomb planted wins the mission.
				WaitForStep(typeof(TutorialStep_Mission_004_ChangeCoverForward), "LID_TUT_CHANGE_COVER_FORWARD");
				Assert.Same(bombNode, MissionsTests.Move(MessageInput.Type.Forward));
				WaitForStep(typeof(TutorialStep_Mission_004_PlantBomb), "LID_TUT_PLANT_BOMB");
				Vector3 onMark = Camera.main.WorldToScreenPoint(bombNode.GetComponentInChildren<Bomb>().transform.position);
				GameMessenger.Get<MessageTouch>().Send(MessageTouch.Type.Clicked, new Vector2(onMark.x, onMark.y));
				WaitForStep(typeof(TutorialStep_Mission_004_Finish), null);
				ContinueFromResult();
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_Wait_For_Mission_005), 120);
				Assert.Equal(knives, Env.play.rules.gameState.Inventory.GetCountableItemCount("knife"));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheFifthMissionsStepsWaitForItsSecondWaveAndTeachTheRocketBeforeItsBoss()
		{
			try
			{
				// Mission_5's yard offers the LAW rocket, which a new player has: a guard, then the second wave's 5 s in.
				Saved(Step.After_Mission_001_WithAssault, Step.Mission_005);
				MissionsTests.MissionsDone("Mission_1", "Mission_2", "Mission_3", "Mission_4");
				Assert.Equal(1, Env.play.rules.gameState.Inventory.GetCountableItemCount("law_rocket"));
				PlayFromBriefing(Menu(), nodes =>
				{
					if (nodes.name == "m05a")
					{
						GameplayTests.Spawn(nodes, "guard_assault_l2", GameplayTests.Node<EnemyFiringNode>(nodes, "Post1", new Vector3(0, 0, 10)));
						GameplayTests.Spawn(nodes, "guard_assault_l2", GameplayTests.Node<EnemyFiringNode>(nodes, "Post2", new Vector3(0, 0, 20))).delayAfterStart = 5f;
						MissionsTests.Finish(nodes, nodes.transform.Find("Start").GetComponent<PlayerNode>(), new Vector3(0, 0, 8), new Vector3(0, 0, 9));
					}
					else
					{
						MissionsTests.ConnectionPoint(nodes, RoomConnectionPoint.PointType.Enter, new Vector3(0, 0, -2));
						GameplayTests.Spawn(nodes, "boss_assault_lvl5", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8)));
					}
				});
				Assert.Contains(CountableItemType.law_rocket, GameplayController.CurrentRoom.GetAvailableConsumables());

				// The first wave fought alone, the next comes: the rocket button, and the rocket fired at it.
				WaitForStep(typeof(TutorialStep_Mission_005_WaitForSecondWave), null);
				KillAll();
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_Mission_005_ChooseRocket), 600);
				WaitForStep(typeof(TutorialStep_Mission_005_ChooseRocket), "LID_TUT_CHOOSE_ROCKET");
				Unit guard = GameplayTests.Enemies.Single();
				ThrowAt(TutorialElements.ItemType.RocketButton, CountableItemType.law_rocket, guard);
				WaitForStep(typeof(TutorialStep_Mission_005_Finish), null);
				TestGame.RunUntil(() => guard.destructible.isDestructed, 120);

				// Through the door to the roof, whose boss's death ends the mission.
				MissionsTests.Move(MessageInput.Type.Forward);
				MissionsTests.Move(MessageInput.Type.Forward);
				MissionsTests.Move(MessageInput.Type.Forward);
				MissionsTests.ShootTheBoss(GameplayTests.Enemies.Single());
				ContinueFromResult();
				// The boss's reward reaches level 2, whose dialog comes next.
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpDialog>() != null, 5);
				TestPrefabs.Tap(UnityEngine.Object.FindObjectOfType<LevelUpDialog>().transform.Find("ButtonContinue").gameObject);
				TestGame.RunUntil(() => Env.tutorial.CurrentStepType == typeof(TutorialStep_Until_After_Mission_006), 120);

				// The menu comes back on the map, whose reorganisation turns to chapter 2 to show Mission_6's node appearing,
				// the mission that the step waits for.
				Utils.LoadAndInstantiate(TestPrefabs.MenuPath);
				TestGame.RunUntil(() => ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen().GetComponentsInChildren<MissionNodePlate>()
					.Any(node => node.Chapter.id == "chapter_2" && node.CurrentMission != null && node.CurrentMission.id == "Mission_6"), 300);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The level HUD's throwable button: its tap takes the weapon in hand, and once it is ready the tap on the
		/// enemy throws it at him.
		/// </summary>
		static void ThrowAt(TutorialElements.ItemType button, CountableItemType weapon, Unit target)
		{
			TestPrefabs.Tap(Env.tutorial.hud.Elements.GetFirst(button).gameObject);
			GameplayTests.ThrowAt(weapon, target);
		}

		/// <summary>
		/// Mission_2's rooms: the hall (m02a) with a cover right of the start, one ahead of that and the finish ahead
		/// of it before the exit, its first wave's guard and the second wave's 5 s later; the yard (m02b) with a guard.
		/// </summary>
		static void Mission2Rooms(GameObject nodes)
		{
			if (nodes.name == "m02a")
			{
				PlayerNode right = GameplayTests.Node<PlayerNode>(nodes, "Right", new Vector3(3, 0, 0));
				PlayerNode cover = GameplayTests.Node<PlayerNode>(nodes, "Cover", new Vector3(3, 0, 5));
				UnitNode.Connect(nodes.transform.Find("Start").GetComponent<PlayerNode>(), right);
				UnitNode.Connect(right, cover);
				MissionsTests.Finish(nodes, cover, new Vector3(3, 0, 10), new Vector3(3, 0, 12));
				GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post1", new Vector3(0, 0, 20)));
				GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post2", new Vector3(6, 0, 20))).delayAfterStart = 5f;
			}
			else
			{
				MissionsTests.ConnectionPoint(nodes, RoomConnectionPoint.PointType.Enter, new Vector3(0, 0, -2));
				GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8)));
			}
		}

		/// <summary>
		/// Shoots the room's enemies in the head, one after another.
		/// </summary>
		static void KillAll()
		{
			foreach (Unit enemy in GameplayTests.Enemies.ToList())
				GameplayTests.Kill(enemy, () => GameplayTests.HeadOf(enemy));
		}

		/// <summary>
		/// The tutorial's mission from the menu: the step opens its briefing, whose Play (once the map's blocker is off:
		/// the briefing in place and the map stopped) starts it in rooms of the given nodes, with the level HUD's tutorial
		/// HUD and the HUD's buttons that the steps point at, each taking its tap.
		/// </summary>
		static void PlayFromBriefing(ScreensManager menu, Action<GameObject> addNodes)
		{
			PVECampaignScreen map = MissionsTests.CampaignShown();
			TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelBriefing>() != null && !map.Blocker.activeSelf, 60);
			GameplayTests.PlayMission(menu.BottomBoard.OnPlayTapped, nodes =>
			{
				if (UnityEngine.Object.FindObjectOfType<TutorialHUD>() == null)
				{
					Utils.LoadAndInstantiate(TestPrefabs.TutorialHUDPath);
					foreach (TutorialElements.ItemType button in new[] { TutorialElements.ItemType.ZoomButton, TutorialElements.ItemType.CoverButton,
						TutorialElements.ItemType.RightButton, TutorialElements.ItemType.ForwardButton, TutorialElements.ItemType.KnifeButton,
						TutorialElements.ItemType.RocketButton, TutorialElements.ItemType.BombButton })
					{
						GameObject hudButton = new GameObject(button.ToString());
						hudButton.AddComponent<TutorialElement>().ItemType = button;
						UIEventListener.Get(hudButton);
					}
				}
				addNodes(nodes);
			});
		}

		/// <summary>
		/// The won mission's result dialog, once shown, and its continue, which leaves the level.
		/// </summary>
		static void ContinueFromResult()
		{
			TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultPVEDialog>() != null, 600);
			TestPrefabs.Tap(UnityEngine.Object.FindObjectOfType<ResultPVEDialog>().transform.Find("ButtonContinue").gameObject);
		}

		/// <summary>
		/// The level HUD's button: its tap, which sends its input as the HUD does.
		/// </summary>
		static void Press(TutorialElements.ItemType button, MessageInput.Type input)
		{
			TestPrefabs.Tap(Env.tutorial.hud.Elements.GetFirst(button).gameObject);
			GameMessenger.Get<MessageInput>().Send(input, true);
			GameMessenger.Get<MessageInput>().Send(input, false);
			EngineHost.RunFrame();
		}

		#endregion

		#region Contextual tutorial

		[Fact]
		public void InAMissionAtLowHealthUnderFireTheMedkitHintsFreeMedkitUsedThroughTheMedkitButtonHealsThePlayerAndIsDoneForGood()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				var inventory = Env.play.rules.gameState.Inventory;
				long medkits = inventory.GetCountableItemCount("medkit");
				GUIMessage message = PlayWithTheTutorialHUD("Mission_6", 2);
				PlayerUnit player = GameplayController.PlayerController.Protagonist;

				// The guards, alerted, shoot the player below 30% of its health: the hint hands out a medkit.
				GameplayTests.Enemies[0].destructible.ReceiveDamage(null, new Zenmetor.Destructible.DamageDescription(1f), null);
				TestGame.RunUntil(() => Env.contextualTutorial.GetActiveTutorial() != null, 6000);
				Assert.IsType<ContextualTutorialStep_Medkit>(Env.contextualTutorial.GetActiveTutorial());
				float health = player.destructible.hp;
				Assert.InRange(health, 1f, player.destructible.maxHP * 0.3f);
				Assert.Equal(medkits + 1, inventory.GetCountableItemCount("medkit"));
				Assert.Equal(Strings.GetString("LID_CT_USE_MEDKIT"), message.gameObject.activeSelf ? message.Label.currentText : null);

				// The medkit button uses it: 50 health back, and the hint is gone for good.
				GameplayController.PlayerController.UseMedkit();
				Assert.Equal(health + 50f, player.destructible.hp);
				Assert.Equal(medkits, inventory.GetCountableItemCount("medkit"));
				Assert.Null(Env.contextualTutorial.GetActiveTutorial());
				Assert.False(message.gameObject.activeSelf);
				Assert.True(new ContextualTutorialStep_Medkit().WasShown);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void InAMissionTheGrenadeHintShowsInARoomOfThreeEnemiesThatOffersTheStickyGrenadeAndIsDoneOnceItsGrenadeIsThrown()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				var inventory = Env.play.rules.gameState.Inventory;
				long grenades = inventory.GetCountableItemCount("sticky_grenade");
				GUIMessage message = PlayWithTheTutorialHUD("Mission_7", 3);

				TestGame.RunUntil(() => Env.contextualTutorial.GetActiveTutorial() != null, 60);
				Assert.IsType<ContextualTutorialStep_Grenade>(Env.contextualTutorial.GetActiveTutorial());
				Assert.Equal(grenades + 1, inventory.GetCountableItemCount("sticky_grenade"));
				Assert.Equal(Strings.GetString("LID_CT_USE_GRENADE"), message.gameObject.activeSelf ? message.Label.currentText : null);

				// The grenade button throws it.
				GameplayTests.ThrowAt(CountableItemType.sticky_grenade, GameplayTests.Enemies[0]);
				Assert.Equal(grenades, inventory.GetCountableItemCount("sticky_grenade"));
				Assert.Null(Env.contextualTutorial.GetActiveTutorial());
				Assert.False(message.gameObject.activeSelf);
				Assert.True(new ContextualTutorialStep_Grenade().WasShown);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The mission, with the given number of guards 8 m ahead and as many free posts behind them (a guard at war
		/// goes to another post before it shoots; the level 2 guard always fights as a normal one, whose shooting sessions
		/// the level 1's other behaviour lacks), and the level HUD's tutorial HUD, whose message the hints show.
		/// </summary>
		static GUIMessage PlayWithTheTutorialHUD(string missionId, int guards)
		{
			GameplayTests.PlayMission(MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(missionId)), nodes =>
			{
				GameplayTests.Spawn(nodes, "guard_assault_l2", Enumerable.Range(0, guards)
					.Select(i => GameplayTests.Node<EnemyFiringNode>(nodes, "Post" + i, new Vector3(3 * i, 0, 8))).ToArray());
				for (int i = 0; i < guards; i++)
					GameplayTests.Node<EnemyFiringNode>(nodes, "Free" + i, new Vector3(3 * i, 0, 12));
			});
			TestPrefabs.Use(TestPrefabs.TutorialHUDPath, TestPrefabs.TutorialHUD);
			return Utils.LoadAndInstantiate(TestPrefabs.TutorialHUDPath).GetComponent<TutorialHUD>().Message;
		}

		#endregion
	}
}
