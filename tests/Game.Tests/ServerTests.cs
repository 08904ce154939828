/*
 * Tests of the offline game server run against a booted game: each test boots through TestGame,
 * drives the engine one frame at a time with EngineHost.RunFrame, and quits in a finally block.
 * Commands sent through Env.cgs are only queued, and frames deliver their answers, so asserts
 * before and after a frame show the queue's order, deferral and failure rules. The Rules and State
 * properties read the live Env.play on every access, so they follow restarts and new boots.
 * Watchdog tests subscribe a recording listener to the messenger. Game-state tests round-trip
 * GameState through JSONCodec under the ServerTypes namespace and through GameStateVersioning.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Game.Tests
{
	/// <summary>
	/// The server side of the offline game: the command flow (Env.cgs, Env.netflow, the offline proxy),
	/// the watchdog of timed items, and the game state's JSON and versions.
	/// </summary>
	public class ServerTests
	{
		/// <summary>
		/// Namespace prefix given to JSONCodec.Decode so that short "$type" names such as
		/// CompletedRepeatableMissionData resolve to classes under it; the round-trip test shows
		/// decoding throws when another prefix is given.
		/// </summary>
		const string ServerTypes = "Zenmetor.ContractKiller3.Game.Server.";

		/// <summary>
		/// Evaluated through Env.play on every access rather than cached, so after Env.Restart or a
		/// second Boot it returns the rules of the running game.
		/// </summary>
		static PlayRules Rules
		{
			get { return Env.play.rules; }
		}

		static GameState State
		{
			get { return Env.play.rules.gameState; }
		}

		/// <summary>
		/// Records the id of each announced watchdog expiry in arrival order, so the watchdog test
		/// can compare both the set and the order of expired items.
		/// </summary>
		class ExpiredItems : MessageWatchdogItemExpired.ISubscriber
		{
			public readonly List<string> ids = new List<string>();

			public void OnWatchdogItemExpired(string itemId)
			{
				ids.Add(itemId);
			}
		}

		#region Command flow

		[Fact]
		public void CommandsAreAnsweredOnTheNextFrameInOrderAndDirectivesGetTheirDefaultAnswer()
		{
			// Every test boots its own game and quits in finally, so a failing assert does not
			// leave Env running into the next test.
			TestGame.Boot();
			try
			{
				List<string> answers = new List<string>();
				Cmd_startMission directive = Env.cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters { missionID = "Mission_1" },
					response => answers.Add("startMission " + response.result));
				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response =>
				{
					answers.Add("leaderboardsSync");
					// A command a listener sends waits for the next frame.
					Env.cgs.SendCmd_checkForPrizes(new Cmd_checkForPrizes.Request.Parameters(), prizes => answers.Add("checkForPrizes"));
				});
				// Sending only queues: no listener has run yet and the directive is still
				// PendingForStart.
				Assert.Empty(answers);
				Assert.Equal(CmdState.PendingForStart, directive.state);

				EngineHost.RunFrame();
				// The first frame answers both commands in send order; the checkForPrizes sent
				// inside a listener is not answered yet and arrives one frame later as answers[2].
				Assert.Equal(new[] { "startMission OK", "leaderboardsSync" }, answers);
				Assert.Equal(CmdState.ReceivedResponse, directive.state);

				EngineHost.RunFrame();
				Assert.Equal("checkForPrizes", answers[2]);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void FlushOperationsQueueCallsBackOnceEveryQueuedCommandIsAnswered()
		{
			TestGame.Boot();
			try
			{
				List<string> calls = new List<string>();
				// With nothing queued, the callback runs at once, before FlushOperationsQueue
				// returns.
				Env.netflow.FlushOperationsQueue(() => calls.Add("idle flush"));
				Assert.Equal(new[] { "idle flush" }, calls);

				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response => calls.Add("answer"));
				Env.netflow.FlushOperationsQueue(() => calls.Add("flush"));
				// With a command pending, the flush callback is held back until after that
				// command's listener, giving idle flush, answer, flush once the frame runs.
				Assert.Single(calls);

				EngineHost.RunFrame();
				Assert.Equal(new[] { "idle flush", "answer", "flush" }, calls);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ListenerExceptionsAreHandledWhileHandlingIsOnAndAUniqueCommandReplacesTheQueuedOne()
		{
			TestGame.Boot();
			try
			{
				int answered = 0;
				// The first listener throws; with handling on as after Boot, the throw does not
				// reach EngineHost and the second listener still runs in the same frame.
				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response => { throw new InvalidOperationException("listener"); });
				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response => answered++);
				EngineHost.RunFrame();
				// Caught by the netflow (shown as a network error): the next command still gets its answer.
				Assert.Equal(0, EngineHost.ExceptionCount);
				Assert.Equal(1, answered);

				// During a mission the exception goes up to the crash reporter; the command after it
				// is answered on the next frame.
				Env.netflow.DisableExceptionsHandling();
				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response => { throw new InvalidOperationException("listener"); });
				Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response => answered++);
				EngineHost.RunFrame();
				// With handling off, the throw reaches EngineHost, raising ExceptionCount to 1,
				// and the second listener does not run in this frame, so answered stays at 1 until
				// the next frame makes it 2.
				Assert.Equal(1, EngineHost.ExceptionCount);
				Assert.Equal(1, answered);
				EngineHost.RunFrame();
				Assert.Equal(2, answered);
				// Turned back on so the unique-command checks below run under the same handling as
				// after Boot.
				Env.netflow.EnableExceptionsHandling();

				// Of two unique commands of one domain still waiting, only the last is sent.
				object domain = new object();
				List<string> partner = new List<string>();
				// The extra arguments are a domain object and a true flag; a later send under the
				// same domain object replaces the waiting one, so "first" is dropped while the
				// send under a fresh object survives, leaving other domain then second.
				Env.cgs.SendCmd_checkPartnerCurrency(new Cmd_checkPartnerCurrency.Request.Parameters(), response => partner.Add("first"), domain, true);
				Env.cgs.SendCmd_checkPartnerCurrency(new Cmd_checkPartnerCurrency.Request.Parameters(), response => partner.Add("other domain"), new object(), true);
				Env.cgs.SendCmd_checkPartnerCurrency(new Cmd_checkPartnerCurrency.Request.Parameters(), response => partner.Add("second"), domain, true);
				EngineHost.RunFrame();
				Assert.Equal(new[] { "other domain", "second" }, partner);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ChangeNicknameAnswersInvalidForABlankNameAndNotEnoughMoneyWithoutHc()
		{
			TestGame.Boot();
			try
			{
				List<Cmd_changeNickname.Response.Code> results = new List<Cmd_changeNickname.Response.Code>();
				// Kept so each failing change can be checked to leave the nickname untouched.
				string nickname = State.nickname;

				// An all-space name is rejected as INVALID_NICKNAME instead of being stored.
				Env.play.ChangeNickname("   ", response => results.Add(response.result));
				TestGame.RunUntil(() => results.Count == 1, 5);
				Assert.Equal(Cmd_changeNickname.Response.Code.INVALID_NICKNAME, results[0]);
				Assert.Equal(nickname, State.nickname);

				// Once the free change is spent, the next costs 50 hc.
				Rules.ConsumeResourceForChangeNickname();
				// Spends down to exactly 49 hc: with 50 hc the call consumes 50 - 49 = 1, leaving
				// one short of the 50 the paid change costs.
				Rules.ConsumeCurrency(CountableItemType.hc, State.Inventory.HardCurrency - 49);
				Env.play.ChangeNickname("Falcon", response => results.Add(response.result));
				TestGame.RunUntil(() => results.Count == 2, 5);
				Assert.Equal(Cmd_changeNickname.Response.Code.NOT_ENOUGH_MONEY, results[1]);
				Assert.Equal(nickname, State.nickname);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// A command of the server's that the offline build has no answer for.
		/// </summary>
		internal class UnknownCmd : Cmd
		{
			/// <summary>
			/// Its request names a command the offline server has no handler for.
			/// </summary>
			class Request : CmdRequest
			{
				public override string command { get { return "unknownCommand"; } }
			}

			/// <summary>
			/// Set only by HandleResponse, so it stays false while no reply ever reaches the
			/// command.
			/// </summary>
			public bool answered;

			public UnknownCmd()
			{
				BuildRequest(new Request());
			}

			protected override CmdFlow GetFlow()
			{
				return CmdFlow.Question;
			}

			protected override object BuildResponse(string response)
			{
				// Decodes any reply as a plain BaseResponse, using the same short-name namespace
				// as game states.
				return JSONCodec.Decode<BaseResponse>(response, ServerTypes);
			}

			protected override void HandleResponse()
			{
				answered = true;
			}
		}

		[Fact]
		public void ACommandTheOfflineServerCantAnswerGetsNoReplyAndFailsAsOneTheServerDoesntAnswer()
		{
			TestGame.Boot();
			try
			{
				// With the auto resolver off (a dialog waits for the reply), it fails at once.
				Env.netflow.DisableAutoResolver();
				UnknownCmd waited = Env.cgs.Send(new UnknownCmd());
				EngineHost.RunFrame();
				Assert.Equal(CmdState.Failed, waited.state);
				Env.netflow.EnableAutoResolver();

				// Otherwise it is asked again, three times, then fails.
				UnknownCmd cmd = Env.cgs.Send(new UnknownCmd());
				// The state is checked after each of three frames, where it stays PendingForStart;
				// only the fourth frame marks it Failed.
				for (int frame = 0; frame < 3; frame++)
				{
					EngineHost.RunFrame();
					Assert.Equal(CmdState.PendingForStart, cmd.state);
				}
				EngineHost.RunFrame();
				Assert.Equal(CmdState.Failed, cmd.state);
				// Neither command reached HandleResponse, and the failure raised no exception.
				Assert.False(waited.answered || cmd.answered);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Watchdog

		[Fact]
		public void AnExpiredTimedItemIsAppliedRemovedAndAnnounced()
		{
			TestGame.Boot();
			// Subscribed before the items are added so no expiry is missed, and unsubscribed in
			// finally so the messenger keeps no reference into later tests.
			ExpiredItems expired = new ExpiredItems();
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(expired);
			try
			{
				DateTime now = Env.serverTime.UtcNow;
				// A base upgrade on a timer, a limited-time offer, and an upgrade not due yet.
				Rules.AddWatchdogItem("si_bu_ai_1", now.AddSeconds(-1));
				Rules.AddWatchdogItem("lto_starter", now.AddSeconds(-1));
				Rules.AddWatchdogItem("si_bu_economy_1", now.AddHours(1));
				Assert.False(Rules.IsUpgradePurchaised("base_1", "bu_ai_1"));

				EngineHost.RunFrame();

				// Both due items are announced in the order they were added; expiring si_bu_ai_1
				// marks bu_ai_1 as bought on base_1, and both are removed while the item due in an
				// hour stays.
				Assert.Equal(new[] { "si_bu_ai_1", "lto_starter" }, expired.ids);
				Assert.True(Rules.IsUpgradePurchaised("base_1", "bu_ai_1"));
				Assert.Null(Rules.GetWatchdogItem("si_bu_ai_1"));
				Assert.Null(Rules.GetWatchdogItem("lto_starter"));
				Assert.NotNull(Rules.GetWatchdogItem("si_bu_economy_1"));
				Assert.False(Rules.IsUpgradePurchaised("base_1", "bu_economy_1"));
				// The range allows for time passed since now was read; an item already removed
				// reports 0 seconds.
				Assert.InRange(Env.watchdog.GetSecondsToEndWatchdog("si_bu_economy_1"), 3590f, 3600f);
				Assert.Equal(0f, Env.watchdog.GetSecondsToEndWatchdog("si_bu_ai_1"));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				GameMessenger.UnsubscribeFromAll(expired);
				TestGame.Quit();
			}
		}

		#endregion

		#region Game state

		[Fact]
		public void TheOfflineServerKeepsTheStateAcrossARestartAndANewStartOnTheSameDataFolder()
		{
			TestGame.Boot();
			// Kept so the later Boot can start the program again on the same persistent data
			// folder.
			string dataFolder = EngineHost.PersistentDataPath;
			try
			{
				// A weapon bought: the offline server hears of it and keeps the state.
				Env.play.BuyWeapon(Env.play.reference.Get<StoreItemRef>("si_w_assault_01"), CountableItemType.sc, 500, true);
				EngineHost.RunFrame();
				// Soft currency after the purchase, compared again after the new start.
				long sc = State.Inventory.SoftCurrency;

				// A soft restart loads the state again: startSession answers with the kept one.
				Env.Restart();
				// The restart completes over frames, so RunUntil waits for the GameStarted flag
				// with a limit of 600.
				TestGame.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 600);
				Assert.True(State.Inventory.HasWeapon("w_assault_01"));

				// So does the next start of the program on the same data folder.
				TestGame.Quit();
				// The second Boot sees only what the offline server wrote to the folder, and the
				// weapon and soft currency are still there.
				TestGame.Boot(dataFolder);
				Assert.True(State.Inventory.HasWeapon("w_assault_01"));
				Assert.Equal(sc, State.Inventory.SoftCurrency);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void GameStateRoundTripsThroughJsonWithItsSubclassesByShortName()
		{
			TestGame.Boot();
			try
			{
				// Built with DateTimeKind.Utc; the test expects the exact value back after
				// decoding.
				DateTime completed = new DateTime(2015, 4, 1, 7, 32, 30, DateTimeKind.Utc);
				// A fresh initial state built from the reference data, separate from the live
				// State.
				GameState state = GameStateFactory.CreateInitial(Env.play.reference);
				state.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("Mission_1"));
				state.PlayerData.CompletedMissions_02.Add(new CompletedRepeatableMissionData("Mission_4", completed));
				state.endlessModeHiScorePerFloor[5] = 700;

				string json = JSONCodec.Encode(state, true);
				Assert.Contains("\"$type\":\"CompletedRepeatableMissionData\"", json);
				GameState decoded = JSONCodec.Decode<GameState>(json, ServerTypes);

				// Re-encoding the decoded state yields identical text, so no field is lost; the
				// checks below confirm initial values (1000 sc, 3 medkits, tutorial at Start) and
				// that element 1 decodes as the subclass.
				Assert.Equal(json, JSONCodec.Encode(decoded, true));
				Assert.Equal(GameStateVersioning.VERSION_5_0_2, decoded.version);
				Assert.Equal(1000, decoded.Inventory.SoftCurrency);
				Assert.Equal(3, decoded.Inventory.GetCountableItemCount("medkit"));
				Assert.Equal(TutorialData.Step.Start, decoded.TutorialData.GetCurrentStep());
				CompletedRepeatableMissionData repeatable = Assert.IsType<CompletedRepeatableMissionData>(decoded.PlayerData.CompletedMissions_02[1]);
				Assert.Equal(completed, repeatable.CompletionTime);
				Assert.Equal(700, decoded.endlessModeHiScorePerFloor[5]);

				// The short class names are looked up under the given namespace only.
				Assert.ThrowsAny<Exception>(() => JSONCodec.Decode<GameState>(json, "Zenmetor.JSON."));
				// Text that isn't JSON throws as well, rather than yielding a state.
				Assert.ThrowsAny<Exception>(() => JSONCodec.Decode<GameState>("not json", ServerTypes));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AnOlderSaveIsConvertedStepByStepToTheNewestVersion()
		{
			TestGame.Boot();
			try
			{
				// A 4.0.1 save: 32-bit currencies and countables, level kept only as experience, upgrades as lists.
				JObject save = JObject.Parse(JSONCodec.Encode(GameStateFactory.CreateInitial(Env.play.reference), true));
				save["version"] = GameStateVersioning.VERSION_4_0_1;
				JObject inventory = (JObject)save["Inventory"];
				// The 64-bit fields are emptied and the old 32-bit fields set, so the 1234 sc, 7
				// hc and 9 medkits asserted below must come through conversion.
				inventory["_softCurrency64"] = 0;
				inventory["_softCurrency"] = 1234;
				inventory["_hardCurrency"] = 7;
				inventory["_countableItems64"] = new JObject();
				inventory["_countableItems"] = new JObject(new JProperty("medkit", 9));
				inventory["_weaponUpgrades"] = new JArray("wu_sniper_01_damage_1");
				inventory["_baseUnitSetsUpgrades"] = new JArray("bu_health_1");
				JObject player = (JObject)save["PlayerData"];
				// Level is present only as Experience; the test expects 300 experience to convert
				// to level 3, and SupplyCount to move into SupplyCountNew.
				player["Experience"] = 300;
				player["SupplyCount"] = 12;
				GameState old = JSONCodec.Decode<GameState>(save.ToString(), ServerTypes);

				GameState state = GameStateVersioning.ConvertToNewest(old, Env.play.reference);

				Assert.Equal(GameStateVersioning.VERSION_5_0_2, state.version);
				Assert.Equal(1234, state.Inventory.SoftCurrency);
				Assert.Equal(7, state.Inventory.HardCurrency);
				Assert.Equal(9, state.Inventory.GetCountableItemCount("medkit"));
				Assert.Equal(3, state.PlayerData.Level);
				Assert.Equal(12, state.PlayerData.SupplyCountNew);
				// Each old list entry becomes an upgrade attached to its owner, weapon w_sniper_01
				// or base_1, and the old upgrade list ends empty.
				Assert.True(state.Inventory.HasUpgrade("w_sniper_01", "wu_sniper_01_damage_1"));
				Assert.True(state.Inventory.HasUpgrade("base_1", "bu_health_1"));
				Assert.Empty(state.Inventory.GetAllOldUpgrades());

				// The newest version is left as it is; a very old save still in the tutorial starts over.
				Assert.Same(state, GameStateVersioning.ConvertToNewest(state, Env.play.reference));
				old = JSONCodec.Decode<GameState>(save.ToString(), ServerTypes);
				// Under VERSION_0_2_0 the edited save is replaced by an initial state: the 1234 sc
				// is gone and 1000 sc, 50 hc and 5 part_drone_01 return, with the tutorial at
				// Start.
				old.version = GameStateVersioning.VERSION_0_2_0;
				GameState restarted = GameStateVersioning.ConvertToNewest(old, Env.play.reference);
				Assert.Equal(GameStateVersioning.VERSION_5_0_2, restarted.version);
				Assert.Equal(1000, restarted.Inventory.SoftCurrency);
				Assert.Equal(50, restarted.Inventory.HardCurrency);
				Assert.Equal(5, restarted.Inventory.GetCountableItemCount("part_drone_01"));
				Assert.Equal(TutorialData.Step.Start, restarted.TutorialData.GetCurrentStep());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion
	}
}
