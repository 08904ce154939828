using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Races;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Diagnostics;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Game.Tests
{
	/// <summary>
	/// Clans and clan wars: contributions with their daily limit, the hex war field, its pre-filling, the war season
	/// and its end's reward, the clans screen, the rank rules, a promotion and a refused kick from a member's profile. The offline build is in no clan
	/// (clans live on the server), so each test gives the booted game a clan made by ClanRules.CreateClan, as the clan
	/// sync would, with the local player "me" as its leader.
	/// </summary>
	public class ClanTests
	{
		private PlayerInfo _loggedOut;

		/// <summary>
		/// Boots the game (without the main tutorial, as the menu's screens need it, if asked, or launched with a link)
		/// and logs the player in.
		/// </summary>
		private void Boot(bool withoutTutorial = false, string launchLink = null)
		{
			if (launchLink != null)
			{
				PlatformTests.BootLaunchedWith(launchLink);
			}
			else if (withoutTutorial)
			{
				TestPrefabs.BootWithoutTutorial(null);
			}
			else
			{
				TestGame.Boot();
			}
			// The player's id on the online service, as a log-in fills it.
			_loggedOut = Gluon.Instance.playerInfo;
			Gluon.Instance.playerInfo = new PlayerInfo("me", "Me");
		}

		private void Quit()
		{
			Gluon.Instance.playerInfo = _loggedOut ?? new PlayerInfo();
			TestGame.Quit();
		}

		private static ClanState NewClan(params ClanMemberState[] others)
		{
			ClanRules rules = Env.clan.rules;
			ClanState clan = rules.CreateClan(0, "Hawks", string.Empty, string.Empty, ClanState.JoinType.AnyoneCanJoin, 1, 0, Env.clan.API.PlayerInfo);
			rules.SetState(clan);
			foreach (ClanMemberState member in others)
			{
				rules.AddToClan(member);
			}
			return clan;
		}

		private static ClanMemberState Member(string id, ClanMemberState.Rank rank, long power = 0)
		{
			return new ClanMemberState { player_info = new PlayerInfo(id, id), rank = rank, attackPower = power };
		}

		#region Contributions

		[Fact]
		public void ContributingCurrencyGivesTheClanXpChargesThePriceAndLevelsTheClanUp()
		{
			Boot();
			try
			{
				NewClan();
				PlayRules play = Env.play.rules;
				long sc = play.SoftCurrency;
				long hc = play.HardCurrency;
				int levelUps = 0;

				// 120 clan XP at 2 sc each take the clan past level 2's 100.
				Env.clan.ContributeCurrency(CountableItemType.sc, 120, () => levelUps++);
				Assert.Equal(120, Env.clan.rules.GetClanXP());
				Assert.Equal(2, Env.clan.rules.GetClanLevel());
				Assert.Equal(1, levelUps);
				Assert.Equal(sc - 240, play.SoftCurrency);
				Assert.Equal(120, play.GetPersonalRules().GetContributionXP());
				Assert.Equal(120, Env.clan.rules.GetContributedToday());

				// 10 XP at 0.25 hc cost 2.5, rounded up; the level stays, so no level-up.
				Env.clan.ContributeCurrency(CountableItemType.hc, 10, () => levelUps++);
				Assert.Equal(130, Env.clan.rules.GetClanXP());
				Assert.Equal(hc - 3, play.HardCurrency);
				Assert.Equal(1, levelUps);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void AMemberOpensTheContributionScreenByALinkAndContributesCash()
		{
			Boot(launchLink: "ck3://open?screen=ClanContributionScreen");
			try
			{
				NewClan();
				long sc = Env.play.rules.SoftCurrency;
				ScreensManager.StartFrom<LandingScreen>();
				ClanContributionScreen screen = TestPrefabs.Open<ClanContributionScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));

				// The currency tab shows its page, where the player picks cash and drags the slider to 60 of the day's
				// 150 clan XP, for 120 sc.
				TestPrefabs.Tap(screen.TabControl.InitiallySelectedItem.gameObject);
				ClanContributionCurrencyPage page = (ClanContributionCurrencyPage)screen.Pages[0];
				page.currencyFilter.value = "Cash";
				page.currencySlider.value = 0.4f;
				Assert.Equal("120", page.currencyLabel.nonLocalizedText);

				TestPrefabs.Tap(screen.contributeButton);
				Assert.Equal(sc - 120, Env.play.rules.SoftCurrency);
				Assert.Equal(60, Env.clan.rules.GetClanXP());
				Assert.Equal("60 / 100", screen.levelingBar.xpLabel.nonLocalizedText);
				Assert.Equal("Thank you!", Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>()).Title.nonLocalizedText);

				// The personal contribution's details list the contribution levels above the player's.
				TestPrefabs.Tap(screen.transform.Find("PersonalContribution/Details").gameObject);
				PersonalContributionInfoDialog details = Assert.Single(UnityEngine.Object.FindObjectsOfType<PersonalContributionInfoDialog>());
				Assert.Equal("You have contributed 60 clan XP.\nYour contribution level is 0.", details.firstMessageLabel.nonLocalizedText);
				Assert.Equal(new[] { "1", "2" }, details.GetComponentsInChildren<PersonalContributionLevelInfoPlate>().Select(p => p.levelLabel.nonLocalizedText));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void ContributionAvailabilityNamesEachRefusalAndTheTopLevelCapsTheXp()
		{
			Boot();
			try
			{
				ClanRules rules = Env.clan.rules;
				Assert.Equal(ContributionResult.ResultType.NoClan, rules.GetCurrencyContributionAvailability(CountableItemType.sc, 10));

				ClanState clan = NewClan();
				Assert.Equal(ContributionResult.ResultType.ZeroCXP, rules.GetCurrencyContributionAvailability(CountableItemType.sc, 0));
				// The player has 50 hc: 201 XP cost 50.25, rounded up to 51; 200 XP are affordable but over the
				// daily limit of 150.
				Assert.Equal(ContributionResult.ResultType.InsufficientResources, rules.GetCurrencyContributionAvailability(CountableItemType.hc, 201));
				Assert.Equal(ContributionResult.ResultType.ExceedsDailyLimit, rules.GetCurrencyContributionAvailability(CountableItemType.hc, 200));
				Assert.Equal(ContributionResult.ResultType.Ok, rules.GetCurrencyContributionAvailability(CountableItemType.sc, 150));

				// Past the top level's 300 XP nothing more is stored, and contributing is refused.
				clan.exp = 250;
				rules.ContributeCurrency(CountableItemType.sc, 100);
				Assert.Equal(300, rules.GetClanXP());
				Assert.Equal(3, rules.GetClanLevel());
				Assert.Equal(ContributionResult.ResultType.MaximumLevelReached, rules.GetCurrencyContributionAvailability(CountableItemType.sc, 10));
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void TheDailyLimitTrimsTheXpNotThePriceUntilAPaidResetOrANewDay()
		{
			Boot();
			try
			{
				NewClan();
				PlayRules play = Env.play.rules;
				ClanRules rules = Env.clan.rules;
				long sc = play.SoftCurrency;
				long hc = play.HardCurrency;

				Env.clan.ContributeCurrency(CountableItemType.sc, 100, null);
				Assert.Equal(ContributionResult.ResultType.ExceedsDailyLimit, rules.GetCurrencyContributionAvailability(CountableItemType.sc, 100));
				// Contributed anyway, only 50 of the 100 XP fit under the limit of 150; all 100 are paid for.
				Env.clan.ContributeCurrency(CountableItemType.sc, 100, null);
				Assert.Equal(150, rules.GetClanXP());
				Assert.Equal(sc - 400, play.SoftCurrency);
				Assert.True(rules.IsDailyLimitReached());

				// The resets cost 10, 20, 40 hc, one after another.
				Assert.Equal(10, rules.GetDailyLimitContributionResetPrice());
				Env.clan.ContributionDailyLimitReset();
				Assert.Equal(hc - 10, play.HardCurrency);
				Assert.False(rules.IsDailyLimitReached());
				Assert.Equal(0, rules.GetContributedToday());
				Assert.Equal(20, rules.GetDailyLimitContributionResetPrice());
				// Without the limit reached, a reset is refused and costs nothing.
				Env.clan.ContributionDailyLimitReset();
				Assert.Equal(hc - 10, play.HardCurrency);

				Env.clan.ContributeCurrency(CountableItemType.sc, 150, null);
				Assert.True(rules.IsDailyLimitReached());
				// A new day opens the limit again and the reset prices start over.
				play.gameState.lastContributionTime = Env.serverTime.UtcNow.AddDays(-1);
				Assert.False(rules.IsDailyLimitReached());
				Assert.Equal(0, rules.GetContributedToday());
				Env.clan.ContributeCurrency(CountableItemType.sc, 30, null);
				Assert.Equal(30, rules.GetContributedToday());
				Assert.Equal(10, rules.GetDailyLimitContributionResetPrice());
			}
			finally
			{
				Quit();
			}
		}

		#endregion

		#region The war field

		[Fact]
		public void BridgesLinkTheTouchingCellsOfEachDefenderOnTheEnemyField()
		{
			Boot();
			try
			{
				ClanState clan = NewClan();
				clan.war.clanWarFieldId = "clan_field_default";
				HexagonalFieldWalker<ClanWarsCellData> walker = Env.clan.warRules.GetFieldRules().cellDataWalker;
				Assert.Equal(0, Env.clan.warRules.GetOpponentUsedBridgesCount());

				// "a" holds two touching cells and one apart; "b" holds three touching cells.
				var cellsOf = new Dictionary<string, List<Coord>>
				{
					{ "a", new List<Coord> { new Coord(0, 0), new Coord(0, 1), new Coord(2, 2) } },
					{ "b", new List<Coord> { new Coord(1, 0), new Coord(2, 0), new Coord(1, 1) } },
				};
				foreach (KeyValuePair<string, List<Coord>> defender in cellsOf)
				{
					foreach (Coord coord in defender.Value)
					{
						walker.GetCell(coord).defender.playerId = defender.Key;
					}
				}
				Assert.Equal(1 + 2, Env.clan.warRules.GetOpponentUsedBridgesCount());

				// Each bridge leads to a cell of the same defender; the group's first cell has none.
				Dictionary<Coord, int> bridges = ClanMapUtils.CalculateBridges(cellsOf["b"], walker);
				Assert.False(bridges.ContainsKey(new Coord(1, 0)));
				foreach (KeyValuePair<Coord, int> bridge in bridges)
				{
					Assert.Contains(walker.GetNeighbourCoord(bridge.Key, bridge.Value), cellsOf["b"]);
				}
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void PreFillingTheWarBaseGivesTheLeaderTheDeepestCellAndFreesTheCellsOfExMembers()
		{
			Boot();
			try
			{
				ClanState clan = NewClan(Member("officer", ClanMemberState.Rank.Officer), Member("ann", ClanMemberState.Rank.Member, 10), Member("bob", ClanMemberState.Rank.Member, 50));
				ClanInventoryData inventory = clan.clanInventory;
				// A new clan owns the reference's default base map and has it equipped.
				Assert.Equal("clan_field_default", inventory.GetEquippedBaseMap());

				// The officer keeps the cell he holds; a player who left the clan still holds the deepest one.
				inventory.SetMapDefendersSetup(new Dictionary<string, string> { { "2_2", "officer" }, { "0_0", "left" } });
				ClanMapUtils.PreFillField(Env.play.reference, inventory, new HashSet<ClanMemberState>(clan.members), new DefaultFillAlgorithm());

				Dictionary<string, string> setup = inventory.GetMapDefendersSetup();
				Assert.Equal(4, setup.Count);
				Assert.Equal("me", setup["0_0"]);
				Assert.Equal("officer", setup["2_2"]);
				// Of equal rank, the stronger defender goes deeper: 3 steps from the entrance before 2.
				Assert.Equal("bob", setup["0_2"]);
				Assert.Equal("ann", setup["0_1"]);

				// An accepted player gets the deepest cell still free.
				Coord cell = Env.clan.rules.AcceptJoinRequest(Member("new", ClanMemberState.Rank.Member));
				Assert.Equal(new Coord(1, 0), cell);
				Assert.Equal("new", setup["1_0"]);
				Assert.Equal(5, clan.members_count);
			}
			finally
			{
				Quit();
			}
		}

		#endregion

		#region War season

		[Fact]
		public void TheWarSeasonOnNowIsTheClansWithItsLeaderboardAndTheClansScreenAnnouncesItOnce()
		{
			Boot();
			try
			{
				NewClan();
				Assert.False(Env.clan.rules.HasActiveClanSeason());

				// The season leaderboard page's sync: the server lists the season's leaderboard, which
				// becomes the clan's season until the leaderboard's end.
				SyncLeaderboards();
				LeaderboardInfo season = Env.leaderboards.GetCurrentEventLeaderboardinfo(EventType.ClanWarsSeasonEvent);
				Assert.True(Env.clan.rules.HasActiveClanSeason());
				Assert.Equal("clan_war_season_1", Env.clan.rules.GetClanState().seasonRef);
				Assert.Equal(season.end, Env.clan.rules.GetClanState().seasonEnd);

				// The clans screen announces the season, once; the store marks the season's rewards.
				Env.clan.TryToShowClanSeasonStart();
				Env.clan.TryToShowClanSeasonStart();
				var announcement = Assert.Single(UnityEngine.Object.FindObjectsOfType<ClanWarStartDialog>());
				Assert.Equal(Zenmetor.Localization.Strings.GetStringFormat("LID_CLAN_WARS_SEASON_START_MESSAGE", 1), announcement.Message.currentText);
				Assert.DoesNotContain("LID_", announcement.Message.currentText);
				Assert.Equal("clan_war_season_1", Env.play.GetCurrentClanEventWithReward(Env.play.reference.Get<StoreItemRef>("si_w_energy_01")).id);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		private static void SyncLeaderboards()
		{
			bool synced = false;
			Env.leaderboards.SyncIfNeeded(() => synced = true, true);
			TestGame.RunUntil(() => synced, 5);
		}

		/// <summary>The server's mail of the season's end for the clan's rank, put in the device's mailbox and polled.</summary>
		static void SeasonFinished(string mailId, long rank)
		{
			TestGame.SendMail(mailId, Consts.CLAN_WARS_SEASON_FINISHED_MAIL_SUBJECT, new ClanWarsSeasonFinishedBody { rank = rank, season = "clan_war_season_1" });
			TestGame.PollMail();
		}

		[Fact]
		public void TheSeasonsEndMailQueuesTheRewardOfTheClansPlaceAndItsDialogShowsItsItems()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				TestPrefabs.OpenMenu<SettingsScreen>();

				// The season rewards places 1 to 10: the 11th gets nothing.
				SeasonFinished("season-end-11", 11);
				Assert.Equal(string.Empty, PlayerPrefs.GetString("CLANWARS_SEASON_REWARDS_FOR_SHOW"));
				Assert.Null(UnityEngine.Object.FindObjectOfType<ClanWarsSeasonRewardDialog>());

				// The 1st place's reward is queued and shown with its items.
				SeasonFinished("season-end-1", 1);
				Assert.Equal("rewardId-clan_war_season_1_place_1,rank-1,eventId-clan_war_season_1", PlayerPrefs.GetString("CLANWARS_SEASON_REWARDS_FOR_SHOW"));
				ClanWarsSeasonRewardDialog shown = UnityEngine.Object.FindObjectOfType<ClanWarsSeasonRewardDialog>();
				Assert.Equal("Your clan finished the season at rank 1.", shown.Message.nonLocalizedText);
				Assert.Equal("Pulse rifle", shown.GetComponentInChildren<EventRewardConsumableItemPlate>().Name.nonLocalizedText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheClansScreenOpensOnItsFirstPageAndTheStoresLinkToASeasonPrizeOnItsSeasonPage()
		{
			Boot(true);
			try
			{
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				NewClan();
				SyncLeaderboards();
				ScreensManager menu = TestPrefabs.OpenMenu<LandingScreen>();

				// Opened as a deep link opens a screen, it shows its first tab's page.
				ClansScreen clans = TestPrefabs.Open<ClansScreen>(() => menu.SwitchTo<ClansScreen>());
				Assert.Equal("ClanPageButton", clans.TabControl.SelectedItem.name);
				Assert.Equal(new[] { true, false }, clans.Pages.ConvertAll(page => page.gameObject.activeSelf));

				// The store's link of the pulse rifle, a prize of the season on now, opens it on the season's tab.
				TestPrefabs.Open<LandingScreen>(menu.GoBack);
				string text;
				Action redirect;
				Assert.True(StoreScreenContent.GetRedirectInfo(Env.play.reference.Get<StoreItemRef>("si_w_energy_01"), out text, out redirect));
				Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_GO_TO_SEASON"), text);
				clans = TestPrefabs.Open<ClansScreen>(redirect);
				Assert.Equal("SeasonPageButton", clans.TabControl.SelectedItem.name);
				Assert.Equal(new[] { false, true }, clans.Pages.ConvertAll(page => page.gameObject.activeSelf));
				// The season's start was announced once.
				Assert.Single(UnityEngine.Object.FindObjectsOfType<ClanWarStartDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		#endregion

		#region Ranks and joining

		[Fact]
		public void TheOfflineServerSellsTheClanAnItemForItsPriceAndRefusesToKickTheLeader()
		{
			Boot();
			try
			{
				NewClan(Member("officer", ClanMemberState.Rank.Officer));
				ClanInventoryData inventory = Env.clan.rules.GetClanState().clanInventory;
				StoreItemRef part = Env.play.reference.Get<StoreItemRef>("si_clan_part_01");
				long sc = Env.play.rules.SoftCurrency;

				// The clan store's purchase: the server takes it at the item's price, not at another.
				Env.clan.inventoryRules.BuyClanItem(part, CountableItemType.sc, 99, false);
				Env.clan.inventoryRules.BuyClanItem(part, CountableItemType.sc, 100, false);
				TestGame.RunUntil(() => inventory.GetCountableItemsCount("clan_part_01") > 0, 5);
				EngineHost.RunFrame();
				Assert.Equal(1, inventory.GetCountableItemsCount("clan_part_01"));
				Assert.Equal(sc - 100, Env.play.rules.SoftCurrency);

				List<RemoveFromClanCmdResponse.Status> kicks = new List<RemoveFromClanCmdResponse.Status>();
				Env.clan.KickFromClan("me", kicks.Add);
				Env.clan.KickFromClan("officer", kicks.Add);
				TestGame.RunUntil(() => kicks.Count == 2, 5);
				Assert.Equal(new[] { RemoveFromClanCmdResponse.Status.CannotRemoveLeader, RemoveFromClanCmdResponse.Status.Success }, kicks);
				Assert.NotNull(Env.clan.rules.GetMember("me"));
				Assert.Null(Env.clan.rules.GetMember("officer"));
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void TheOfflineServerRefusesToEquipAMapTheClanDoesNotOwnAndTheBaseKeepsItsMapAndDefenders()
		{
			Boot();
			try
			{
				ClanInventoryData inventory = NewClan(Member("officer", ClanMemberState.Rank.Officer)).clanInventory;
				inventory.SetMapDefendersSetup(new Dictionary<string, string> { { "0_0", "me" }, { "2_2", "officer" } });
				List<ClanWarRules.ErrorCode> failures = new List<ClanWarRules.ErrorCode>();
				bool equipped = false;

				// The clan store's equip of a map that the clan hasn't bought (the data hold one map only,
				// the default, which the clan owns).
				Env.clan.inventoryRules.EquipMapToBase("clan_field_not_owned", () => equipped = true, failures.Add);
				TestGame.RunUntil(() => failures.Count > 0 || equipped, 5);

				Assert.False(equipped);
				Assert.NotEqual(ClanWarRules.ErrorCode.NO_ERROR, Assert.Single(failures));
				Assert.Equal("clan_field_default", inventory.GetEquippedBaseMap());
				Assert.Equal(new Dictionary<string, string> { { "0_0", "me" }, { "2_2", "officer" } }, inventory.GetMapDefendersSetup());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void LeavingTakesThePlayerOutOfTheClanAndTheLockRefusesAJoin()
		{
			Boot();
			try
			{
				NewClan(Member("officer", ClanMemberState.Rank.Officer));
				List<object> answers = new List<object>();
				Action join = () => Env.cgs.Send(new Cmd_joinClan(new Cmd_joinClan.Request.Parameters { name = "Hawks" }) { OnResponse = r => answers.Add(r.status) });
				Action leave = () => Env.cgs.Send(new Cmd_leaveClan(new Cmd_leaveClan.Request.Parameters()) { OnResponse = r => answers.Add(r) });

				// In a clan, the player can't join one; leaving takes the player out, from the time of the
				// server's answer, which starts the lock on joining again.
				join();
				leave();
				TestGame.RunUntil(() => answers.Count == 2, 5);
				Assert.Equal(Cmd_joinClan.Status.HAVE_CLAN_ALREADY, answers[0]);
				RemoveFromClanCmdResponse left = (RemoveFromClanCmdResponse)answers[1];
				Assert.Equal(RemoveFromClanCmdResponse.Status.Success, left.status);
				Assert.False(Env.clan.rules.IsInClan());
				Assert.Equal(left.clanLeaveTime, Env.play.rules.gameState.lastClanLeaveTime);
				Assert.False(Env.clan.rules.IHavePermitByClanLeavingTime(Env.serverTime.UtcNow));

				// Out of it, the lock refuses a join, and the clan isn't left again.
				join();
				leave();
				TestGame.RunUntil(() => answers.Count == 4, 5);
				Assert.Equal(Cmd_joinClan.Status.LEAVE_TIME_NOT_EXPIRED, answers[2]);
				Assert.Equal(RemoveFromClanCmdResponse.Status.NoClan, ((RemoveFromClanCmdResponse)answers[3]).status);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void RanksDecideWhoMayPromoteDemoteKickAndHandingOverTheLeadMakesTheOldLeaderAnOfficer()
		{
			Boot();
			try
			{
				ClanState clan = NewClan(Member("officer", ClanMemberState.Rank.Officer), Member("m1", ClanMemberState.Rank.Member), Member("m2", ClanMemberState.Rank.Member));
				ClanRules rules = Env.clan.rules;
				ClanMemberState me = rules.GetCurrentMember();

				Assert.True(rules.IsClanLeader());
				Assert.True(rules.ICanPromoteUser(rules.GetMember("m1")));
				Assert.True(rules.ICanDemoteUser(rules.GetMember("officer")));
				Assert.False(rules.ICanDemoteUser(rules.GetMember("m1")));
				Assert.False(rules.ICanDemoteUser(me));
				Assert.True(rules.ICanKickUser(rules.GetMember("officer")));
				Assert.False(rules.ICanKickUser(me));
				Assert.False(rules.ICanDisband());

				// The kicked holder of the war base's lock lets it go.
				clan.clanBase.lockerPlayerId = "officer";
				rules.KickFromClan("officer");
				Assert.Null(rules.GetMember("officer"));
				Assert.Equal(3, clan.members_count);
				Assert.False(Env.clan.warRules.GetDefenderRules().IsManagementLockedBy("officer"));

				rules.SetRankInClan("m1", ClanMemberState.Rank.ClanLeader);
				Assert.Equal("m1", clan.owner_info.playerId);
				Assert.Equal(ClanMemberState.Rank.Officer, me.rank);
				Assert.Equal("m1", clan.members[0].player_info.playerId);
				Assert.False(rules.IsClanLeader());
				Assert.False(rules.ICanPromoteUser(rules.GetMember("m2")));
				Assert.True(rules.ICanKickUser(rules.GetMember("m2")));
				Assert.False(rules.ICanKickUser(rules.GetMember("m1")));
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void APromotionFromAMembersProfileIsConfirmedByItsNotificationAndTheServerMakesTheMemberAnOfficer()
		{
			Boot();
			try
			{
				ClanState clan = NewClan(Member("m1", ClanMemberState.Rank.Member));
				int refreshed = 0;
				// The clan screen's member list opens the member's profile.
				PlayerProfileDialog profile = PlayerProfileDialog.Create(Env.clan.rules.GetMember("m1"), clan, () => refreshed++);
				Assert.True(profile.PromoteButton.activeSelf);
				Func<StandardDialog> promote = () =>
				{
					profile.PromoteButton.GetComponent<UIButton>().OnClick();
					return Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				};

				// The notification names the member; its No changes nothing.
				StandardDialog notification = promote();
				Assert.Equal(Zenmetor.Localization.Strings.GetStringFormat("LID_YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK", "m1"), notification.Text.currentText);
				Assert.Contains("m1", notification.Text.currentText);
				notification.ButtonNo.GetComponent<UIEventTrigger>().OnClick();
				EngineHost.RunFrame();
				Assert.Equal(ClanMemberState.Rank.Member, Env.clan.rules.GetMember("m1").rank);

				// Its Yes asks the server, whose answer promotes the member and closes the profile.
				promote().ButtonYes.GetComponent<UIEventTrigger>().OnClick();
				TestGame.RunUntil(() => profile == null, 5);
				Assert.Equal(ClanMemberState.Rank.Officer, Env.clan.rules.GetMember("m1").rank);
				Assert.Equal(1, refreshed);
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void AKickFromAMembersProfileThatTheServerRefusesShowsItsWarningAndTurnsTheAutoResolverOnAgain()
		{
			Boot();
			try
			{
				ClanState clan = NewClan(Member("m1", ClanMemberState.Rank.Member));
				PlayerProfileDialog profile = PlayerProfileDialog.Create(Env.clan.rules.GetMember("m1"), clan, () => { });
				profile.KickButton.GetComponent<UIButton>().OnClick();
				StandardDialog notification = Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>());
				// Before the Yes, the lead goes to m1, whom the server then can't kick.
				Env.clan.rules.SetRankInClan("m1", ClanMemberState.Rank.ClanLeader);
				notification.ButtonYes.GetComponent<UIEventTrigger>().OnClick();
				string refusal = Zenmetor.Localization.Strings.GetString("LID_LEADER_CANT_BE_KICKED");
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<StandardDialog>().Any(d => d.Text.currentText == refusal), 5);
				Assert.NotNull(Env.clan.rules.GetMember("m1"));

				// With the auto resolver on again, a command that gets no reply is asked again.
				ServerTests.UnknownCmd cmd = Env.cgs.Send(new ServerTests.UnknownCmd());
				EngineHost.RunFrame();
				Assert.Equal(CmdState.PendingForStart, cmd.state);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				Quit();
			}
		}

		[Fact]
		public void JoiningWaitsOutTheLockAfterLeavingAndMeetsTheClansThresholds()
		{
			Boot();
			try
			{
				NewClan();
				ClanRules rules = Env.clan.rules;
				DateTime left = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);
				rules.LeaveClan("me", left);
				Assert.False(rules.IsInClan());

				TimeSpan lockTime = TimeSpan.FromMinutes(Env.play.rules.consts.MinutesForLockJoinInClan);
				Assert.Equal(lockTime - TimeSpan.FromMinutes(20), rules.GetRestLockTimeByClanLeavinig(left.AddMinutes(20)));
				Assert.False(rules.IHavePermitByClanLeavingTime(left + lockTime - TimeSpan.FromSeconds(1)));
				Assert.True(rules.IHavePermitByClanLeavingTime(left + lockTime));

				int level = Env.play.rules.GetPlayerLevel();
				long vp = Env.play.rules.gameState.pvpWinPoints;
				Assert.True(rules.IHaveNotRestrictionForJoinToClan(new ClanState { min_level = level, min_vp = vp }));
				Assert.False(rules.IHaveNotRestrictionForJoinToClan(new ClanState { min_level = level + 1, min_vp = vp }));
				Assert.False(rules.IHaveNotRestrictionForJoinToClan(new ClanState { min_level = level, min_vp = vp + 1 }));
				Assert.False(rules.IHaveNotRestrictionForJoinToClan(null));
			}
			finally
			{
				Quit();
			}
		}

		#endregion
	}
}
