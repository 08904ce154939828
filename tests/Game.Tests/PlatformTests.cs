using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Gameplay;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AAmazon;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.AStats;
using Zenmetor.ZenmetorAnalytic;
using PackStatus = DLC.AssetBundlePack.Status;

namespace Game.Tests
{
	public class PlatformTests
	{
		#region Downloadable content

		[Fact]
		public void OfflineTheFlowLoadsThePacksOfTheBuildAndCallsBackWhileAnotherPackFailsWithTheErrorReported()
		{
			TestGame.Boot();
			try
			{
				// The flow, started as the boot starts it, loads the locale's pack from the build and calls back.
				Assert.False(Env.props.UseAssetBundles);
				bool calledBack = false;
				Env.dlc.StartGame(false, () => calledBack = true);
				TestGame.RunUntil(() => calledBack, 60);
				Assert.Equal(PackStatus.UpToDate, Env.dlc.dlc.GetPackStatus("pack_loc_en"));

				// A pack that isn't in the build is in no cache either: tried there first, it fails to download.
				IndexInfo.Error reported = IndexInfo.Error.None;
				Env.dlc.dlc.OnError += e => reported = e;
				bool loaded = false;
				Env.dlc.dlc.Load("pack_extra", () => loaded = true, false, false, true);
				for (int i = 0; i < 10; i++)
				{
					EngineHost.RunFrame();
				}

				Assert.False(loaded);
				Assert.Equal(IndexInfo.Error.VersionNotFound, reported);
				Assert.Equal(PackStatus.Unknown, Env.dlc.dlc.GetPackStatus("pack_extra"));
				Assert.Equal(IndexInfo.Error.VersionNotFound, Env.dlc.dlc.GetPackErrorState("pack_extra"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ThePacksToLoadAreLoadedAtBootPacksOfTheBuildLoadAtOnceAndOnlyThoseUnloadableAfterLoadAreUnloaded()
		{
			TestGame.Boot();
			try
			{
				// The base pack is loaded at boot, from the build; the manifest gives its size and rooms.
				DLC.DLC dlc = Env.dlc.dlc;
				Assert.Equal(PackStatus.UpToDate, dlc.GetPackStatus("pack_base"));
				Assert.Equal("pack_base", dlc.GetPackIdWithScene("room_roof"));
				Assert.Equal(41943040, Env.play.reference.Get<PackRef>("pack_base").size);
				int calls = 0;
				dlc.Load("pack_base", () => calls++);
				Assert.Equal(1, calls);

				dlc.Load("pack_loc_en", () => calls++);
				Assert.Equal(2, calls);
				dlc.TryUnloadUnusedPacks();
				Assert.Equal(PackStatus.Unloaded, dlc.GetPackStatus("pack_loc_en"));
				Assert.Equal(PackStatus.UpToDate, dlc.GetPackStatus("pack_base"));

				// An id the catalogue doesn't know is skipped: the callback comes at once.
				dlc.Load("no_such_pack", () => calls++);
				Assert.Equal(3, calls);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AManifestWithoutTheXmlDeclarationAndWithEmptyListsWrittenInFullGivesEveryRecord()
		{
			string xml = "<SuperPack><Records>"
				+ "<Record><Id>pack_a</Id><Hash>a1</Hash><BasePacks></BasePacks><Size>10</Size><Scenes><string>room_a</string></Scenes></Record>"
				+ "<Record><Id>pack_b</Id><Hash>b2</Hash><BasePacks><string>pack_a</string></BasePacks><Size>20</Size><Scenes></Scenes></Record>"
				+ "</Records></SuperPack>";
			DLC.SuperPack pack = DLC.SuperPack.CreateFromXML(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
			Assert.Equal(new[] { "pack_a", "pack_b" }, pack.Records.Select(r => r.Id));
			Assert.Equal("pack_a", pack.GetPackRecordWithScene("room_a").Id);
			Assert.Equal(new[] { "pack_a" }, pack.Records[1].BasePacks);
		}

		#endregion

		#region Graphics quality

		/// <summary>The quality that the boot picks for the device that the stand-ins' settings name.</summary>
		static GraphicsQuality QualityFor(string model, string tier)
		{
			Environment.SetEnvironmentVariable("GAME_DEVICE_MODEL", model);
			Environment.SetEnvironmentVariable("GAME_DEVICE_TIER", tier);
			try
			{
				TestGame.Boot();
				return Env.qualitySettings.Quality;
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_DEVICE_MODEL", null);
				Environment.SetEnvironmentVariable("GAME_DEVICE_TIER", null);
			}
		}

		[Fact]
		public void ALowTierDeviceGetsNormalWithTheLowestEffectsATopTierOneVeryGoodAndAGalaxyS3Bad()
		{
			try
			{
				GraphicsQuality quality = QualityFor(null, "1");
				Assert.Equal(GraphicsQuality.Quality.Normal, quality.currentQualityLevel);
				Assert.Equal(100, Shader.globalMaximumLOD);
				Assert.Equal(GraphicsQuality.PostProcessQuality.None, quality.currentQuality.postFX);
				TestGame.Quit();

				quality = QualityFor(null, "5");
				Assert.Equal(GraphicsQuality.Quality.VeryGood, quality.currentQualityLevel);
				Assert.Equal(600, Shader.globalMaximumLOD);
				Assert.Equal("Fantastic", QualitySettings.names[QualitySettings.GetQualityLevel()]);
				TestGame.Quit();

				// The model decides before the tier.
				quality = QualityFor("samsung GT-I9300", "5");
				Assert.Equal(GraphicsQuality.Quality.Bad, quality.currentQualityLevel);
				Assert.Equal(640, Screen.width);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Deep links

		/// <summary>Boots the game as launched with the link (the platform's launch link from its setting).</summary>
		internal static void BootLaunchedWith(string link)
		{
			Environment.SetEnvironmentVariable("GAME_LAUNCH_LINK", link);
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_LAUNCH_LINK", null);
			}
			TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
		}

		[Fact]
		public void TheLaunchLinksScreenOpensOnItsItemWhenTheMenuRunsAndALinkThatNamesNoScreenOpensNothing()
		{
			try
			{
				// The menu starts on the landing screen, and the pending link then opens the store on the heavy weapon.
				BootLaunchedWith("ck3://open?screen=StoreScreen&select=si_w_heavy_01");
				ScreensManager.StartFrom<LandingScreen>();
				StoreScreen store = TestPrefabs.Open<StoreScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));
				Assert.Equal("si_w_heavy_01", store.GetCurrentStoreScreenContent().ItemRef.id);
				Assert.False(Env.deepLinking.HaveLink);
				Assert.Equal(0, EngineHost.ExceptionCount);
				TestGame.Quit();

				BootLaunchedWith("ck3://open?select=si_w_heavy_01");
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				EngineHost.RunFrame();
				Assert.IsType<LandingScreen>(menu.GetCurrentScreen());
				Assert.False(Env.deepLinking.HaveLink);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region In-app purchases

		static IAPRef HardCurrencyIAP
		{
			get { return Env.play.reference.Get<IAPRef>("iap_hc_small"); }
		}

		static long HardCurrency
		{
			get { return Env.play.rules.gameState.Inventory.HardCurrency; }
		}

		/// <summary>The bank's purchase handler buys the IAP; gives the unknown command that is sent once the purchase has ended, one frame later.</summary>
		static ServerTests.UnknownCmd PurchaseIAPThenSend(Func<bool> ended)
		{
			Env.play.PurchaseIAP(HardCurrencyIAP, false, null);
			TestGame.RunUntil(ended, 300);
			ServerTests.UnknownCmd cmd = Env.cgs.Send(new ServerTests.UnknownCmd());
			EngineHost.RunFrame();
			return cmd;
		}

		[Fact]
		public void APurchaseIsNotPaidItsFailureIsShownAndTheAutoResolverIsOnAgain()
		{
			TestGame.Boot();
			try
			{
				// The store is opened by the purchase itself; before that nothing can be bought.
				Assert.Throws<Exception>(() => Env.iaps.BuyIAP(HardCurrencyIAP, null, null, null));

				long hc = HardCurrency;
				ServerTests.UnknownCmd cmd = PurchaseIAPThenSend(() => UnityEngine.Object.FindObjectOfType<StandardDialog>() != null);

				Assert.Equal("The purchase of Handful of gold failed.", UnityEngine.Object.FindObjectOfType<StandardDialog>().Text.nonLocalizedText);
				// With the auto resolver on, a command that gets no reply is asked again.
				Assert.Equal(CmdState.PendingForStart, cmd.state);
				Assert.Equal(hc, HardCurrency);
				Assert.Equal(0, Env.play.rules.gameState.PlayerData.IAPsPurchased);
				Assert.Empty(Env.androidreceipt);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void APaidPurchaseEndsWhenTheServersValidationAnswersGivesNothingAndItsKeptReceiptOutlivesARestart()
		{
			TestGame.Boot();
			AInAppPurchase.purchaseAnswer = (sku, type) => new Receipt(sku, type, "order-1", "{\"orderId\":\"order-1\"}");
			try
			{
				long hc = HardCurrency;
				ServerTests.UnknownCmd cmd = PurchaseIAPThenSend(() => Env.androidreceipt.Count > 0);

				// The Google Play build gives a purchase when the server's validation says so. The offline
				// build's validation command has only its default reply, which doesn't: the purchase ends with
				// the auto resolver on again, the receipt is kept, to be validated again every 5 s, and nothing
				// is given.
				Assert.Equal(CmdState.PendingForStart, cmd.state);
				GameplayTests.RunFor(12f);
				Assert.True(Env.androidreceipt.ContainsKey(HardCurrencyIAP.Get_product_id()));
				Assert.Equal(hc, HardCurrency);
				Assert.Equal(0, Env.play.rules.gameState.PlayerData.IAPsPurchased);
				Assert.Equal(0f, Env.play.rules.gameState.PlayerData.RealMoneySpent);

				// A restart cancels the old service's re-checks of the kept receipt.
				Env.Restart();
				GameplayTests.RunFor(12f);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				AInAppPurchase.purchaseAnswer = null;
				Env.androidreceipt.Clear();
				TestGame.Quit();
			}
		}

		#endregion

		#region Analytics

		/// <summary>The events the game hands the analytics SDK, while the action runs.</summary>
		static List<KontagentEvent> Sent(Action action)
		{
			List<KontagentEvent> sent = new List<KontagentEvent>();
			Action<string, KontagentEvent> watch = (name, e) => sent.Add(e);
			Kontagent.eventLogged += watch;
			try
			{
				action();
			}
			finally
			{
				Kontagent.eventLogged -= watch;
			}
			return sent;
		}

		/// <summary>
		/// Runs the action, then frames until an event that starts with `until` is put on the analytics client's stream;
		/// gives the events (st1/st2/st3/name) put on it meanwhile.
		/// </summary>
		static List<string> Streamed(Action action, string until)
		{
			List<string> streamed = new List<string>();
			Action<string, List<string>> watch = (stream, batch) => streamed.AddRange(batch);
			ZenmetorAnalyticClient.batchPut += watch;
			try
			{
				action();
				TestGame.RunUntil(() => streamed.Any(e => e.StartsWith(until)), 300);
			}
			finally
			{
				ZenmetorAnalyticClient.batchPut -= watch;
			}
			return streamed;
		}

		/// <summary>The environment's answer: the analytics service is off and the throttling is set.</summary>
		static void AnalyticsEnvironment(Dictionary<string, string> abTesting)
		{
			Env.gameAnalytics.throttling.Init(abTesting);
			Env.gameAnalytics.UpdateAnalyticState(new DCPGetEnvironment.Result());
		}

		[Fact]
		public void TheBootGetsItsEnvironmentSoCrashReportingIsOnAndTheEventsOfTheBootAPurchaseAndMissionStartsEachWithItsMissionIdReachTheAnalyticsClient()
		{
			List<string> boot = Streamed(() => TestGame.Boot(), "APP/GAME_PLAYER_INFO");
			try
			{
				Assert.Equal("offline-crash-reporting-app", Env.crittercism.GetAppId());
				Assert.Equal(new[] { "APP/GAME_PLAYER_INFO/GAME_PLAYER_INFO" }, boot);

				// The store doesn't pay: the click and the failure go out.
				List<string> purchase = Streamed(() => Env.play.PurchaseIAP(HardCurrencyIAP, false, null), "IAP/IAP_FAIL");
				Assert.Equal(new[] { "IAP/IAP_PURCHASE_CLICKED", "IAP/IAP_FAIL" }, purchase.Select(e => e.Substring(0, e.LastIndexOf('/'))));

				// A mission's start, as the screen starts it, reports the mission by its chapter, number and type once
				// the server answers.
				List<KontagentEvent> started = Sent(() =>
				{
					foreach (string id in new[] { "Mission_1", "Mission_5" })
					{
						PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(id));
						Env.play.StartMission(id);
						EngineHost.RunFrame();
					}
				});
				Assert.Equal(new[] { "01_0001_Normal", "01_0005_boss" },
					started.Where(e => e.Subtype2 == "MISSION_STARTED").Select(e => e.Data["mission"]));
			}
			finally
			{
				PrototypeGame.Mission = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void WithSkipDCPCrashReportingStaysOffAndAnEconomyEventWaitsForTheAnalyticsEnvironmentThenGoesOutWithTheABGroup()
		{
			TestGame.Reset();
			Env.flags.Set(EnvFlags.SkipDCP);
			new GameObject("Env").AddComponent<EnvComponent>();
			TestGame.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 600);
			try
			{
				Assert.Equal("disabled", Env.crittercism.GetAppId());
				Env.ab_group = "group_b";
				StoreItemRef medkit = Env.play.reference.Get<StoreItemRef>("si_medkit");
				List<KontagentEvent> sent = Sent(() =>
				{
					Env.play.TryToBuy(medkit, CountableItemType.sc, 100, false, Env.play.BuyCountable);
					EngineHost.RunFrame();
				});
				Assert.Empty(sent);

				sent = Sent(() =>
				{
					AnalyticsEnvironment(new Dictionary<string, string>());
					EngineHost.RunFrame();
				});
				KontagentEvent sink = sent.Single(e => e.Subtype1 == "ECO" && e.Subtype2 == "SC_SINK");
				Assert.Equal(100, sink.Value);
				Assert.Equal("group_b", sink.Data["ab_group"]);

				// Once the environment is known, an event goes out at once.
				sent = Sent(() => Env.play.TryToBuy(medkit, CountableItemType.sc, 100, false, Env.play.BuyCountable));
				Assert.Single(sent, e => e.Subtype2 == "SC_SINK");
			}
			finally
			{
				Env.ab_group = null;
				TestGame.Quit();
			}
		}

		[Fact]
		public void ThrottlingDropsTheListedGroupsOnlyForUsersBelowThePercentage()
		{
			TestGame.Boot();
			object randomId = Zenmetor.ABTesting.ABTesting.parameters["__RandomId"];
			try
			{
				Dictionary<string, string> abTesting = new Dictionary<string, string>
				{
					{ "AnalyticsThrottlingPercentage", "20" },
					{ "AnalyticsThrottledGroups", "ECO" }
				};
				Action logBoth = () =>
				{
					Env.gameAnalytics.LogEvent("ECO", "SC_SINK", string.Empty, "medkit", 100, 1, null);
					Env.gameAnalytics.LogEvent("PROG", "LEVEL_UP", string.Empty, "level", 2, 1, null);
				};

				Zenmetor.ABTesting.ABTesting.parameters["__RandomId"] = 19;
				AnalyticsEnvironment(abTesting);
				Assert.Equal(new[] { "PROG" }, Sent(logBoth).Select(e => e.Subtype1));

				Zenmetor.ABTesting.ABTesting.parameters["__RandomId"] = 20;
				AnalyticsEnvironment(abTesting);
				Assert.Equal(new[] { "ECO", "PROG" }, Sent(logBoth).Select(e => e.Subtype1));

				// A percentage that is not a number throttles nobody.
				Zenmetor.ABTesting.ABTesting.parameters["__RandomId"] = 0;
				abTesting["AnalyticsThrottlingPercentage"] = "most";
				AnalyticsEnvironment(abTesting);
				Assert.Equal(2, Sent(logBoth).Count);
			}
			finally
			{
				Zenmetor.ABTesting.ABTesting.parameters["__RandomId"] = randomId;
				TestGame.Quit();
			}
		}

		#endregion

		#region Achievements

		/// <summary>The progress the achievements keep, read back from PlayerPrefs, capped as it is sent.</summary>
		static float SavedPercentage(AchievementType type, string parameter)
		{
			AchievementProgress progress = new AchievementsModel_PlayerPrefs().GetProgress(type);
			return progress == null ? 0f : Mathf.Min(progress.GetPercentage(parameter), 100f);
		}

		[Fact]
		public void AchievementEventsAreKeptInPlayerPrefsOnFlushAndBossesWithoutAnAchievementAreSkipped()
		{
			TestGame.Boot();
			try
			{
				Env.achievements.Process(AchievementType.CompleteTutorial);
				Env.achievements.Process(AchievementType.KillBoss, "Mission_5");
				Env.achievements.Process(AchievementType.KillBoss, "Mission_2");
				Assert.Null(new AchievementsModel_PlayerPrefs().GetProgress(AchievementType.CompleteTutorial));

				Env.achievements.Flush();
				Assert.True(PlayerPrefs.HasKey("AchievementsModel_PlayerPrefs"));
				Assert.Equal(100f, SavedPercentage(AchievementType.CompleteTutorial, "1"));
				Assert.Equal(100f, SavedPercentage(AchievementType.KillBoss, "Mission_5"));
				Assert.Equal(0f, SavedPercentage(AchievementType.KillBoss, "Mission_2"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void CountedAchievementsAddUpOverFlushesAndLevelsCountFromTheHighestReached()
		{
			TestGame.Boot();
			try
			{
				// Four wins in one mission's flush, then five more missions with a win each.
				for (int i = 0; i < 4; i++)
				{
					Env.achievements.Process(AchievementType.WinPVP);
				}
				Env.achievements.Flush();
				for (int i = 0; i < 5; i++)
				{
					Env.achievements.Process(AchievementType.WinPVP);
					Env.achievements.Flush();
				}
				Assert.Equal(90f, SavedPercentage(AchievementType.WinPVP, "10"));
				Env.achievements.Process(AchievementType.WinPVP);
				Env.achievements.Flush();
				Assert.Equal(100f, SavedPercentage(AchievementType.WinPVP, "10"));

				Env.achievements.Process(AchievementType.GainLevel, "3");
				Env.achievements.Flush();
				Assert.Equal(60f, SavedPercentage(AchievementType.GainLevel, "5"));
				Env.achievements.Process(AchievementType.GainLevel, "6");
				Env.achievements.Flush();
				Assert.Equal(100f, SavedPercentage(AchievementType.GainLevel, "5"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Free items and rewarded video

		[Fact]
		public void WithNoVideoToShowTheMysteryBoxsWatchVideoSaysSoAndOffersNoFreeItems()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				Assert.False(Env.freeItems.IsAvailable);

				// The mystery box's store content, with no free spin, offers to watch a video.
				StoreScreen store = TestPrefabs.OpenStore(TestPrefabs.OpenMenu<LandingScreen>(), "mystery_boxes");
				StoreScreenContentMysteryBox box = (StoreScreenContentMysteryBox)store.GetCurrentStoreScreenContent();
				Assert.Equal("Mystery box", box.ItemName.nonLocalizedText);
				TestPrefabs.Tap(box.WatchMoreVideos);

				StandardDialog noVideo = Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_NO_VIDEO_AVAILABLE_TITLE"), noVideo.Title.currentText);
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<FreeItemsDialog>());
				noVideo.ButtonOK.GetComponent<UIEventTrigger>().OnClick();
				EngineHost.RunFrame();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheServersFreeItemsOfferMailOpensItsDialogAndGivesTheMysteryBoxsFreeSpinOnce()
		{
			TestGame.Boot();
			try
			{
				// The server's answer to a watched video, in the device's mailbox.
				TestGame.SendMail("cva-1", Consts.CVAOFFER_MAIL_SUBJECT, new CVAOfferNotifyBody { offersIds = new List<string> { "cva_free_items" } });
				for (int poll = 0; poll < 2; poll++)
				{
					TestGame.PollMail();
					Assert.Equal(CVAOfferDialog.DialogType.FREE_ITEMS, Assert.Single(UnityEngine.Object.FindObjectsOfType<CVAOfferDialog>()).cvaDialogType);
					Assert.Equal(1, Env.play.rules.gameState.Inventory.GetCountableItemCount("mbox_basic_free_spin"));
				}
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Rate me and notifications

		static int RateMeDialogs
		{
			get { return UnityEngine.Object.FindObjectsOfType<RateMeDialog>().Length; }
		}

		static void TapRateMe(string button)
		{
			TestPrefabs.Tap(UnityEngine.Object.FindObjectOfType<RateMeDialog>().transform.Find("Buttons/" + button).gameObject);
			EngineHost.RunFrame();
		}

		[Fact]
		public void RateMeAsksOnceAfterACompletedMissionThatTriggersItAndNeverAfterAnAnswer()
		{
			TestGame.Boot();
			try
			{
				GameState state = Env.play.rules.gameState;
				state.LastPlayedMissionID = "Mission_4";
				Env.staticData.LastMissionCompleted = true;
				Env.rateMe.TryToShow();
				state.LastPlayedMissionID = "Mission_5";
				Env.staticData.LastMissionCompleted = false;
				Env.rateMe.TryToShow();
				Assert.Equal(0, RateMeDialogs);

				Env.staticData.LastMissionCompleted = true;
				Env.rateMe.TryToShow();
				Env.rateMe.TryToShow();
				Assert.Equal(1, RateMeDialogs);

				// "Remind me later" closes it and records nothing: the next session asks again.
				TapRateMe("ButtonRemind");
				Assert.Equal(0, RateMeDialogs);
				Assert.False(state.RatedOrDenied);
				Env.staticData.RateMeShowed = false;
				Env.rateMe.TryToShow();
				Assert.Equal(1, RateMeDialogs);

				// "Don't remind me" is recorded by the server's answer; no later session asks again.
				TapRateMe("ButtonDontRemind");
				TestGame.RunUntil(() => state.RatedOrDenied, 10);
				Env.staticData.RateMeShowed = false;
				Env.rateMe.TryToShow();
				EngineHost.RunFrame();
				Assert.Equal(0, RateMeDialogs);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// The question to turn notifications on, as the campaign screen asks it when it opens.
		/// </summary>
		static GirlStandardDialog AskToTurnNotificationsOn()
		{
			Env.notifications.TryShowEnableAnyNotificationsPopup();
			GirlStandardDialog[] asked = UnityEngine.Object.FindObjectsOfType<GirlStandardDialog>();
			return asked.Length == 0 ? null : Assert.Single(asked);
		}

		[Fact]
		public void ThePrizeForTurningNotificationsOnIsAskedOnceASessionAndGivenOnce()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				string data = EngineHost.PersistentDataPath;
				long hc = HardCurrency;

				// Declined, it isn't asked again in the session.
				GirlStandardDialog asked = AskToTurnNotificationsOn();
				Assert.Equal(Zenmetor.Localization.Strings.GetStringFormat("LID_ENABLE_NOTIFICATIONS_TEXT", 10), asked.Text.currentText);
				asked.Button2.GetComponent<UIEventTrigger>().OnClick();
				EngineHost.RunFrame();
				Assert.Null(AskToTurnNotificationsOn());
				Assert.Equal(hc, HardCurrency);

				// The next session asks again; accepted, notifications go on and the prize is given.
				TestGame.Quit();
				TestPrefabs.BootWithoutTutorial(data);
				GameState state = Env.play.rules.gameState;
				AskToTurnNotificationsOn().Button1.GetComponent<UIEventTrigger>().OnClick();
				EngineHost.RunFrame();
				Assert.True(state.gameSettingsData.NotificationsEnabled);
				Assert.Equal(hc + 10, HardCurrency);

				// Turned off in the settings, they are not asked for again: the prize is given.
				GameSettingsData settings = state.gameSettingsData;
				Env.play.SetGameSettings(new GameSettingsData { MusicEnabled = settings.MusicEnabled, SoundsEnabled = settings.SoundsEnabled,
					SensivityLevel = settings.SensivityLevel, BraggingEnabled = settings.BraggingEnabled, NotificationsEnabled = false });
				EngineHost.RunFrame();
				TestGame.Quit();
				TestPrefabs.BootWithoutTutorial(data);
				Assert.False(Env.play.rules.gameState.gameSettingsData.NotificationsEnabled);
				Assert.Null(AskToTurnNotificationsOn());
				Assert.Equal(hc + 10, HardCurrency);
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
