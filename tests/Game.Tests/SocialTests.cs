/*
 * Tests the online side of the offline build: how long the connection takes, nickname changes
 * through two dialogs, log-in and invite replies with nobody signed in, the device's mailbox,
 * leaderboard events and their expiry, the menu's event button and the social screen. Each test
 * boots the game, either directly or through TestPrefabs, which can also load the menu. It then
 * drives the game by calling its methods and running frames until a condition holds, and each test
 * quits in its finally block. The tests share static state (Env, PlayerPrefs and the objects found
 * in the scene), so each one relies on Quit to clear what the previous test left behind.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Services;
using UnityEngine;
using Xunit;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using JSONCodec = Zenmetor.JSON.JSONCodec;

namespace Game.Tests
{
	/// <summary>
	/// The online side of the offline build: the cloud client (ZenmetorOnOffline over a Gluon without a server), the
	/// device's mailbox (MailOffline), the leaderboards' timed events and the social screen.
	/// </summary>
	public class SocialTests
	{
		/// <summary>
		/// Passed to JSONCodec.Decode together with a mail body. It ends in a dot, so it reads as
		/// the start of a qualified type name in the game's server namespace.
		/// </summary>
		private const string BODY_TYPES_NAMESPACE = "Zenmetor.ContractKiller3.Game.Server.";

		#region The cloud client

		[Fact]
		public void TheOfflineConnectionIsEstablishedAfterAboutASecondOfFrames()
		{
			TestGame.Boot();
			try
			{
				// Connect only starts the connection. It is not yet established when the call
				// returns, and running frames is what completes it.
				Env.gluon.Connect();
				Assert.False(Env.gluon.IsConnectionEstablished());

				// The loop stops at 90 frames so that a connection that never comes up cannot hang
				// the test. The elapsed time is frames × unscaledDeltaTime: for example, 60 frames
				// at 1/60 s gives 1.0 s, which falls inside the range 0.95–1.2.
				int frames = 0;
				while (!Env.gluon.IsConnectionEstablished() && frames < 90)
				{
					EngineHost.RunFrame();
					frames++;
				}
				Assert.InRange(frames * Time.unscaledDeltaTime, 0.95f, 1.2f);
				// The first connection registers the device.
				Assert.Equal("True", PlayerPrefs.GetString(ZenmetorOn.GLUON_REGISTER_KEY, string.Empty));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Account

		/// <summary>
		/// A click on the dialog's button: its trigger runs the dialog's handler.
		/// </summary>
		private static void Press(GameObject button)
		{
			// Calls the trigger's OnClick directly, without simulated input. The other tests tap
			// through TestPrefabs.Tap instead.
			button.GetComponent<UIEventTrigger>().OnClick();
		}

		[Fact]
		public void TheNicknameDialogRefusesATooShortNameItselfAndItsOKChangesAGoodOneAndSpendsTheFreeChange()
		{
			TestGame.Boot();
			try
			{
				GameState state = Env.play.rules.gameState;
				string nickname = state.nickname;
				int changed = 0;
				// As the PvP landing screen opens it: the screen is told of the new name.
				NicknameDialog dialog = NicknameDialog.Create(new GameObject("PVPLandingScreen"), () => changed++);
				// One frame lets the dialog fill its input with the current nickname before the
				// test reads it.
				EngineHost.RunFrame();
				Assert.Equal(nickname, dialog.InputControl.value);

				// The dialog refuses the three-letter name by itself: an error dialog appears and
				// the nickname is unchanged. The five-letter name below passes.
				dialog.InputControl.value = "Vip";
				Press(dialog.transform.Find("ButtonOK").gameObject);
				StandardDialog error = UnityEngine.Object.FindObjectOfType<StandardDialog>();
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_NICKNAME_TOO_SHORT"), error.Text.currentText);
				Press(error.ButtonOK);
				EngineHost.RunFrame();
				Assert.Equal(nickname, state.nickname);

				dialog.InputControl.value = "Viper";
				Press(dialog.transform.Find("ButtonOK").gameObject);
				// Once the change is done the dialog destroys itself. Unity's overloaded == makes
				// a destroyed object compare equal to null, so RunUntil waits for that.
				TestGame.RunUntil(() => dialog == null, 5);
				Assert.Equal("Viper", state.nickname);
				Assert.Equal(1, changed);
				// The first change was free; the next costs hc.
				Assert.Equal(50, Env.play.rules.GetChangeNicknamePrice());
				// Hard currency is still 50 because the first change cost nothing. The price of
				// the next change is also 50.
				Assert.Equal(50, Env.play.rules.HardCurrency);
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ThePvpPanelsNameChangesTheNicknameForItsPrice()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				GameState state = Env.play.rules.gameState;
				// The free change is spent: the next costs 50 hc, all the player has.
				state.nicknameChanged = true;
				Assert.Equal(50, Env.play.rules.HardCurrency);
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();
				PVPLandingScreen landing = TestPrefabs.Open<PVPLandingScreen>(menu.BottomBoard.OnPVPTapped);

				TestPrefabs.Tap(landing.CommonPanel.Name.gameObject);
				EngineHost.RunFrame();
				ChangeNicknameDialog dialog = UnityEngine.Object.FindObjectOfType<ChangeNicknameDialog>();
				Assert.Equal(state.nickname, dialog.InputControl.value);
				Assert.False(dialog.OkButtonFree.activeSelf);
				Assert.Equal("50", dialog.price.currentText);
				// The unchanged name can't be bought.
				Assert.False(dialog.OkButtonBuy.GetComponent<Collider>().enabled);

				dialog.InputControl.value = "Viper";
				// A frame after the input changes lets the dialog enable the buy button's
				// collider. With the unchanged name, that collider was off.
				EngineHost.RunFrame();
				TestPrefabs.Tap(dialog.OkButtonBuy);
				TestGame.RunUntil(() => dialog == null, 5);
				Assert.Equal("Viper", state.nickname);
				Assert.Equal(0, Env.play.rules.HardCurrency);
				// After the purchase, the PvP panel's label shows the new name without being
				// reopened.
				Assert.Equal("Viper", landing.CommonPanel.Name.currentText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void WithNobodySignedInTheFacebookLogInGivesNoRewardAndTheServerRefusesAnInvite()
		{
			TestGame.Boot();
			try
			{
				GameState state = Env.play.rules.gameState;
				long hc = Env.play.rules.HardCurrency;
				long sc = Env.play.rules.SoftCurrency;

				// The social screen's log-in and invite, as it calls them once the Facebook dialog closes.
				Cmd_fbLogin.Response login = null;
				// Both requests are sent before any waiting, so a single RunUntil waits for both
				// replies.
				Env.play.FBLogin(response => login = response);
				Cmd_fbMessage.Response invite = null;
				Env.play.FBInvite(new[] { "friend" }, response => invite = response);
				TestGame.RunUntil(() => login != null && invite != null, 5);

				// With nobody signed in, no ids are recorded, no hard currency and no purchase
				// dialog are given, and the invite comes back with the result ERROR and no soft
				// currency.
				Assert.Empty(state.facebookIDs);
				Assert.Equal(hc, Env.play.rules.HardCurrency);
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<IAPPurchaisedDialog>());
				Assert.Equal("ERROR", invite.result);
				Assert.Equal(sc, Env.play.rules.SoftCurrency);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Mail

		[Fact]
		public void AReceivedBattleReportIsReadUnreadThenMarkedReadAndStaysSoInTheDevicesMailbox()
		{
			TestGame.Boot();
			try
			{
				var subjects = new List<string> { Consts.DEFENSE_MAIL_SUBJECT };
				// Puts one battle report into the device's mailbox. The decoded body below shows
				// it as a win.
				MailOffline.TestReceiveMessage();

				GetMailResponse unread = null;
				// The callback runs before GetMail returns, since its result is read on the next
				// line. Judging by the two calls, false asks for unread mail only and true asks
				// for all mail.
				Env.mail.GetMail(r => unread = r, null, 0, false, subjects);
				MailMessage report = Assert.Single(unread.messages);
				Assert.False(report.isRead);
				Assert.True(JSONCodec.Decode<DefenseBody>(report.body, BODY_TYPES_NAMESPACE).hadWin);

				bool marked = false;
				Env.mail.MarkAsReadZenmetorOn(report.id, () => marked = true);
				Assert.True(marked);
				// A mail the mailbox doesn't hold is not marked.
				Env.mail.MarkAsReadZenmetorOn("no-such-mail", () => Assert.Fail("marked an unknown mail"));

				Env.mail.GetMail(r => unread = r, null, 0, false, subjects);
				Assert.Empty(unread.messages);
				GetMailResponse all = null;
				// A fresh MailOffline reads the same stored mailbox, which shows that the read
				// flag was saved and not just held by Env.mail.
				new MailOffline().GetMail(r => all = r, null, 0, true, subjects);
				MailMessage stored = Assert.Single(all.messages);
				Assert.Equal(report.id, stored.id);
				Assert.True(stored.isRead);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ACurrencyMailIsPaidOnceThoughPolledAgainAndComesAgainWhenDeclined()
		{
			TestGame.Boot();
			try
			{
				// The mailbox as the device keeps it, with one unread gift of 25 hc.
				TestGame.SendMail("gift-1", Consts.CURRENCY_MAIL_SUBJECT, new CurrencyNotifyBody { gainHc = 25 });
				long hc = Env.play.rules.HardCurrency;

				// The landing screen polls the mailbox each time it opens.
				Env.localMail.ShowLocalMail();
				Env.localMail.ShowLocalMail();
				HardCurrencyDialog offered = Assert.Single(UnityEngine.Object.FindObjectsOfType<HardCurrencyDialog>());
				Assert.Equal("25", offered.Amount.currentText);
				// Closing the dialog declines the gift: nothing is paid, and the mail stays in
				// place, so the next poll offers it again.
				TestPrefabs.Tap(offered.transform.Find("CloseButton").gameObject);
				EngineHost.RunFrame();
				Assert.Equal(hc, Env.play.rules.HardCurrency);

				Env.localMail.ShowLocalMail();
				offered = Assert.Single(UnityEngine.Object.FindObjectsOfType<HardCurrencyDialog>());
				// ButtonNext accepts the gift. Flushing the operations queue and waiting for its
				// callback lets the payment go through before the balance is checked.
				TestPrefabs.Tap(offered.transform.Find("ButtonNext").gameObject);
				bool flushed = false;
				Env.netflow.FlushOperationsQueue(() => flushed = true);
				TestGame.RunUntil(() => flushed, 10);
				Assert.Equal(hc + 25, Env.play.rules.HardCurrency);

				// A third poll offers nothing, and the balance stays at +25, so an accepted gift
				// is paid only once.
				Env.localMail.ShowLocalMail();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<HardCurrencyDialog>());
				Assert.Equal(hc + 25, Env.play.rules.HardCurrency);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region Leaderboards

		[Fact]
		public void TheOfflineServerListsTheEventsTheReferenceSchedulesNow()
		{
			TestGame.Boot();
			try
			{
				// The shipped overrides run the PvP event and its bracket event every week, from Monday
				// 00:00 UTC to the next, and the clan war season for four weeks from 4 January 2016 on.
				bool synced = false;
				Env.leaderboards.SyncIfNeeded(() => synced = true);
				TestGame.RunUntil(() => synced, 5);
				DateTime now = Env.serverTime.UtcNow;
				// Computes how many days have passed since Monday: (DayOfWeek + 6) % 7 gives
				// Monday 1 → 0, Wednesday 3 → 2 and Sunday 0 → 6, then subtracts that from today's
				// date.
				DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
				// Integer division rounds the whole days since the season origin down to a
				// multiple of 28. For example, 45 days gives 28, so the season started 28 days
				// after the origin and ends 28 days after that.
				DateTime seasonStart = new DateTime(2016, 1, 4).AddDays((now - new DateTime(2016, 1, 4)).Days / 28 * 28);

				foreach (EventType eventType in new[] { EventType.PVPEvent, EventType.PVPBracketEvent })
				{
					LeaderboardInfo info = Env.leaderboards.GetCurrentEventLeaderboardinfo(eventType);
					Assert.Equal(monday, info.start);
					Assert.Equal(monday.AddDays(7), info.end);
				}
				Assert.Equal("pvp_event_1", Env.play.rules.gameState.PlayerData.CurrentEventName);
				Assert.Equal("pvp_bracket_event_1", Env.play.rules.gameState.PlayerData.CurrentBracketEventName);
				LeaderboardInfo season = Env.leaderboards.GetCurrentEventLeaderboardinfo(EventType.ClanWarsSeasonEvent);
				Assert.Equal("clan_war_season_1", season.leaderboard);
				Assert.Equal(seasonStart, season.start);
				Assert.Equal(seasonStart.AddDays(28), season.end);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ASyncedEventIsCurrentWithItsRemainingTimeAndIsGoneOnceItEnds()
		{
			TestGame.Boot();
			try
			{
				// The server's sync answer lists only the PvP event's leaderboard, ending in a moment.
				DateTime end = Env.serverTime.UtcNow.AddSeconds(1.5);
				// Replaces the sync reply's list with a single leaderboard that ends 1.5 s from
				// now. The test relies on this handler seeing the reply before the leaderboards
				// read it.
				Env.netflow.cmdResponseReceived += response =>
				{
					Cmd_leaderboardsSync.Response sync = response as Cmd_leaderboardsSync.Response;
					if (sync != null)
					{
						sync.activeLeaderboards.Clear();
						sync.activeLeaderboards.Add(new LeaderboardInfo { leaderboard = "pvp_event_1", leaderboardZenmetorOnName = "pvp_event_1_lb", start = end.AddDays(-1), end = end });
					}
				};
				var remaining = new Dictionary<EventType, TimeSpan?>();
				// Records the latest remaining time for each event type, so the test can check
				// below that an ended event reports null.
				Env.leaderboards.OnNewSecond += (left, eventType) => remaining[eventType] = left;

				bool synced = false;
				Env.leaderboards.SyncIfNeeded(() => synced = true, true);
				TestGame.RunUntil(() => synced, 10);
				Assert.Equal("pvp_event_1", Env.leaderboards.GetCurrentEventId(EventType.PVPEvent));
				Assert.Equal("pvp_event_1_lb", Env.leaderboards.GetCurrentEventZenmetorOnName(EventType.PVPEvent));
				Assert.Same(Env.play.reference.Get<PVPEventRef>("pvp_event_1"), Env.leaderboards.GetCurrentEventRef(EventType.PVPEvent));
				// The range allows for the time the sync itself took out of the 1.5 s.
				Assert.InRange(Env.leaderboards.GetCurrentEventRemainingTime(EventType.PVPEvent).Value, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(1.5));
				Assert.Null(Env.leaderboards.GetCurrentEventRemainingTime(EventType.PVPBracketEvent));

				// Past its end the event is over, though the server's answer still lists it.
				TimeSpan wait = end - Env.serverTime.UtcNow + TimeSpan.FromMilliseconds(100);
				Thread.Sleep(wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
				// Two frames give the per-second update a chance to notice that the event has
				// ended and to report it.
				EngineHost.RunFrame();
				EngineHost.RunFrame();
				Assert.Null(Env.leaderboards.GetCurrentEventId(EventType.PVPEvent));
				Assert.Null(Env.leaderboards.GetCurrentEventRemainingTime(EventType.PVPEvent));
				Assert.Null(remaining[EventType.PVPEvent]);
				Assert.Empty(Env.leaderboards.GetCurrentPVPEventsRefs());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>The menu scene's PvP event button, with its timer.</summary>
		private const string EventButtonPath = "Test/PVPEventButton";
		/// <summary>
		/// Single-quoted JSON describing the button's prefab. EventState and TimerLabel point at
		/// the child objects built below by their path from the root, and the timer carries a label
		/// and its localization.
		/// </summary>
		private const string EventButtonJson = "{'name':'PVPEventButton','components':[{'$type':'Zenmetor.ContractKiller3.PVPEventButtonInfo'," +
			"'EventState':'#State','TimerLabel':'#State/Timer'}],'children':[{'name':'State','children':[" +
			"{'name':'Timer','components':[{'$type':'UILabel'},{'$type':'LabelLocalization'}]}]}]}";

		[Fact]
		public void TheMenusEventButtonAnnouncesEachRunningPvpEventWithItsRulesOnceAndTheirOKLeadsToThePvpScreen()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				// Registers the menu and the event button under their paths, so that
				// LoadAndInstantiate can find the button.
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu, EventButtonPath, EventButtonJson);
				Env.play.rules.gameState.nicknameChanged = true;
				TestPrefabs.OpenMenu<LandingScreen>();
				Utils.LoadAndInstantiate(EventButtonPath);

				// As it shows, the global event's rules (the content it names); the next second, the bracket event's (the
				// default content). Each OK leads to the PvP landing screen.
				foreach (string content in new[] { "PvPEventRules", "PVPEventRulesContent" })
				{
					PVPEventRulesDialog rules = UnityEngine.Object.FindObjectOfType<PVPEventRulesDialog>();
					Assert.Equal(content == "PvPEventRules" ? "Arena rules" : "Bracket arena rules", rules.Title.currentText);
					Assert.Equal(content + "(Clone)", rules.ScrollView.GetComponentInChildren<PVPEventRulesDialogContent>().name);
					TestPrefabs.Open<PVPLandingScreen>(() => TestPrefabs.Tap(rules.transform.Find("ButtonOK").gameObject));
					// Sleeping just over a second lets the button's next per-second check announce
					// the next event.
					Thread.Sleep(1100);
					EngineHost.RunFrame();
				}
				// Each was announced once: the next second shows none.
				Assert.Null(UnityEngine.Object.FindObjectOfType<PVPEventRulesDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion

		#region The social screen

		[Fact]
		public void TheSocialScreenOpenedFromTheBottomBoardShowsItsBattleLogPage()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();

				SocialScreen social = TestPrefabs.Open<SocialScreen>(menu.BottomBoard.OnSocialTapped);
				Assert.Equal(BottomBoard.Category.Social, menu.BottomBoard.Selected);
				// Its first tab and page, the battle log, are shown, and no other page.
				Assert.Same(social.TabControl.Items[0], social.TabControl.SelectedItem);
				ScreenPage shown = Assert.Single(social.Pages, page => page.gameObject.activeSelf);
				Assert.Equal(SocialScreenPage.PageType.BattleLog, ((SocialScreenPage)shown).TypeOfPage);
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
