using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Gameplay;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SupportDrone;
using Zenmetor.GameplayUtils;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Game.Tests
{
	/// <summary>
	/// Campaign missions, PvP duels and the endless mode, offline, through Env.play and the commands the
	/// screens send (a campaign mission and a walled-garden duel through the screens themselves). A mission is
	/// played from its start (PrototypeGame.Start, as the screen that starts it) in a level its loader loads
	/// (GameplayTests.PlayMission), to its finish and result.
	/// </summary>
	public class MissionsTests
	{
		static PlayRules Rules
		{
			get { return Env.play.rules; }
		}

		static GameState State
		{
			get { return Env.play.rules.gameState; }
		}

		/// <summary>
		/// Boots the offline game. As during a mission, the netflow hands a listener's exception on
		/// (to the engine's ExceptionCount) instead of showing it as a network error.
		/// </summary>
		static void Boot()
		{
			TestGame.Boot();
			Env.netflow.DisableExceptionsHandling();
		}

		/// <summary>
		/// Boots as Boot does, with the main tutorial skipped, for a test that goes through the menu (the
		/// tutorial would lead it).
		/// </summary>
		static void BootForTheMenu()
		{
			TestPrefabs.BootWithoutTutorial(null);
			Env.netflow.DisableExceptionsHandling();
		}

		/// <summary>
		/// The missions are behind the player, and so is the support drone tutorial that follows the third.
		/// </summary>
		internal static void MissionsDone(params string[] missions)
		{
			foreach (string done in missions)
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(done));
			State.SupportDroneTutorialCompleted = true;
			Env.UpdateSupportDroneTutorialService();
		}

		/// <summary>
		/// The campaign map as the player opens it: the menu (on the landing screen), then the bottom
		/// board's campaign button.
		/// </summary>
		internal static PVECampaignScreen OpenCampaign()
		{
			TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
			TestPrefabs.OpenMenu<LandingScreen>().BottomBoard.OnCampaignTapped();
			return CampaignShown();
		}

		/// <summary>
		/// Runs frames until the menu shows the campaign map, its nodes laid out and taking taps.
		/// </summary>
		internal static PVECampaignScreen CampaignShown()
		{
			TestGame.RunUntil(() => ScreensManager.Exists() && ScreensManager.Instance.IsSwitchEnabled && ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen
				&& !((PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen()).IsReorganizing, 300);
			return (PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen();
		}

		/// <summary>
		/// The missions of the map's nodes that are shown, by id.
		/// </summary>
		static string[] Nodes(PVECampaignScreen map)
		{
			return map.GetComponentsInChildren<MissionNodePlate>().Select(node => node.CurrentMission.id).OrderBy(id => id, StringComparer.Ordinal).ToArray();
		}

		/// <summary>
		/// The map's node that shows the mission.
		/// </summary>
		static MissionNodePlate Node(PVECampaignScreen map, string missionId)
		{
			return map.GetComponentsInChildren<MissionNodePlate>().Single(node => node.CurrentMission.id == missionId);
		}

		/// <summary>
		/// The player's tap on the mission's node; returns the side panel that it opens, once in place.
		/// </summary>
		internal static T TapNode<T>(PVECampaignScreen map, string missionId) where T : CampaignScreenSidePanel
		{
			TestPrefabs.Tap(Node(map, missionId).gameObject);
			TestGame.RunUntil(() => map.GetComponentInChildren<T>() != null && !map.GetComponentInChildren<T>().IsAnimating(), 60);
			return map.GetComponentInChildren<T>();
		}

		/// <summary>
		/// The unit that a duel room's spawn names: the PvP boss, whose minds the mission's boss data
		/// chooses.
		/// </summary>
		internal const string PvpBoss = "sniper_boss_pvp_1";

		/// <summary>
		/// A room with one enemy of the type on a post 8 m ahead.
		/// </summary>
		internal static Action<GameObject> OneEnemy(string enemyType)
		{
			return nodes => GameplayTests.Spawn(nodes, enemyType, GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8)));
		}

		/// <summary>
		/// Plays the mission that the screen's start starts in a room with one enemy of the type on a
		/// post 8 m ahead, as play does.
		/// </summary>
		static void Play(Action start, string enemyType, Action<Unit> play)
		{
			Play(start, OneEnemy(enemyType), () => play(GameplayTests.Enemies[0]));
		}

		/// <summary>
		/// The same, in rooms of the given nodes.
		/// </summary>
		static void Play(Action start, Action<GameObject> addNodes, Action play)
		{
			GameplayTests.PlayMission(start, addNodes);
			Assert.True(Env.flags.Has(EnvFlags.GameplayRunning));
			play();
		}

		/// <summary>
		/// Plays the mission from its start (a guard in its room; a walled-garden duel's, the PvP
		/// boss); returns the offline server's answer to finishMission.
		/// </summary>
		static Cmd_finishMission.Response PlayMission(MissionDescriptor mission, Action<Unit> play)
		{
			return PlayMission(mission, OneEnemy(mission.IsPVP ? PvpBoss : "guard_assault_l1"), () => play(GameplayTests.Enemies[0]));
		}

		/// <summary>
		/// Plays the mission from its start in rooms of the given nodes, as play does; returns the
		/// offline server's answer to finishMission.
		/// </summary>
		static Cmd_finishMission.Response PlayMission(MissionDescriptor mission, Action<GameObject> addNodes, Action play)
		{
			return PlayMission(() =>
			{
				PrototypeGame.Mission = mission;
				PrototypeGame.Start();
			}, addNodes, play);
		}

		/// <summary>
		/// The same, for the mission that the screen's start starts (it sets PrototypeGame.Mission and calls
		/// PrototypeGame.Start).
		/// </summary>
		static Cmd_finishMission.Response PlayMission(Action start, Action<GameObject> addNodes, Action play)
		{
			Cmd_finishMission.Response answer = null;
			Action<BaseResponse> listener = response => { if (response is Cmd_finishMission.Response) answer = (Cmd_finishMission.Response)response; };
			Env.netflow.cmdResponseReceived += listener;
			try
			{
				Play(start, addNodes, () =>
				{
					// The start went to the server: the mission is active.
					Assert.Equal(PrototypeGame.Mission.Ref.id, State.ActiveMissionID);
					play();
				});
				TestGame.RunUntil(() => answer != null && State.ActiveMissionID == null, 900);
			}
			finally
			{
				Env.netflow.cmdResponseReceived -= listener;
			}
			return answer;
		}

		/// <summary>
		/// Shoots the boss in the body (its head takes no headshots) until it dies.
		/// </summary>
		internal static void ShootTheBoss(Unit boss)
		{
			Assert.True(boss.IsBoss);
			GameplayTests.Kill(boss, () => boss.aimPoint);
		}

		/// <summary>
		/// The duel's result dialog (a challenge's has its own), once the finish has shown it, shows the
		/// win or the loss; its continue button leaves the level.
		/// </summary>
		internal static void ContinueFromDuelResult<T>(string continueButton, bool win) where T : ModalDialogContent
		{
			TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 120);
			Transform dialog = UnityEngine.Object.FindObjectOfType<T>().transform;
			Assert.Equal(win, dialog.Find("WinTitle").gameObject.activeSelf);
			dialog.Find(continueButton).GetComponent<UIEventTrigger>().OnClick();
			AssertBackInMenu();
		}

		static void ShootInTheHead(Unit guard)
		{
			GameplayTests.Kill(guard, () => GameplayTests.HeadOf(guard));
		}

		/// <summary>
		/// The pause menu's forfeit, confirmed: it sends the exit input.
		/// </summary>
		static void Forfeit(Unit guard)
		{
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
		}

		static MissionDescriptor Campaign(string missionId)
		{
			return MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(missionId));
		}

		/// <summary>
		/// The mission's result dialog, once the finish has shown it.
		/// </summary>
		static ResultPVEDialog ResultDialog()
		{
			TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultPVEDialog>() != null, 120);
			return UnityEngine.Object.FindObjectOfType<ResultPVEDialog>();
		}

		/// <summary>
		/// The game is back in the menu scene, out of gameplay and with time running.
		/// </summary>
		static void AssertBackInMenu()
		{
			TestGame.RunUntil(() => Application.loadedLevelName == Env.props.SKU.Runtime.MENU_SceneName, 120);
			Assert.False(GameplayController.Present);
			Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(PrototypeGame.Mission);
		}

		static int Experience()
		{
			return Rules.GetPlayerExpNew(Rules.GetPlayerLevel(), Rules.GetPlayerLevelPercent());
		}

		static Dictionary<string, long> Counts(IEnumerable<string> storeItemIds)
		{
			Dictionary<string, long> counts = new Dictionary<string, long>();
			foreach (string id in storeItemIds)
			{
				string itemId = Env.play.reference.Get<StoreItemRef>(id).item.id;
				counts[itemId] = State.Inventory.GetCountableItemCount(itemId);
			}
			return counts;
		}

		/// <summary>The PvP panel's find: the next walled-garden bot, found for the PvP find price.</summary>
		static OpponentStatsPVP FindWalledGardenOpponent()
		{
			OpponentStatsPVP opponent = null;
			Env.play.TryToFindOpponent(
				(currency, price, withConversion) => Env.play.FindWGOpponent(currency, price, withConversion, found => opponent = found),
				() => { throw new InvalidOperationException("not enough money"); });
			TestGame.RunUntil(() => opponent != null, 5);
			return opponent;
		}

		/// <summary>
		/// The assault rifle besides the first sniper, added as the store adds it and equipped, as the
		/// tutorial leaves the player.
		/// </summary>
		internal static void TakeTheAssaultRifle()
		{
			Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_w_assault_01"), false, false, EventSource.Store);
			Rules.EquipWeapon("w_assault_01");
		}

		#region Campaign

		[Fact]
		public void AChapterOneMissionStartedFromItsNodeOnTheMapAndWonByShootingItsGuardGivesTheRewardAndDropAndTheMapShowsTheNext()
		{
			BootForTheMenu();
			try
			{
				Assert.True(Rules.IsMissionLocked("Mission_2", State.PlayerData.CompletedMissions_02));
				long sc = State.Inventory.SoftCurrency;
				int xp = Experience();
				int energy = State.PlayerData.EnergyBars;
				Dictionary<string, long> before = Counts(new[] { "si_medkit", "si_sticky_grenade", "si_part_drone_01" });

				// The map, opened from the bottom board, shows the first mission and the endless one; the
				// first one's node opens its briefing, with the win's 40 xp and 150 sc, and the briefing's
				// Play (the bottom board's play button) starts it.
				PVECampaignScreen map = OpenCampaign();
				Assert.Equal(new[] { "Mission_1", "m_endless_1" }, Nodes(map));
				CampaignScreenSidePanelBriefing briefing = TapNode<CampaignScreenSidePanelBriefing>(map, "Mission_1");
				Assert.Equal("First contact", briefing.MissionDescriptionTitleRegular.nonLocalizedText);
				Assert.Equal(new[] { "40", "150" }, briefing.GetComponentsInChildren<RewardPlate>().Select(plate => plate.rewardAmountLabel.nonLocalizedText));
				Cmd_finishMission.Response answer = PlayMission(ScreensManager.Instance.BottomBoard.OnPlayTapped, OneEnemy("guard_assault_l1"),
					() => ShootInTheHead(GameplayTests.Enemies[0]));

				// The offline server gives the mission's win reward and a drop of its drop group.
				Assert.True(answer.win);
				Assert.Equal("reward_m_ch1_win", answer.rewardId);
				Assert.Equal(sc + 150, State.Inventory.SoftCurrency);
				Assert.Equal(xp + 40, Experience());
				foreach (string dropped in answer.dropped_store_items)
				{
					StoreItemRef item = Env.play.reference.Get<StoreItemRef>(dropped);
					Assert.Equal(before[item.item.id] + item.amount, State.Inventory.GetCountableItemCount(item.item.id));
				}

				// Completed; the next mission opens, the one after stays locked; a campaign mission
				// costs no energy.
				Assert.True(Rules.IsMissionCompleted("Mission_1"));
				Assert.False(Rules.IsMissionLocked("Mission_2", State.PlayerData.CompletedMissions_02));
				Assert.True(Rules.IsMissionLocked("Mission_3", State.PlayerData.CompletedMissions_02));
				Assert.Equal(energy, State.PlayerData.EnergyBars);
				Assert.Equal("Mission_1", State.LastPlayedMissionID);
				Assert.Null(State.ActiveMissionID);

				// The result dialog shows the win, its reward and the drop; its continue finalizes the
				// mission, which leaves the level for the menu.
				ResultPVEDialog dialog = ResultDialog();
				Assert.True(dialog.WinTitle.activeSelf);
				Assert.False(dialog.LoseTitle.activeSelf);
				Assert.Equal("150", dialog.SoftCurrency.nonLocalizedText);
				Assert.Equal("40", dialog.Experience.nonLocalizedText);
				Assert.Equal(answer.dropped_store_items.Count, dialog.DroppedItems.GetComponentsInChildren<EventRewardConsumableItemPlate>().Length);
				EngineHost.RunFrame();
				Assert.True(GameplayController.Present);
				dialog.transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				AssertBackInMenu();

				// The menu comes back on the map, where the won mission's node gives way to the next one's,
				// which is selected.
				Utils.LoadAndInstantiate(TestPrefabs.MenuPath);
				map = CampaignShown();
				Assert.Equal(new[] { "Mission_2", "m_endless_1" }, Nodes(map));
				Assert.True(Node(map, "Mission_2").Selected);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AfterMissionFourIsWonFromItsNodeTheBossMissionsKeyNodeAppearsOnTheMapAndItsTapOpensItsBriefing()
		{
			BootForTheMenu();
			try
			{
				// Mission_4 from its node, won by planting its bomb: the player reaches the bomb node and taps its mark.
				MissionsDone("Mission_1", "Mission_2", "Mission_3");
				TapNode<CampaignScreenSidePanelBriefing>(OpenCampaign(), "Mission_4");
				PlayerNode bombNode = null;
				Cmd_finishMission.Response answer = PlayMission(ScreensManager.Instance.BottomBoard.OnPlayTapped,
					nodes => bombNode = GameplayTests.BombNode(nodes, "BombNode", new Vector3(0, 0, 8)), () =>
					{
						GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(bombNode);
						Vector3 onMark = Camera.main.WorldToScreenPoint(bombNode.GetComponentInChildren<Bomb>(true).transform.position);
						GameMessenger.Get<MessageTouch>().Send(MessageTouch.Type.Clicked, new Vector2(onMark.x, onMark.y));
					});
				Assert.True(answer.win);
				TestPrefabs.Tap(ResultDialog().transform.Find("ButtonContinue").gameObject);
				AssertBackInMenu();

				// Back on the map, the boss mission's node appears with its key block, which plays and goes; then
				// the map's blocker is off and the node opens its briefing.
				Utils.LoadAndInstantiate(TestPrefabs.MenuPath);
				PVECampaignScreen map = CampaignShown();
				Assert.False(map.Blocker.activeSelf);
				CampaignScreenSidePanelBriefing briefing = TapNode<CampaignScreenSidePanelBriefing>(map, "Mission_5");
				Assert.Equal("The warlord", briefing.MissionDescriptionTitleRegular.nonLocalizedText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AStoreItemLockedByAnEarlyUnlockChapterLinksToThatChapterOnTheMapEachTimeItIsViewed()
		{
			BootForTheMenu();
			try
			{
				// Chapter 2 opens tomorrow, earlier with its early unlock, and the heavy rifle waits for it.
				ChapterRef chapter = Env.play.reference.Get<ChapterRef>("chapter_2");
				chapter.unlock_date_utc = Env.serverTime.UtcNow.AddDays(1);
				StoreItemRef item = Env.play.reference.Get<StoreItemRef>("si_w_heavy_01");
				item.locked_by_chapter = chapter.id;
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				StoreScreen store = TestPrefabs.OpenStore(TestPrefabs.OpenMenu<LandingScreen>(), item.category_id);

				// Viewed a second time, its redirect button still opens the map on the chapter.
				GameObject plate = store.GetComponentsInChildren<BaseItemPlate>().Single(p => p.Item == item).gameObject;
				TestPrefabs.Tap(plate);
				TestPrefabs.Tap(plate);
				var weapon = (StoreScreenContentWeapon)store.GetCurrentStoreScreenContent();
				Assert.True(weapon.RedirectButton.activeSelf);
				TestPrefabs.Tap(weapon.RedirectButton);
				PVECampaignScreen map = CampaignShown();
				Assert.Same(chapter, map.ChapterSelectionPanel.GetComponentInChildren<NGUIControlsLibrary.TabControl>(true).SelectedItem.GetComponent<ChapterSelectionPlate>().Chapter);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AMissionsPossibleDropShowsFromItsBriefingAndItsButtonClosesIt()
		{
			BootForTheMenu();
			try
			{
				// Mission_1's briefing's view-drop button lists its drop group's items (its "none" is no
				// item), the rarer first: the grenade and the drone part (weight 1), then the medkit (2).
				CampaignScreenSidePanelBriefing briefing = TapNode<CampaignScreenSidePanelBriefing>(OpenCampaign(), "Mission_1");
				TestPrefabs.Tap(briefing.ViewDropButton);
				DropDialog dialog = UnityEngine.Object.FindObjectOfType<DropDialog>();
				Assert.Equal("Possible drop", dialog.Title.nonLocalizedText);
				Assert.Equal("OK", dialog.ButtonLabel.nonLocalizedText);
				Assert.Equal(new[] { "Sticky grenade", "Scout drone part", "Medkit" }, dialog.Grid.GetComponentsInChildren<DropItemPlate>().Select(plate => plate.NameLabel.nonLocalizedText));

				TestPrefabs.Tap(dialog.transform.Find("ButtonClaim").gameObject);
				EngineHost.RunFrame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<DropDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AMissionPausedWithTheBackKeyTakesTheMusicOffInThePauseDialogAndItsConfirmedForfeitGivesTheLoseRewardWithoutDropOrCompletion()
		{
			Boot();
			try
			{
				long sc = State.Inventory.SoftCurrency;
				int xp = Experience();

				Cmd_finishMission.Response answer = PlayMission(Campaign("Mission_1"), guard =>
				{
					// The HUD scene's pause handler makes the pause dialog, hidden, beside the HUD's pause
					// button; the back key opens it over the stopped mission, with the mission's objective.
					GameObject hud = new GameObject("HUD");
					hud.AddComponent<PauseHandler>();
					new GameObject("ButtonPause").transform.parent = hud.transform;
					EngineHost.RunFrame();
					Assert.Null(UnityEngine.Object.FindObjectOfType<PauseDialog>());
					Input.PressKey(KeyCode.Escape);
					TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<PauseDialog>() != null, 5);
					PauseDialog pause = UnityEngine.Object.FindObjectOfType<PauseDialog>();
					Assert.Equal(0f, Time.timeScale);
					Assert.Equal("Objective: kill all enemies", pause.ObjectiveLabel.nonLocalizedText);

					// Its music toggle turns the music off, and the setting is kept.
					Assert.True(pause.SettingsSelectors.Music.value);
					TestPrefabs.Tap(pause.SettingsSelectors.Music.gameObject);
					Assert.False(State.gameSettingsData.MusicEnabled);
					Assert.Equal(0f, Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic);

					// Its forfeit asks first; the yes leaves the mission lost.
					TestPrefabs.Tap(pause.ButtonExit);
					StandardDialog confirm = UnityEngine.Object.FindObjectOfType<StandardDialog>();
					Assert.Equal("Quit the mission?", confirm.Title.nonLocalizedText);
					TestPrefabs.Tap(confirm.ButtonYes);
				});

				Assert.False(answer.win);
				Assert.Equal("reward_m_lose", answer.rewardId);
				Assert.Empty(answer.dropped_store_items);
				Assert.Equal(sc + 20, State.Inventory.SoftCurrency);
				Assert.Equal(xp + 5, Experience());
				Assert.False(Rules.IsMissionCompleted("Mission_1"));
				Assert.True(Rules.IsMissionLocked("Mission_2", State.PlayerData.CompletedMissions_02));
				ResultPVEDialog dialog = ResultDialog();
				Assert.True(dialog.LoseTitle.activeSelf);
				Assert.False(dialog.DroppedItems.gameObject.activeSelf);
				dialog.transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				AssertBackInMenu();
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The room's finish, reached from the given node, and its exit beyond it.
		/// </summary>
		internal static void Finish(GameObject nodes, PlayerNode from, Vector3 position, Vector3 exit)
		{
			var finish = GameplayTests.Node<PlayerNode>(nodes, "Finish", position);
			finish.Type = PlayerNode.NodeType.Finish;
			UnitNode.Connect(from, finish);
			ConnectionPoint(nodes, RoomConnectionPoint.PointType.Exit, exit);
		}

		/// <summary>
		/// A door point of the room's node set, where the loader joins it to the room before or after it.
		/// </summary>
		internal static void ConnectionPoint(GameObject nodes, RoomConnectionPoint.PointType type, Vector3 position)
		{
			var point = new GameObject(type.ToString());
			point.transform.parent = nodes.transform;
			point.transform.position = position;
			point.AddComponent<RoomConnectionPoint>().Type = type;
		}

		/// <summary>
		/// The player's swipe (forward, left or right) to the next node that way. The moves between
		/// nodes are the player's animations, and their animator controller is art that doesn't exist
		/// here (the Animator stand-in runs no states), so the test plays their part: the exit from cover
		/// raises its curve that starts the run, the root runs the path to the node, and the arrival
		/// places the protagonist on it (at a door node, the door's curve starts its opening).
		/// </summary>
		internal static PlayerNode Move(MessageInput.Type direction)
		{
			PlayerUnit player = GameplayController.PlayerController.Protagonist;
			GameMessenger.Get<MessageInput>().Send(direction, true);
			GameMessenger.Get<MessageInput>().Send(direction, false);
			var node = (PlayerNode)player.travelingBehaviour.TargetNode;
			Assert.NotSame(player.travelingBehaviour.CurrentNode, node);
			Animator animator = player.animationBehaviour.animator;
			animator.SetFloat("startFindTrajectory", 1f);
			EngineHost.RunFrame();
			animator.SetFloat("startFindTrajectory", 0f);
			TestGame.RunUntil(() => player.transform.position == node.transform.position, 300);
			if (node.IsDoorNode)
				GameMessenger.Get<MessagePlayerStartOpeningDoor>().Send(node);
			player.travelingBehaviour.PlaceOnNode(node);
			return node;
		}

		[Fact]
		public void AMissionsStartStoryDialogPausesTheGameUntilItsButtonClosesIt()
		{
			Boot();
			try
			{
				// Mission_3 starts with the lieutenant's story.
				GameplayTests.PlayMission(Campaign("Mission_3"), nodes =>
					GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8))));
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<StoryDialog>() != null, 60);
				StoryDialog story = UnityEngine.Object.FindObjectOfType<StoryDialog>();
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_STORY_M_CH1_03_TITLE"), story.Title.currentText);
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_STORY_M_CH1_03_TEXT"), story.Text.currentText);
				Assert.Equal(0f, Time.timeScale);

				story.transform.Find("Button").GetComponent<UIButton>().OnClick();
				EngineHost.RunFrame();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<StoryDialog>());
				Assert.Equal(1f, Time.timeScale);
				Assert.True(GameplayController.isGameplayActive);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheChapterOneBossMissionIsPlayedThroughItsTwoRoomsAndWonByItsBossWhichOpensChapterTwoOnTheMap()
		{
			BootForTheMenu();
			try
			{
				MissionsDone("Mission_1", "Mission_2", "Mission_3", "Mission_4");
				long hc = State.Inventory.HardCurrency;
				Assert.True(Rules.IsMissionLocked("Mission_6", State.PlayerData.CompletedMissions_02));

				// Mission_5 is the yard (its node set m05a: a guard, the finish and the exit 12 m ahead),
				// then the roof (m05b: its entrance 2 m behind the start, the boss on a post).
				Cmd_finishMission.Response answer = PlayMission(Campaign("Mission_5"), nodes =>
				{
					if (nodes.name == "m05a")
					{
						GameplayTests.Spawn(nodes, "guard_assault_l2", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8)));
						Finish(nodes, nodes.transform.Find("Start").GetComponent<PlayerNode>(), new Vector3(0, 0, 10), new Vector3(0, 0, 12));
					}
					else
					{
						ConnectionPoint(nodes, RoomConnectionPoint.PointType.Enter, new Vector3(0, 0, -2));
						GameplayTests.Spawn(nodes, "boss_assault_lvl5", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8)));
					}
				}, () =>
				{
					// The loader joined the roof to the yard's exit, where the yard's door stands; the
					// roof waits, inactive, with its own entrance door hidden.
					Room yard = Level.Instance.Rooms[0], roof = Level.Instance.Rooms[1];
					Assert.Equal(new Vector3(0, 0, 14), roof.transform.position);
					AutomatedDoor door = yard.GetComponentsInChildren<AutomatedDoor>()[0];
					Assert.True(roof.GetComponentInChildren<AutomatedDoor>(true).IsStarted);
					Assert.False(roof.gameObject.activeSelf);
					PlayerUnit player = GameplayController.PlayerController.Protagonist;
					Assert.Same(yard, player.roomBehaviour.CurrentRoom);

					// The way out opens once the yard's guard is dead.
					Unit guard = Assert.Single(GameplayTests.Enemies);
					GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Forward, true);
					Assert.Same(player.travelingBehaviour.CurrentNode, player.travelingBehaviour.TargetNode);
					ShootInTheHead(guard);
					Assert.Equal(PlayerNode.NodeType.Finish, Move(MessageInput.Type.Forward).Type);
					Assert.True(Move(MessageInput.Type.Forward).IsDoorNode);
					Assert.True(door.IsOpened);
					Assert.True(yard.ExitDoorOpened);

					// Through the door to the roof's start: the roof comes alive with its boss, and the
					// door closes behind the player.
					Move(MessageInput.Type.Forward);
					Assert.Same(roof, player.roomBehaviour.CurrentRoom);
					Assert.True(roof.gameObject.activeSelf);
					Assert.False(door.IsOpened);
					ShootTheBoss(Assert.Single(GameplayTests.Enemies));
				});

				// The boss's death wins the mission: its reward (5 hc, and 100 xp that reach level 2 and
				// its 5 hc), chapter 1 done and chapter 2 open.
				Assert.True(answer.win);
				Assert.Equal("reward_m_ch1_boss", answer.rewardId);
				Assert.Equal(hc + 5 + 5, State.Inventory.HardCurrency);
				Assert.True(Rules.IsMissionCompleted("Mission_5"));
				Assert.True(Env.play.IsChapterCompleted(Env.play.reference.Get<ChapterRef>("chapter_1")));
				Assert.False(Rules.IsMissionLocked("Mission_6", State.PlayerData.CompletedMissions_02));

				// Back in the menu, the map plays the boss's node away and gives the player control back: chapter 1
				// keeps its endless mission.
				ResultDialog().transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpDialog>() != null, 5);
				UnityEngine.Object.FindObjectOfType<LevelUpDialog>().transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				AssertBackInMenu();
				Assert.Equal(new[] { "m_endless_1" }, Nodes(OpenCampaign()));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheSupportDroneMissionsFirstWinGivesTheDroneAndItsMinigunsAndItsTutorialLeadsFromTheMenuThroughItsTapsToItsEnd()
		{
			BootForTheMenu();
			try
			{
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("Mission_1"));
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("Mission_2"));
				Assert.False(State.Inventory.HasAnySupportDrone());

				// Mission_3 from its node: its story, then its boss shot.
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				TestPrefabs.OpenMenu<LandingScreen>().BottomBoard.OnCampaignTapped();
				TapNode<CampaignScreenSidePanelBriefing>(CampaignShown(), "Mission_3");
				Cmd_finishMission.Response answer = PlayMission(ScreensManager.Instance.BottomBoard.OnPlayTapped,
					nodes => GameplayTests.Spawn(nodes, "boss_assault_lvl5", GameplayTests.Node<EnemyFiringNode>(nodes, "Post", new Vector3(0, 0, 8))), () =>
					{
						TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<StoryDialog>() != null, 60);
						TestPrefabs.Tap(UnityEngine.Object.FindObjectOfType<StoryDialog>().transform.Find("Button").gameObject);
						ShootTheBoss(GameplayTests.Enemies[0]);
					});

				// The first win gives the mission's rewards: the drone and three miniguns, in one stack.
				Assert.True(answer.win);
				Assert.True(State.Inventory.HasSupportDrone("drone_01"));
				SupportDroneWeaponData64 minigun = Assert.Single(State.Inventory.GetSupportDroneWeapons());
				Assert.Equal("dw_minigun_01", minigun.Id);
				Assert.Equal(3, minigun.Count);
				TestPrefabs.Tap(ResultDialog().transform.Find("ButtonContinue").gameObject);
				AssertBackInMenu();

				// Back in the menu, the drone tutorial starts 2 s later; each step shows its message on the tutorial HUD
				// of the screen on show.
				Utils.LoadAndInstantiate(TestPrefabs.MenuPath);
				CampaignShown();
				TestGame.RunUntil(() => TutorialProps.SupportDroneTutorialInProgress, 300);

				// Each step leaves on only the button it points at (its TutorialElement), and the test taps that.
				Action<GameObject> tap = button =>
				{
					Assert.True(button.GetComponent<Collider>().enabled);
					TestPrefabs.Tap(button);
				};

				// It brings the landing screen, where it points at the drone's panel.
				LandingScreen landing = TestPrefabs.Open<LandingScreen>(() => { });
				DroneTutorialShows("LID_SDT_CHECK_DRONE");
				SupportDroneScreen drone = TestPrefabs.Open<SupportDroneScreen>(() => tap(landing.DroneAvailablePanel));

				// On the drone screen, its Info: the help, closed by its OK.
				EngineHost.RunFrame();
				DroneTutorialShows("LID_SDT_TAP_INFO");
				tap(drone.transform.Find("Info").gameObject);
				tap(UnityEngine.Object.FindObjectOfType<SupportDroneHelpDialog>().transform.Find("OkButton").gameObject);
				EngineHost.RunFrame();
				DroneTutorialShows("LID_SDT_LETS_EQUIP");

				// The minigun's empty slot opens the store on the miniguns: Equip, then Upgrade, the minigun's screen.
				SupportDroneWeaponPlate slot = drone.SlotsContainer.GetComponentsInChildren<SupportDroneWeaponPlate>()[0];
				StoreScreen store = TestPrefabs.Open<StoreScreen>(() => tap(slot.transform.Find("EmptyBlock/ButtonStore").gameObject));
				Transform content = store.transform.Find("Contents/Weapon");
				tap(content.Find("Equip").gameObject);
				DroneTutorialShows("LID_SDT_LETS_UPGRADE");
				SupportDroneWeaponScreen weapon = TestPrefabs.Open<SupportDroneWeaponScreen>(() => tap(content.Find("Upgrade").gameObject));

				// Its first fuse cell opens the fuse screen: the spare miniguns' plate twice, then Fuse.
				EngineHost.RunFrame();
				DroneTutorialShows("LID_SDT_USE_EXTRA_GUNS");
				FuseItemsScreen fuse = TestPrefabs.Open<FuseItemsScreen>(() => tap(weapon.GetComponentsInChildren<AddFuseItemButton>()[0].gameObject));
				EngineHost.RunFrame();
				tap(fuse.Plates[0].gameObject);
				tap(fuse.Plates[0].gameObject);
				DroneTutorialShows("LID_SDT_TAP_ON_FUSE");
				weapon = TestPrefabs.Open<SupportDroneWeaponScreen>(() => tap(fuse.transform.Find("Bottom/Fuse").gameObject));
				DroneTutorialShows("LID_SDT_TAP_ON_TC");

				// The fuse, free, and once its animation is over the tutorial's end: the server's completion
				// equips the minigun with the two spare ones fused into it.
				tap(weapon.BuyButtonTC.gameObject);
				TestGame.RunUntil(() => Env.supportDroneTutorial == null, 600);
				minigun = Assert.Single(State.Inventory.GetSupportDroneWeapons());
				Assert.Equal(1, minigun.Count);
				Assert.Equal(80, minigun.Xp);
				Assert.True(State.Inventory.IsSupportDroneWeaponEquipped(minigun.Inventory_index));
				Assert.True(State.SupportDroneTutorialCompleted);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The support drone tutorial's message shows on the tutorial HUD of the screen on show.
		/// </summary>
		static void DroneTutorialShows(string messageId)
		{
			TutorialHUD hud = ScreensManager.Instance.GetCurrentScreen().TutorialHUD;
			Assert.Same(hud, Env.supportDroneTutorial.hud);
			Assert.Equal(Zenmetor.Localization.Strings.GetString(messageId), hud.Message.gameObject.activeSelf ? hud.Message.Label.nonLocalizedText : null);
		}

		[Fact]
		public void RepeatableMissionIsLockedUntilItsResetTimerOrTheResetBoughtOnItsTimerPanelAndRequirementsNeedTheWeaponPower()
		{
			BootForTheMenu();
			try
			{
				// Missions 1 to 3 are done; Mission_4, which resets after 24 s, is won now.
				MissionsDone("Mission_1", "Mission_2", "Mission_3");
				DateTime now = Env.serverTime.UtcNow;
				State.ActiveMissionID = "Mission_4";
				Rules.FinishMission(true, false, now, null, new List<StoreItemRef>());

				// Locked, its node on the map shows the timer panel, whose button sells the reset of the
				// mission's set (10 hc): bought, its timer is over at once, and the node shows its briefing.
				PVECampaignScreen map = OpenCampaign();
				CampaignScreenSidePanelTimer timer = TapNode<CampaignScreenSidePanelTimer>(map, "Mission_4");
				Assert.InRange(TimeSpan.Parse(timer.TimerLabel.nonLocalizedText).TotalSeconds, 1, 24);
				long hc = State.Inventory.HardCurrency;
				TestPrefabs.Tap(timer.BuyButtonPlace.GetComponentInChildren<StoreBuyButton>().gameObject);
				Assert.Equal(hc - 10, State.Inventory.HardCurrency);
				MissionRef repeatable = Env.play.reference.Get<MissionRef>("Mission_4");
				Assert.Equal(now, Env.play.GetTimeWhenMissionResets(repeatable));
				TestGame.RunUntil(() => map.GetComponentInChildren<CampaignScreenSidePanelBriefing>() != null, 60);
				Assert.Equal("Demolition", map.GetComponentInChildren<CampaignScreenSidePanelBriefing>().MissionDescriptionTitleRegular.nonLocalizedText);

				// Won again 30 s later: still one record, which locks it for 24 s from then.
				State.ActiveMissionID = "Mission_4";
				Rules.FinishMission(true, false, now.AddSeconds(30), null, new List<StoreItemRef>());
				Assert.Single(State.PlayerData.CompletedMissions_02.FindAll(m => m.Id == "Mission_4"));
				Assert.True(Rules.IsMissionLockedByTimer("Mission_4", now.AddSeconds(53)));
				Assert.False(Rules.IsMissionLockedByTimer("Mission_4", now.AddSeconds(54)));
				// Mission_5 has no timer: it never locks by time.
				State.ActiveMissionID = "Mission_5";
				Rules.FinishMission(true, false, now, null, new List<StoreItemRef>());
				Assert.False(Rules.IsMissionLockedByTimer("Mission_5", now));

				// Mission_6 wants an equipped sniper of power 100 (the first sniper has it); the trial
				// Mission_7 wants a heavy weapon the player doesn't have, but a trial lends it.
				Assert.True(Rules.IsMissionRequirementsMet("Mission_6"));
				Assert.True(Rules.IsMissionRequirementsMet("Mission_7"));
				State.Inventory.GetEquippedWeaponIds().Clear();
				Assert.False(Rules.IsMissionRequirementsMet("Mission_6"));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region PvP

		/// <summary>
		/// The matchup screen sends the player against the walled-garden bot found (GoToPvPBot), and the player shoots
		/// the bot's boss; returns the offline server's answer to finishMission.
		/// </summary>
		static Cmd_finishMission.Response BeatWalledGardenBot(PVPWalledGardenBotRef bot, OpponentStatsPVP opponent, DuelData duel)
		{
			return PlayMission(MissionDescriptor.CreatePVPWalledGarden(
				new BaseDescriptorPVP(duel.opponentRoomSetId, opponent.baseData.UnitSetId, new List<BaseUpgradeRef>()),
				opponent.opponentSkin, opponent.sniperPower, opponent.assaultPower, bot.id), ShootTheBoss);
		}

		[Fact]
		public void WalledGardenDuelIsFoundForThePvpFindPriceItsStartSpendsEnergyAndShootingItsBossWinsIt()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				Env.netflow.DisableExceptionsHandling();
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				State.consecutivePvpFinds = 1;
				// The bot's room allows assault and heavy weapons.
				TakeTheAssaultRifle();
				long sc = State.Inventory.SoftCurrency;
				long tc = State.Inventory.ThirdCurrency;
				int energy = State.PlayerData.EnergyBars;
				PVPWalledGardenBotRef bot = Rules.GetCurrentWalledGardenBot();
				Assert.Equal("pvp_bot_1", bot.id);

				// The PvP landing screen's find button: the next walled-garden bot is found, for 10 sc (second
				// find, level 1), and the matchup screen shows it.
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				PVPLandingScreen landing = TestPrefabs.Open<PVPLandingScreen>(menu.BottomBoard.OnPVPTapped);
				Assert.Equal("10", landing.CommonPanel.Price.currentText);
				PVPMatchupScreen matchup = TestPrefabs.Open<PVPMatchupScreen>(() => TestPrefabs.Tap(landing.CommonPanel.transform.Find("FindButton").gameObject));
				Assert.Equal(sc - 10, State.Inventory.SoftCurrency);
				Assert.Equal(2, State.consecutivePvpFinds);
				Assert.Equal("Rookie", matchup.EnemyName.currentText);
				Assert.Equal(bot.VP.ToString(), matchup.EnemyVictoryPointsValue.currentText);

				// Its attack spends a bar of energy.
				Cmd_finishMission.Response answer = PlayMission(() => TestPrefabs.Tap(matchup.AttackButton), OneEnemy(PvpBoss), () => ShootTheBoss(GameplayTests.Enemies[0]));

				Assert.True(answer.win);
				Assert.Equal("reward_pvp_win", answer.rewardId);
				Assert.Equal(energy - 1, State.PlayerData.EnergyBars);
				Assert.Equal(3, State.pvpWinPoints);
				Assert.Equal(1, State.PlayerData.Wins);
				Assert.Equal(0, State.PlayerData.Loses);
				Assert.Equal(sc - 10 + 100, State.Inventory.SoftCurrency);
				Assert.Equal(tc + 20, State.Inventory.ThirdCurrency);
				// The bot is beaten: the next find goes to the server.
				Assert.Null(Rules.GetCurrentWalledGardenBot());
				// The weekly PvP event runs: the win's event points.
				Assert.Equal("pvp_event_1", State.PlayerData.CurrentEventName);
				Assert.Equal(10, State.AP);
				ContinueFromDuelResult<ResultPVPDialog>("ButtonContinue", true);

				// The menu scene's menu opens again on the PvP landing screen, as the attack asked, with the
				// player's new victory points.
				landing = TestPrefabs.Open<PVPLandingScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));
				Assert.Equal("3", landing.CommonPanel.PlayerVictoryPointsValue.currentText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ThePvpPanelsViewDropShowsTheDropOfEachBaseTierFromTheEquippedOneAndItsCloseShutsIt()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				State.nicknameChanged = true;
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				PVPLandingScreen landing = TestPrefabs.Open<PVPLandingScreen>(menu.BottomBoard.OnPVPTapped);

				TestPrefabs.Tap(landing.CommonPanel.ViewDropButton);
				EngineHost.RunFrame();
				PVPDropTableDialog dialog = UnityEngine.Object.FindObjectOfType<PVPDropTableDialog>();
				// A plate for tiers 1 (the equipped base's) and 2, each with its base's icon.
				LootItemBaseTierPlate[] tiers = dialog.BaseGrid.GetComponentsInChildren<LootItemBaseTierPlate>();
				Assert.Equal(new[] { "tier1", "tier2" }, tiers.Select(t => t.BaseIconOffset.GetChild(0).name));
				Assert.Equal("Base tier 1", tiers[0].MyBaseTierLabel.currentText);
				Assert.True(tiers[0].MyBaseTier.activeSelf);
				Assert.Equal("Upgrade your base to tier 2", tiers[1].NotMyBaseTierLabel.currentText);
				Assert.False(tiers[1].MyBaseTier.activeSelf);
				// The equipped tier's drop first, then the next tier's.
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_SC_SMALL"), Assert.Single(dialog.DropGrid.GetComponentsInChildren<DropItemPlate>()).NameLabel.currentText);
				TestPrefabs.Tap(dialog.BaseRightArrow);
				EngineHost.RunFrame();
				DropItemPlate part = Assert.Single(dialog.DropGrid.GetComponentsInChildren<DropItemPlate>());
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_PART_W_HEAVY_01"), part.NameLabel.currentText);
				Assert.Equal("Weapon part", part.InfoLabel.currentText);

				TestPrefabs.Tap(dialog.transform.Find("CloseButton").gameObject);
				EngineHost.RunFrame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<PVPDropTableDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AnAllInAttackFromTheMatchupScreenWantsFullEnergySpendsItAllAndItsWonDuelDoublesTheVictoryPoints()
		{
			try
			{
				BootForTheMenu();
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				// With the walled-garden bot beaten, the PvP landing screen's find goes to the server, which finds a bot.
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("pvp_bot_1"));
				TakeTheAssaultRifle();
				int max = Rules.GetMaxEnergy();
				PVPLandingScreen landing = TestPrefabs.Open<PVPLandingScreen>(TestPrefabs.OpenMenu<LandingScreen>().BottomBoard.OnPVPTapped);
				GameObject allIn = TestPrefabs.Open<PVPMatchupScreen>(() => TestPrefabs.Tap(landing.CommonPanel.transform.Find("FindButton").gameObject)).transform.Find("AllInButton").gameObject;

				// Short of full energy, it offers energy and starts nothing.
				State.PlayerData.EnergyBars = max - 1;
				TestPrefabs.Tap(allIn);
				EnergyDialog offer = Assert.Single(UnityEngine.Object.FindObjectsOfType<EnergyDialog>());
				Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));
				TestPrefabs.Tap(offer.transform.Find("CloseButton").gameObject);

				State.PlayerData.EnergyBars = max;
				Play(() => TestPrefabs.Tap(allIn), PvpBoss, ShootTheBoss);
				TestGame.RunUntil(() => State.ActiveDuelData == null, 900);
				ContinueFromDuelResult<ResultPVPDialog>("ButtonContinue", true);
				Assert.Equal(0, State.PlayerData.EnergyBars);
				Assert.Equal(2 * 3, State.pvpWinPoints);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AMissionWonIntoANewLevelShowsItsResultThenTheLevelUpDialogAndThenLeavesTheLevel()
		{
			Boot();
			try
			{
				Rules.AddExperience(80, Env.serverTime.UtcNow);
				PlayMission(Campaign("Mission_1"), ShootInTheHead);
				Assert.Equal(2, Rules.GetPlayerLevel());

				// The result first; its continue goes on to the level up, whose continue leaves the level.
				ResultPVEDialog result = ResultDialog();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<LevelUpDialog>());
				result.transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpDialog>() != null, 5);
				LevelUpDialog levelUp = UnityEngine.Object.FindObjectOfType<LevelUpDialog>();
				Assert.Equal("2", levelUp.LevelNewLabel.currentText);
				Assert.Equal("5", levelUp.RewardHc.rewardAmountLabel.currentText);
				Assert.True(GameplayController.Present);

				levelUp.transform.Find("ButtonContinue").GetComponent<UIEventTrigger>().OnClick();
				AssertBackInMenu();
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void PvpFindPriceRisesWithEachFindUntilALevelUpAndIsFreeInThePvpTutorial()
		{
			Boot();
			try
			{
				State.TutorialData.SetCurrentStep(TutorialData.Step.Completed);
				List<int> prices = new List<int>();
				for (int find = 0; find < 4; find++)
				{
					prices.Add(Rules.GetPvpFindPrice());
					Rules.ProcessFindingOpponent(string.Empty);
				}
				// Level 1: 0, 10, 20, then the last price stays.
				Assert.Equal(new[] { 0, 10, 20, 20 }, prices);

				// A new level starts the count again, at its own prices (level 2: 10, 20, 40).
				Rules.AddExperience(100, Env.serverTime.UtcNow);
				Assert.Equal(2, Rules.GetPlayerLevel());
				Assert.Equal(10, Rules.GetPvpFindPrice());

				// The PvP tutorial step finds for free and doesn't count.
				State.TutorialData.SetCurrentStep(TutorialData.Step.PVP);
				Rules.ProcessFindingOpponent(string.Empty);
				Assert.Equal(0, Rules.GetPvpFindPrice());
				Assert.Equal(0, State.consecutivePvpFinds);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// Finds an opponent through the PvP panel's server search and duels it: the matchup screen's
		/// attack starts the duel on the server and then the level (GoToPvPOpponent), where the player
		/// shoots the boss or, once the boss's drone has fired a burst, gives up; returns the answer to findOpponent.
		/// </summary>
		static Cmd_findOpponent.Response Duel(bool win)
		{
			long sc = State.Inventory.SoftCurrency;
			int price = Rules.GetPvpFindPrice();
			Cmd_findOpponent.Response found = null;
			Env.play.FindOpponent(null, CountableItemType.sc, price, false, response => found = response);
			TestGame.RunUntil(() => found != null, 5);
			Assert.Equal(sc - price, State.Inventory.SoftCurrency);
			Assert.Same(found.duelData, State.ActiveDuelData);

			OpponentStatsPVP bot = found.opponentStats;
			Play(() => Env.play.StartDuel(null, false, () =>
			{
				PrototypeGame.Mission = MissionDescriptor.CreatePVP(new BaseDescriptorPVP(found.duelData.opponentRoomSetId, bot.baseData.UnitSetId,
						InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, bot.baseData.Upgrades)),
					bot.opponentSkin, bot.sniperPower, bot.assaultPower, bot.supportDrone, bot.equippedSupportDroneWeapons, false,
					bot.clan_lvl, bot.personal_contrib_lvl);
				PrototypeGame.Start();
			}), PvpBoss, boss =>
			{
				// The bot's support drone (the player's, mirrored) comes into the level with the boss.
				SupportDrone drone = (SupportDrone)Assert.Single(GameplayTests.Enemies, unit => unit is SupportDrone && ((SupportDrone)unit).owner == boss);
				if (win)
					ShootTheBoss(boss);
				else
				{
					// A hit alerts the boss and its drone, whose minigun then fires a burst at the player: its 10
					// rounds, a shot each. Then the player gives up.
					Weapon minigun = (Weapon)Assert.Single(drone.weapons);
					var recorder = new GameplayTests.Recorder();
					GameplayTests.FireAt(() => boss.aimPoint, () => boss.destructible.hp < boss.destructible.maxHP, 300);
					TestGame.RunUntil(() => recorder.ShotsOf(minigun).Count > 0, 600);
					GameplayTests.RunFor(2f);
					GameMessenger.UnsubscribeFromAll(recorder);
					Assert.Equal(10, recorder.ShotsOf(minigun).Count);
					Forfeit(boss);
				}
			});
			TestGame.RunUntil(() => State.ActiveDuelData == null, 900);
			ContinueFromDuelResult<ResultPVPDialog>("ButtonContinue", win);
			return found;
		}

		[Fact]
		public void TheServerSearchFindsABotWhoseDuelWonAndLostGivesItsRewards()
		{
			Boot();
			try
			{
				// With the walled-garden bots beaten, a sniper and an assault rifle (as the tutorial
				// leaves the player) and a support drone with a minigun, a find goes to the server:
				// offline, one of the reference's bots is found, for the find price (10 sc).
				State.TutorialData.SetCurrentStep(TutorialData.Step.Completed);
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("pvp_bot_1"));
				TakeTheAssaultRifle();
				Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_dw_minigun_01"), false, false, EventSource.Store);
				Rules.EquipItem("dw_minigun_01", State.Inventory.GetSupportDroneWeapons()[0].Inventory_index);
				Assert.Null(Rules.GetCurrentWalledGardenBot());
				State.consecutivePvpFinds = 1;
				int energy = State.PlayerData.EnergyBars;
				long sc = State.Inventory.SoftCurrency;
				long tc = State.Inventory.ThirdCurrency;
				int xp = Experience();

				Cmd_findOpponent.Response bot = Duel(true);

				// The bot mirrors the player, with the player's weapon power for its room set's range.
				Assert.Equal("static_bot_1", bot.botData.botId);
				Assert.Equal("Viper", bot.opponentStats.name);
				bool longRange = Env.play.reference.Get<BaseRoomSetRef>(bot.duelData.opponentRoomSetId).GetMissionRoomSetType() == RoomWaveSet.RoomSetType.LongRange;
				Assert.Equal(longRange ? Rules.GetPowerForMatchLongRange() : Rules.GetPowerForMatchShortRange(), bot.botData.botPower);
				// It plays for the stakes of the last walled-garden bot. Won: the duel's 3 victory points, the
				// win's 30 xp and 20 tc, the tier-1 PvP drop (500 sc) and the weekly event's points.
				// The brag data keeps the bot, a duel (not a challenge) and no mail (a bot gets none).
				Assert.Equal(3, State.pvpWinPoints);
				Assert.Equal(xp + 30, Experience());
				Assert.Equal(tc + 20, State.Inventory.ThirdCurrency);
				Assert.Equal("static_bot_1", State.BragData.opponentId);
				Assert.Null(State.BragData.mailId);
				Assert.False(State.BragData.challenge);
				Assert.Equal(sc - 10 + 500, State.Inventory.SoftCurrency);
				Assert.Equal(10, State.AP);
				Assert.Equal(1, State.PlayerData.Wins);
				Assert.Equal(energy - 1, State.PlayerData.EnergyBars);

				// Lost, after a free find (a started duel starts the prices over): the loss's victory point off,
				// its 5 xp, no tc or drop, the event's points for a loss.
				Duel(false);
				Assert.Equal(3 - 1, State.pvpWinPoints);
				Assert.Equal(xp + 30 + 5, Experience());
				Assert.Equal(tc + 20, State.Inventory.ThirdCurrency);
				Assert.Equal(sc - 10 + 500, State.Inventory.SoftCurrency);
				Assert.Equal(12, State.AP);
				Assert.Equal(1, State.PlayerData.Loses);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AWonChallengeDuelGivesItsVictoryPointsAndTheDropOfItsBaseTierALostOneTakesPointsAndARevengedMailIsNotRevengedAgain()
		{
			Boot();
			try
			{
				// The rival's profile is the player's own, with a sniper and an assault rifle (as the
				// tutorial leaves the player), as the game reads it (UserProfileDataLocal): offline, no
				// one else's profile loads.
				TakeTheAssaultRifle();
				long tc = State.Inventory.ThirdCurrency;
				int energy = State.PlayerData.EnergyBars;
				// A player profile's challenge (PlayerProfileDialog.OnChallenge) against a tier-1 base, the
				// first one the revenge for the rival's attack in a mail: the server starts the duel, then
				// the level.
				Action<string> challenge = mailId => Env.play.TryStartChallenge(new UserProfileDataLocal(),
					new zenmetor.Gluon.PlayerInfo("rival", "Rival"), 1, 0, 1f, mailId, 0);
				foreach (bool win in new[] { true, false })
				{
					Play(() => challenge(win ? "defense-1" : null), PvpBoss, win ? (Action<Unit>)ShootTheBoss : Forfeit);
					TestGame.RunUntil(() => State.ActiveChallengeDuelData == null, 900);
					ContinueFromDuelResult<ResultChallengeDialog>("ContinueButton", win);
				}

				// Won: 2 points and the tier's drop (100 tc); lost: 1 point off.
				Assert.Equal(2 - 1, State.pvpWinPoints);
				Assert.Equal(tc + 100, State.Inventory.ThirdCurrency);
				Assert.Equal(energy - 2, State.PlayerData.EnergyBars);
				Assert.Equal(2, State.PlayerData.ChallengesTodayCount);
				// The brag data of the last duel: the rival, the challenge and no mail (the rival got none).
				Assert.Equal("rival", State.BragData.opponentId);
				Assert.Null(State.BragData.mailId);
				Assert.True(State.BragData.challenge);

				// The won revenge's mail can't be revenged again: no duel starts.
				challenge("defense-1");
				for (int frame = 0; frame < 30; frame++)
					EngineHost.RunFrame();
				Assert.Null(State.ActiveChallengeDuelData);
				Assert.Equal(Env.props.SKU.Runtime.MENU_SceneName, Application.loadedLevelName);
				Assert.Equal(energy - 2, State.PlayerData.EnergyBars);
				Assert.Equal(2, State.PlayerData.ChallengesTodayCount);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void PvpEventPointsFollowTheWinStreakAndCrossedScoresGiveTheirRewards()
		{
			Boot();
			try
			{
				DateTime now = Env.serverTime.UtcNow;
				List<StoreItemRef> none = new List<StoreItemRef>();
				State.PlayerData.CurrentEventName = "pvp_event_1";
				State.AP = 30;
				long sc = State.Inventory.SoftCurrency;

				// ap_win 10, 12, 15 by streak; ap_lose 2 and the streak restarts.
				State.ActiveMissionID = "pvp_bot_1";
				Rules.FinishMission(true, false, now, null, none);
				Assert.Equal(40, State.AP);
				Assert.Equal(sc, State.Inventory.SoftCurrency);
				State.ActiveMissionID = "pvp_bot_1";
				Rules.FinishMission(true, false, now, null, none);
				// 40 -> 52 crosses the score-50 reward: 500 sc.
				Assert.Equal(52, State.AP);
				Assert.Equal(sc + 500, State.Inventory.SoftCurrency);
				State.ActiveMissionID = "pvp_bot_1";
				Rules.FinishMission(false, false, now, null, none);
				Assert.Equal(54, State.AP);
				Assert.Equal(0, State.consecutiveWins);
				Assert.Equal(sc + 500, State.Inventory.SoftCurrency);
				Assert.Equal(2, State.PlayerData.Wins);
				Assert.Equal(1, State.PlayerData.Loses);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheBracketEventOnThisWeekCountsADuelWinsVictoryPointsAndItsEndGivesThePlacesReward()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);

				// The event screen's sync: the weekly PvP event's bracket event is on, and the player is
				// in its bronze bracket.
				bool synced = false;
				Env.leaderboards.SyncIfNeeded(() => synced = true, true);
				TestGame.RunUntil(() => synced, 5);
				Assert.Equal("pvp_bracket_event_1", Env.leaderboards.GetCurrentEventId(EventType.PVPBracketEvent));
				Assert.Equal("pvp_bracket_1_bronze", State.PlayerData.CurrentBracketEventBracketRefId);

				// A won duel's 3 victory points are the bracket event's points too.
				State.TutorialData.SetCurrentStep(TutorialData.Step.Completed);
				TakeTheAssaultRifle();
				PVPWalledGardenBotRef bot = Rules.GetCurrentWalledGardenBot();
				OpponentStatsPVP opponent = FindWalledGardenOpponent();
				DuelData duel = Rules.CreateWalledGardenDuelData(bot);
				Rules.StoreDuelData(duel);
				Assert.True(BeatWalledGardenBot(bot, opponent, duel).win);
				ContinueFromDuelResult<ResultPVPDialog>("ButtonContinue", true);
				Assert.Equal(3, State.bracketEventPoints);

				// At its end the server's mail tells the player's place in the bracket (3rd): the mailbox's
				// poll gives the reward of places 2 to 50 (500 sc) and shows it.
				long sc = State.Inventory.SoftCurrency;
				TestPrefabs.OpenMenu<SettingsScreen>();
				TestGame.SendMail("bracket-end", Consts.PVP_BRACKET_EVENT_FINISHED_MAIL_SUBJECT,
					new PVPBracketEventFinishedBody { leaderboard = "pvp_bracket_event_1", bracketId = "pvp_bracket_1_bronze", leaderboardRank = 3 });
				Env.mail.Poll();
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<PVPEventRewardDialog>() != null, 30);
				Assert.Equal(sc + 500, State.Inventory.SoftCurrency);
				PVPEventRewardDialog shown = UnityEngine.Object.FindObjectOfType<PVPEventRewardDialog>();
				Assert.Equal("Bracket event reward", shown.Title.nonLocalizedText);
				Assert.Equal("You reached rank 3!", shown.Message.nonLocalizedText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Endless mode

		[Fact]
		public void AnEndlessRunWithTheTicketBoughtOnItsPanelIsChargedStartsAgainFromTheTicketsFloorAndScoresEachKillToTheRoomsLastByHeadshotAndCombo()
		{
			BootForTheMenu();
			try
			{
				EndlessModeRules endless = Rules.GetEndlessModeRules();
				DateTime now = Env.serverTime.UtcNow;
				// An earlier run kept 900 for the ticket's floor 5 and ended on floor 6 with 1200; its
				// cooldown is over.
				State.endlessModeLeaderboard = endless.GetEndlessModeLeaderboardName();
				endless.CheckPoint(900, 5, new List<string>(), now, true, 0);
				endless.CheckPoint(300, 6, new List<string>(), now, true, 0);
				endless.ResetCooldown(0);
				// The tutorial's mission is behind the player; the endless room allows assault and heavy
				// weapons.
				State.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("Mission_1"));
				TakeTheAssaultRifle();
				long hc = State.Inventory.HardCurrency;
				long sc = State.Inventory.SoftCurrency;

				// The endless node's panel, ready to play, offers its tickets at Play: the floor-5 one shows
				// the score kept for it, and its buy button starts the run with it; the server charges it,
				// and the run starts again from the ticket's floor with that score.
				CampaignScreenSidePanelEndlessMode panel = TapNode<CampaignScreenSidePanelEndlessMode>(OpenCampaign(), "m_endless_1");
				GameplayTests.PlayMission(() =>
				{
					ScreensManager.Instance.BottomBoard.OnPlayTapped();
					BuyTicketPlate ticket = panel.ticketsGrid.GetComponentInChildren<BuyTicketPlate>();
					Assert.Equal("Score 900", ticket.scoreLabel.nonLocalizedText);
					Assert.Equal("10", ticket.buyButton.GetComponent<StoreBuyButton>().CurrencyAmountLabel.nonLocalizedText);
					// The buy button takes taps from its next frame.
					EngineHost.RunFrame();
					TestPrefabs.Tap(ticket.buyButton);
				}, nodes =>
				{
					foreach (float x in new[] { -2f, 2f, 0f })
						GameplayTests.Spawn(nodes, "guard_assault_l1", GameplayTests.Node<EnemyFiringNode>(nodes, "Post" + x, new Vector3(x, 0, x == 0f ? 12 : 6)));
				});
				Assert.Equal("m_endless_1", State.ActiveMissionID);
				Assert.Equal(hc - 10, State.Inventory.HardCurrency);
				Assert.Equal(5, State.endlessModeFloorFromLastCheckpoint);
				Assert.Equal(900, State.endlessModeScoreFromLastCheckpoint);

				// Floor 6 scores as the last floor of the table (3): 20 a kill and 40 more for a headshot,
				// and the second kill in a row is the first combo (15 more).
				ShootInTheHead(GameplayTests.Enemies[0]);
				ShootInTheHead(GameplayTests.Enemies[0]);
				// The player passes the floor's checkpoint (the travel that reports it is the art's):
				// 900 + 135 crosses the 1000 band, whose reward is 500 sc, and the cooldown starts.
				GameMessenger.Get<MessageCheckPointTriggered>().Send();
				TestGame.RunUntil(() => State.endlessModeFloorFromLastCheckpoint == 6, 10);
				Assert.Equal(1035, State.endlessModeScoreFromLastCheckpoint);
				Assert.Equal(sc + 500, State.Inventory.SoftCurrency);
				Assert.Equal(1200, State.endlessModeHiScore);
				Assert.False(endless.CanPlayNow(Env.serverTime.UtcNow));

				// On floor 7 the player shoots the room's last guard, 12 m off, in the body with the assault
				// rifle (the room allows no sniper; its spread misses a head that far now and then): the kill
				// scores 20 and 30 for the combo's second level, and the cleared room ends the run with its
				// score; the game goes back to the menu.
				Unit last = GameplayTests.Enemies[0];
				GameplayTests.Kill(last, () => last.aimPoint);
				AssertBackInMenu();
				Assert.Null(State.ActiveMissionID);
				Assert.Equal(7, State.endlessModeFloorFromLastCheckpoint);
				Assert.Equal(1035 + 20 + 30, State.endlessModeScoreFromLastCheckpoint);

				// The endless mission's node on the map opens its panel, which waits for the cooldown; its
				// reset button ends the cooldown for its hc price, and the panel turns to the play.
				hc = State.Inventory.HardCurrency;
				panel = TapNode<CampaignScreenSidePanelEndlessMode>(OpenCampaign(), "m_endless_1");
				Assert.Equal(CampaignScreenSidePanelEndlessMode.Type.WAIT_FOR_COOLDOWN, panel.type);
				Assert.Equal("Your best score: 1,200", panel.hiScoreLabel.nonLocalizedText);
				Assert.Equal("10", panel.unlockPrice.nonLocalizedText);
				TestPrefabs.Tap(panel.unlockButton);
				TestGame.RunUntil(() => endless.CanPlayNow(Env.serverTime.UtcNow), 5);
				Assert.Equal(hc - 10, State.Inventory.HardCurrency);
				TestGame.RunUntil(() => panel.type == CampaignScreenSidePanelEndlessMode.Type.READY_TO_PLAY, 60);
				Assert.True(panel.playGroup.activeSelf);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void QuickEndlessKillsRaiseTheComboToItsTopLevelAndAPauseEndsIt()
		{
			Boot();
			EndlessModeController controller = new EndlessModeController();
			try
			{
				// Floor 1: 10 a kill, and 5, 10, 20 for the combo levels; a kill within 3 s of the last
				// raises the combo, a pause longer than the level's time to decrease (3 s at level 3) ends it.
				foreach (float pause in new[] { 0f, 1f, 1f, 1f, 1f, 4f })
				{
					GameplayTests.RunFor(pause);
					controller.OnUnitDied(null, null, null);
				}
				controller.OnCheckPointTriggered();
				TestGame.RunUntil(() => State.endlessModeFloorFromLastCheckpoint == 1, 5);
				Assert.Equal(10 + 15 + 20 + 30 + 30 + 10, State.endlessModeScoreFromLastCheckpoint);
			}
			finally
			{
				controller.Destroy();
				TestGame.Quit();
			}
		}

		[Fact]
		public void EndlessScoreBandsAreHalfOpenChaseRewardsNeedARecordFloorScoresAreCappedAndATicketNeedsItsFloorsScore()
		{
			Boot();
			try
			{
				EndlessModeRules endless = Rules.GetEndlessModeRules();

				// Score bands are half-open: 1000 is reached from 999, not from 1000.
				Assert.Equal(new[] { "si_sc_small" }, endless.GetEndlessModeRewardsForParticipating(999, 1000, 0));
				Assert.Empty(endless.GetEndlessModeRewardsForParticipating(1000, 4999, 0));
				// Chase rewards need a new record over the lifetime best.
				State.endlessModeHiScore = 9000;
				Assert.Contains("si_skin_agent", endless.GetEndlessModeRewardsForParticipating(5000, 10000, 1));
				State.endlessModeHiScore = 10000;
				Assert.DoesNotContain("si_skin_agent", endless.GetEndlessModeRewardsForParticipating(5000, 10000, 1));

				// A floor's score is valid up to its cap; a floor past the table has none.
				Assert.True(endless.IsFloorScoreValid(1, 2000));
				Assert.False(endless.IsFloorScoreValid(1, 2001));
				Assert.False(endless.IsFloorScoreValid(4, 1));

				// The floor-5 ticket needs a score kept for floor 5, which a checkpoint there keeps.
				TicketRef ticket = Env.play.reference.Get<TicketRef>("endless_1_ticket_5");
				Assert.False(endless.CanBuyTicket(ticket));
				State.endlessModeLeaderboard = endless.GetEndlessModeLeaderboardName();
				endless.CheckPoint(700, 5, new List<string>(), Env.serverTime.UtcNow, true, 0);
				Assert.True(endless.CanBuyTicket(ticket));

				// A run that starts on a new leaderboard wipes the floors' scores first: its ticket is then
				// neither charged nor used, and the run starts from the first floor.
				long hc = State.Inventory.HardCurrency;
				State.endlessModeLeaderboard = "an_earlier_leaderboard";
				Env.play.endless.StartMission("m_endless_1", ticket);
				TestGame.RunUntil(() => State.ActiveMissionID == "m_endless_1", 10);
				Assert.Equal(hc, State.Inventory.HardCurrency);
				Assert.Equal(0, State.endlessModeFloorFromLastCheckpoint);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion
	}
}
