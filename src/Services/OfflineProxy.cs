using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

using OngoingPatch = Zenmetor.ContractKiller3.PatchingSchedule<Zenmetor.ContractKiller3.ReferencePatch>.OngoingPatch;

namespace Services
{
	/// <summary>
	/// The game server of the offline build (EnvFlags.UsesOfflineProxy): Env.netflow hands it the
	/// commands that wait for a reply (Question and Exchange flows), and it answers them from the
	/// client's own rules, state and reference, as JSON, the way the server would. Other players don't
	/// exist offline: an answer about them says so (not found, an empty list). A command it has no
	/// answer for gets none: it is logged as an error, and the netflow handles it as one the server
	/// doesn't answer. Directive commands don't come here: the client has applied them already, and
	/// their default reply is the answer.
	/// It keeps the server's copy of the player's state: with EnvFlags.SaveProgressionInOfflineBuild
	/// the state goes to a file of the persistent data after the commands of each frame, and
	/// startSession and load answer with it; otherwise, or with no file, they answer with a new state.
	/// </summary>
	public class OfflineProxy
	{
		/// <summary>
		/// The file of the kept state, under the persistent data folder.
		/// </summary>
		private const string STATE_FILE = "OfflineGameState.json";

		private const string SERVER_TYPES = "Zenmetor.ContractKiller3.Game.Server.";

		/// <summary>
		/// The result texts of a command the server does or refuses.
		/// </summary>
		private const string ERROR = "ERROR";

		private const string OK = "OK";

		private readonly Dictionary<string, Func<Cmd, object>> _answers;

		public OfflineProxy()
		{
			// Keyed by the commands' names on the server.
			_answers = new Dictionary<string, Func<Cmd, object>>
			{
				{ "startSession", AnswerStartSession },
				// The reply to load has the fields of startSession's, but the build's tag.
				{ "load", AnswerStartSession },
				{ "finishMission", AnswerFinishMission },
				{ "findOpponent", AnswerFindOpponent },
				{ "finishDuel", AnswerFinishDuel },
				{ "finishChallengeDuel", AnswerFinishChallengeDuel },
				{ "collectSupply", AnswerCollectSupply },
				{ "buyAndOpenMysteryBox", AnswerBuyAndOpenMysteryBox },
				{ "buyBaseUpgrade", AnswerBuyBaseUpgrade },
				{ "buyWeaponUpgrade", AnswerBuyWeaponUpgrade },
				{ "checkForPrizes", AnswerCheckForPrizes },
				{ "checkPartnerCurrency", AnswerCheckPartnerCurrency },
				{ "changeNickname", AnswerChangeNickname },
				{ "verifyVIPEventRewards", AnswerVerifyVIPEventReward },
				{ "leaderboardsSync", AnswerLeaderboardsSync },
				{ "fbUpdate", AnswerFBUpdate },
				{ "fbLogin", AnswerFBLogin },
				{ "fbMessage", AnswerFBMessage },
				{ "fbReceive", AnswerFBReceive },
				{ "SubsValidate", AnswerSubsValidate },
				{ "joinClan", AnswerJoinClan },
				{ "leaveClan", AnswerLeaveClan },
				{ "kickFromClan", AnswerKickFromClan },
				{ "setRankInClan", AnswerSetRankInClan },
				{ "acceptClanJoinRequest", AnswerAcceptClanJoinRequest },
				{ "getPlayerClanStats", AnswerGetPlayerClanStats },
				{ "getPlayerClanStatsFull", AnswerGetPlayerClanStatsFull },
				{ "getClanWarBatlleLog", AnswerGetClanWarBattleLog },
				{ "sendClanPushNotification", AnswerSendClanPushNotification },
				{ "buyClanItem", AnswerBuyClanItem },
				{ "equipClanBaseMap", AnswerEquipClanBaseMap },
				{ "startEndlessMission", AnswerStartEndlessMission },
				{ "checkPointEndlessMission", AnswerCheckPointEndlessMission },
				{ "finishEndlessMission", AnswerFinishEndlessMission },
			};
		}

		/// <summary>
		/// The reply to cmd, as the server would send it; null, logged as an error, for a command the
		/// offline build has no answer for.
		/// </summary>
		public string Answer(Cmd cmd)
		{
			Func<Cmd, object> answer;
			if (!_answers.TryGetValue(cmd.command, out answer))
			{
				Debug.LogError("OfflineProxy: no answer for " + cmd);
				return null;
			}
			return JSONCodec.Encode(answer(cmd), true);
		}

		/// <summary>
		/// Stores the player's state as it is now, once it is loaded, when the build keeps it.
		/// </summary>
		public void StoreState()
		{
			if (SavesProgression && Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				StorageManager.Write(STATE_FILE, Encoding.UTF8.GetBytes(JSONCodec.Encode(Rules.gameState, true)));
			}
		}

		private static DateTime Now
		{
			get { return Env.serverTime.UtcNow; }
		}

		private static PlayRules Rules
		{
			get { return Env.play.rules; }
		}

		private static bool SavesProgression
		{
			get { return Env.flags.Has(EnvFlags.SaveProgressionInOfflineBuild); }
		}

		/// <summary>
		/// The kept state, or a new one.
		/// </summary>
		private static GameState LoadState()
		{
			if (SavesProgression && StorageManager.Exists(STATE_FILE))
			{
				return JSONCodec.Decode<GameState>(Encoding.UTF8.GetString(StorageManager.Read(STATE_FILE)), SERVER_TYPES);
			}
			return GameStateFactory.CreateInitial(Env.play.reference);
		}

		/// <summary>
		/// The player's state, with the leaderboards of the events on now.
		/// </summary>
		private static object AnswerStartSession(Cmd cmd)
		{
			Cmd_startSession.Response response = new Cmd_startSession.Response();
			response.data = LoadState();
			response.serverTime = Now;
			response.lastLeaderboardSync = Now;
			response.activeLeaderboards = GetActiveLeaderboards();
			return response;
		}

		/// <summary>
		/// The reward and the drop of the mission being played (the one StartMission made active).
		/// </summary>
		private static object AnswerFinishMission(Cmd cmd)
		{
			Cmd_finishMission.Request request = (Cmd_finishMission.Request)cmd.request;
			bool win = request.parameters.result != null && request.parameters.result.win;

			Cmd_finishMission.Response response = new Cmd_finishMission.Response();
			response.win = win;
			response.serverTime = Now;
			response.rewardId = string.Empty;
			response.dropped_store_items = new List<string>();

			string missionId = Rules.gameState.ActiveMissionID;
			MissionRef mission = string.IsNullOrEmpty(missionId) ? null : Rules.reference.Find<MissionRef>(missionId);
			if (mission != null)
			{
				RewardRef reward = Rules.GetRewardsForMission(mission, win);
				if (reward != null)
				{
					response.rewardId = reward.id;
				}
				response.dropped_store_items = GetIds(Rules.GetDropForMission(win, mission.id));
			}
			return response;
		}

		/// <summary>
		/// One of the reference's bots, against a random room set of a bot's base: its power is the
		/// player's weapon power for the room set's range (the client builds the bot from it). The bots
		/// found here come after the walled-garden bots and play for the stakes of their last: the duel
		/// data that the client makes from its rewards (CreateWalledGardenDuelData), with their
		/// experience, and a win takes the victory points of a duel. A revenge is on another player:
		/// not found.
		/// </summary>
		private static object AnswerFindOpponent(Cmd cmd)
		{
			Cmd_findOpponent.Request request = (Cmd_findOpponent.Request)cmd.request;
			Cmd_findOpponent.Response response = new Cmd_findOpponent.Response();
			string botId = string.IsNullOrEmpty(request.parameters.opponentID) ? Rules.GetRandomBot() : null;
			if (botId == null)
			{
				return response;
			}

			string roomSetId = Rules.reference.GetRandomBaseRoomSetId(new UpgradesData());
			bool shortRange = Rules.reference.Get<BaseRoomSetRef>(roomSetId).GetMissionRoomSetType() == RoomWaveSet.RoomSetType.ShortRange;
			response.botData = new BotData();
			response.botData.botId = botId;
			response.botData.botPower = shortRange ? Rules.GetPowerForMatchShortRange() : Rules.GetPowerForMatchLongRange();
			List<PVPWalledGardenBotRef> walledGardenBots = new List<PVPWalledGardenBotRef>(Rules.reference.GetAll<PVPWalledGardenBotRef>());
			walledGardenBots.Sort((x, y) => x.order.CompareTo(y.order));
			PVPWalledGardenBotRef stakes = walledGardenBots[walledGardenBots.Count - 1];
			response.duelData = Rules.CreateWalledGardenDuelData(stakes);
			response.duelData.opponentId = botId;
			response.duelData.opponentRoomSetId = roomSetId;
			response.duelData.resultSelf.victoryPointsOnWin = Rules.GetDuelVictoryPointsCount();
			response.duelData.resultSelf.experienceWin = Rules.reference.Get<RewardRef>(stakes.reward_id_win).xp;
			response.duelData.resultSelf.experienceLose = Rules.reference.Get<RewardRef>(stakes.reward_id_lose).xp;
			return response;
		}

		/// <summary>
		/// The result of the duel the player started (ActiveDuelData): a win takes the duel's victory
		/// points (all in, more of them) and the drop of the player's base tier; a loss gives up the
		/// points the duel puts at stake. A bot gets no defense mail.
		/// </summary>
		private static object AnswerFinishDuel(Cmd cmd)
		{
			bool win = ((Cmd_finishDuel.Request)cmd.request).parameters.result.win;
			DuelResultData result = Rules.gameState.ActiveDuelData.resultSelf;

			Cmd_finishDuel.Response response = new Cmd_finishDuel.Response();
			// The event's action points come with it.
			response.reward = Rules.CreateRewardDataFromRewardRef(win, null);
			response.reward.VictoryPoints = win ? Rules.GetDuelVictoryPointsCount() : -result.victoryPointsOnLose;
			response.reward.Experience = win ? result.experienceWin : result.experienceLose;
			response.reward.ThirdCurrencyVault = win ? result.tcVaultRewardWin : result.tcVaultRewardLose;
			response.reward.ThirdCurrencySupply = win ? result.tcSupplyRewardWin : result.tcSupplyRewardLose;
			response.dropped_store_items = GetIds(Rules.GetDropForDuel(win));
			response.serverTime = Now;
			return response;
		}

		/// <summary>
		/// The victory points of a challenge (lost ones on a loss) and, on a win, the drop of the base
		/// tier the challenge started at.
		/// </summary>
		private static object AnswerFinishChallengeDuel(Cmd cmd)
		{
			bool win = ((Cmd_finishChallengeDuel.Request)cmd.request).parameters.result.win;
			int points = Rules.GetChallengeDuelVictoryPointsCount(win);

			Cmd_finishChallengeDuel.Response response = new Cmd_finishChallengeDuel.Response();
			response.reward = new RewardData();
			response.reward.Win = win;
			response.reward.VictoryPoints = win ? points : -points;
			response.dropped_store_items = GetIds(Rules.GetDropForChallenge(win));
			return response;
		}

		private static List<string> GetIds(List<StoreItemRef> items)
		{
			return items.ConvertAll(item => item.id);
		}

		/// <summary>
		/// A new run, with a draw of its reward index: its score starts at 0, or, with a ticket the
		/// player can buy, at the score kept for the ticket's floor, whose bands give their rewards.
		/// </summary>
		private static object AnswerStartEndlessMission(Cmd cmd)
		{
			StartEndlessMissionCmdParams parameters = ((Cmd_startEndlessMission.Request)cmd.request).parameters;
			EndlessModeRules endless = Rules.GetEndlessModeRules();
			TicketRef ticket = string.IsNullOrEmpty(parameters.ticketID) ? null : Rules.reference.Find<TicketRef>(parameters.ticketID);
			StartEndlessMissionCmdResponse response = new StartEndlessMissionCmdResponse();
			response.endlessModeRewardIndex = UnityEngine.Random.Range(0, PlayRules.EndlessModeRewardIndexDivider);
			response.rewards = ticket != null && endless.CanBuyTicket(ticket)
				? endless.GetEndlessModeRewardsForParticipating(0, Rules.gameState.endlessModeHiScorePerFloor[ticket.floor], response.endlessModeRewardIndex)
				: new List<string>();
			response.serverTime = Now;
			return response;
		}

		/// <summary>
		/// The rewards of the endless mode's score bands that the floor's score crosses; offline the
		/// client's score is taken as it is.
		/// </summary>
		private static object AnswerCheckPointEndlessMission(Cmd cmd)
		{
			CheckPointEndlessMissionCmdParams parameters = ((Cmd_checkPointEndlessMission.Request)cmd.request).parameters;
			CheckPointEndlessMissionCmdResponse response = new CheckPointEndlessMissionCmdResponse();
			response.endlessModeRewardIndex = Rules.gameState.endlessModeCurrentRewardIndex;
			response.rewards = GetEndlessModeRewards(parameters.additionalScore, response.endlessModeRewardIndex);
			response.serverTime = Now;
			return response;
		}

		/// <summary>
		/// The last floor's score counts like a checkpoint.
		/// </summary>
		private static object AnswerFinishEndlessMission(Cmd cmd)
		{
			FinishEndlessMissionCmdParams parameters = ((Cmd_finishEndlessMission.Request)cmd.request).parameters;
			FinishEndlessMissionCmdResponse response = new FinishEndlessMissionCmdResponse();
			response.rewards = GetEndlessModeRewards(parameters.additionalScore, Rules.gameState.endlessModeCurrentRewardIndex);
			response.serverTime = Now;
			return response;
		}

		private static List<string> GetEndlessModeRewards(long additionalScore, int rewardIndex)
		{
			long score = Rules.gameState.endlessModeScoreFromLastCheckpoint;
			return Rules.GetEndlessModeRules().GetEndlessModeRewardsForParticipating(score, score + additionalScore, rewardIndex);
		}

		/// <summary>
		/// Moves the whole units of supply produced so far into the vault, as far as the vault takes them.
		/// </summary>
		private static object AnswerCollectSupply(Cmd cmd)
		{
			DateTime now = Now;
			// Also brings the supply count and its time up to now.
			double collectable = Rules.GetCollectableSupplyCount(now);
			long collected = (long)Math.Floor(collectable);

			Cmd_collectSupply.Response response = new Cmd_collectSupply.Response();
			response.vaultResultValue = Rules.gameState.Inventory.ThirdCurrency + collected;
			response.supplyResultValue = Rules.gameState.PlayerData.SupplyCountNew - collected;
			response.lastTimeOfCollectSupply = Rules.gameState.PlayerData.LastTimeOfCollectSupply;
			response.serverTime = now;
			return response;
		}

		/// <summary>
		/// Draws one of the box's items by weight, among those the player can still get (among all of
		/// them when there is none).
		/// </summary>
		private static object AnswerBuyAndOpenMysteryBox(Cmd cmd)
		{
			Cmd_buyAndOpenMysteryBox.Request request = (Cmd_buyAndOpenMysteryBox.Request)cmd.request;
			Cmd_buyAndOpenMysteryBox.Response response = new Cmd_buyAndOpenMysteryBox.Response();
			response.droppedItems = new List<string>();

			MysteryBoxRef box = Rules.reference.Find<MysteryBoxRef>(request.parameters.itemId);
			if (box == null || box.items.Count == 0)
			{
				return response;
			}

			List<MysteryBoxRef.MysteryBoxItem> candidates = box.items.FindAll(i =>
			{
				StoreItemRef storeItem = Rules.reference.Find<StoreItemRef>(i.storeItemId);
				return storeItem != null && Env.store.CanBeAdded(storeItem.item.id);
			});
			if (candidates.Count == 0)
			{
				candidates = box.items;
			}

			float sumWeight = 0f;
			foreach (MysteryBoxRef.MysteryBoxItem item in candidates)
			{
				sumWeight += item.weight;
			}
			float roll = UnityEngine.Random.Range(0f, sumWeight);
			MysteryBoxRef.MysteryBoxItem drawn = candidates[candidates.Count - 1];
			foreach (MysteryBoxRef.MysteryBoxItem item in candidates)
			{
				roll -= item.weight;
				if (roll <= 0f)
				{
					drawn = item;
					break;
				}
			}
			response.droppedItems.Add(drawn.storeItemId);
			return response;
		}

		/// <summary>
		/// Any name that is not blank is free offline; a paid change needs the hc for it.
		/// </summary>
		private static object AnswerChangeNickname(Cmd cmd)
		{
			Cmd_changeNickname.Request request = (Cmd_changeNickname.Request)cmd.request;
			string nickname = null;
			try
			{
				nickname = Encoding.UTF8.GetString(Convert.FromBase64String(request.parameters.nickname ?? string.Empty));
			}
			catch (FormatException)
			{
			}

			Cmd_changeNickname.Response response = new Cmd_changeNickname.Response();
			if (string.IsNullOrEmpty(nickname) || nickname.Trim().Length == 0)
			{
				response.result = Cmd_changeNickname.Response.Code.INVALID_NICKNAME;
			}
			else if (!Rules.IsCanChangeNickname())
			{
				response.result = Cmd_changeNickname.Response.Code.NOT_ENOUGH_MONEY;
			}
			else
			{
				response.result = Cmd_changeNickname.Response.Code.OK;
			}
			return response;
		}

		/// <summary>
		/// The client's rules are the authority offline: every pending reward sent is verified.
		/// </summary>
		private static object AnswerVerifyVIPEventReward(Cmd cmd)
		{
			Cmd_verifyVIPEventReward.Request request = (Cmd_verifyVIPEventReward.Request)cmd.request;
			Cmd_verifyVIPEventReward.Response response = new Cmd_verifyVIPEventReward.Response();
			response.verifiedRewardIds = request.parameters.rewardIds == null ? new List<string>() : new List<string>(request.parameters.rewardIds);
			return response;
		}

		/// <summary>
		/// The leaderboards of the events that are on now.
		/// </summary>
		private static object AnswerLeaderboardsSync(Cmd cmd)
		{
			Cmd_leaderboardsSync.Response response = new Cmd_leaderboardsSync.Response();
			response.activeLeaderboards = GetActiveLeaderboards();
			response.lastLeaderboardSync = Now;
			response.serverTime = Now;
			return response;
		}

		/// <summary>
		/// The reference schedules its events (PvP events, clan war seasons) by the timed overrides
		/// that name their records: an event is on while such an override is, and its leaderboard,
		/// named as the event, runs from the override's start to its end.
		/// </summary>
		private static List<LeaderboardInfo> GetActiveLeaderboards()
		{
			IClientRuntimeReference reference = Env.play.reference;
			List<LeaderboardInfo> leaderboards = new List<LeaderboardInfo>();
			foreach (OngoingPatch patch in reference.patchingSchedule.GetOngoingPatches(Now))
			{
				foreach (string id in patch.patchContent.content.Keys)
				{
					if (reference.Find<PVPEventRef>(id) != null || reference.Find<ClanWarSeasonRef>(id) != null)
					{
						LeaderboardInfo leaderboard = new LeaderboardInfo();
						leaderboard.leaderboard = id;
						leaderboard.leaderboardZenmetorOnName = id;
						leaderboard.start = patch.timeRange.start;
						leaderboard.end = patch.timeRange.end;
						leaderboards.Add(leaderboard);
					}
				}
			}
			return leaderboards;
		}

		/// <summary>
		/// The client has paid and applies the upgrade with the reply, at the server's time.
		/// </summary>
		private static object AnswerBuyBaseUpgrade(Cmd cmd)
		{
			return new Cmd_buyBaseUpgrade.Response { result = OK, serverTime = Now };
		}

		private static object AnswerBuyWeaponUpgrade(Cmd cmd)
		{
			return new Cmd_buyWeaponUpgrade.Response { result = OK, serverTime = Now };
		}

		/// <summary>
		/// The offer walls of the offline build never credit the player.
		/// </summary>
		private static object AnswerCheckPartnerCurrency(Cmd cmd)
		{
			return new Cmd_checkPartnerCurrency.Response { serverTime = Now };
		}

		/// <summary>
		/// Prizes are given by the game's operators on the server: none waits offline.
		/// </summary>
		private static object AnswerCheckForPrizes(Cmd cmd)
		{
			return new Cmd_checkForPrizes.Response { rewards = new List<RewardEventBody>() };
		}

		/// <summary>
		/// No Facebook message reaches the offline build.
		/// </summary>
		private static object AnswerFBUpdate(Cmd cmd)
		{
			Cmd_fbUpdate.Response response = new Cmd_fbUpdate.Response();
			response.messages = new List<FacebookEDSMessage>();
			return response;
		}

		/// <summary>
		/// Nobody is signed in to Facebook offline: the login is refused.
		/// </summary>
		private static object AnswerFBLogin(Cmd cmd)
		{
			return new Cmd_fbLogin.Response { result = ERROR };
		}

		/// <summary>
		/// Nobody is signed in to Facebook offline: no message is sent.
		/// </summary>
		private static object AnswerFBMessage(Cmd cmd)
		{
			return new Cmd_fbMessage.Response { result = ERROR };
		}

		/// <summary>
		/// Nobody is signed in to Facebook offline: there is no gift to claim.
		/// </summary>
		private static object AnswerFBReceive(Cmd cmd)
		{
			return new Cmd_fbReceive.Response { result = ERROR };
		}

		/// <summary>
		/// Nothing is subscribed offline: no hc is granted.
		/// </summary>
		private static object AnswerSubsValidate(Cmd cmd)
		{
			return new Cmd_SubsValidate.Response { result = ERROR };
		}


		/// <summary>
		/// The player's clan, as the clan rules hold it; other players are members of it or nobody.
		/// </summary>
		private static ClanRules Clan
		{
			get { return Env.clan.rules; }
		}

		/// <summary>
		/// A player in a clan has one already, one who left it waits out the lock on joining again; no other
		/// clan exists offline to join.
		/// </summary>
		private static object AnswerJoinClan(Cmd cmd)
		{
			Cmd_joinClan.Response response = new Cmd_joinClan.Response();
			response.status = Clan.IsInClan() ? Cmd_joinClan.Status.HAVE_CLAN_ALREADY
				: !Clan.IHavePermitByClanLeavingTime(Now) ? Cmd_joinClan.Status.LEAVE_TIME_NOT_EXPIRED : Cmd_joinClan.Status.GROUP_DOES_NOT_EXIST;
			return response;
		}

		/// <summary>
		/// Nobody leaves during a clan war. The server takes the player out of the clan, whose state
		/// offline is the clan rules' own, at the time of the reply.
		/// </summary>
		private static object AnswerLeaveClan(Cmd cmd)
		{
			RemoveFromClanCmdResponse response = new RemoveFromClanCmdResponse();
			if (!Clan.IsInClan())
			{
				response.status = RemoveFromClanCmdResponse.Status.NoClan;
			}
			else if (!Env.clan.warRules.IsWarFinished(Now))
			{
				response.status = RemoveFromClanCmdResponse.Status.ClanWarNotEnded;
			}
			else
			{
				response.clanLeaveTime = Now;
				Clan.LeaveClan(Env.clan.API.PlayerInfo.playerId, response.clanLeaveTime);
				response.status = RemoveFromClanCmdResponse.Status.Success;
			}
			return response;
		}

		/// <summary>
		/// The leader can't be kicked, a member only by a higher rank, and nobody during a clan war.
		/// </summary>
		private static object AnswerKickFromClan(Cmd cmd)
		{
			string userId = ((Cmd_kickFromClan.Request)cmd.request).parameters.userId;
			RemoveFromClanCmdResponse response = new RemoveFromClanCmdResponse();
			if (!Clan.IsInClan())
			{
				response.status = RemoveFromClanCmdResponse.Status.NoClan;
			}
			else if (Clan.GetClanState().owner_info.playerId == userId)
			{
				response.status = RemoveFromClanCmdResponse.Status.CannotRemoveLeader;
			}
			else if (!Clan.ICanKickUser(Clan.GetMember(userId)))
			{
				response.status = RemoveFromClanCmdResponse.Status.InvalidAccessLevel;
			}
			else if (!Env.clan.warRules.IsWarFinished(Now))
			{
				response.status = RemoveFromClanCmdResponse.Status.ClanWarNotEnded;
			}
			else
			{
				response.status = RemoveFromClanCmdResponse.Status.Success;
			}
			return response;
		}

		/// <summary>
		/// A member is promoted or demoted as the rank rules let the player.
		/// </summary>
		private static object AnswerSetRankInClan(Cmd cmd)
		{
			Cmd_setRankInClan.Request.Parameters parameters = ((Cmd_setRankInClan.Request)cmd.request).parameters;
			Cmd_setRankInClan.Response response = new Cmd_setRankInClan.Response();
			ClanMemberState member = Clan.IsInClan() ? Clan.GetMember(parameters.userId) : null;
			if (member == null)
			{
				response.status = Cmd_setRankInClan.Status.Player_not_found;
				return response;
			}
			bool allowed = parameters.rank > member.rank ? Clan.ICanPromoteUser(member) : Clan.ICanDemoteUser(member);
			response.status = allowed ? Cmd_setRankInClan.Status.Success : Cmd_setRankInClan.Status.cannot_be_permission;
			response.newMemberRank = allowed ? parameters.rank : member.rank;
			return response;
		}

		/// <summary>
		/// The only clan offline is the player's: an applicant is in it already, or joins while it
		/// has room and no war runs. Without a clan there is no room for anyone.
		/// </summary>
		private static object AnswerAcceptClanJoinRequest(Cmd cmd)
		{
			string userId = ((Cmd_acceptClanJoinRequest.Request)cmd.request).parameters.userId;
			Cmd_acceptClanJoinRequest.Response response = new Cmd_acceptClanJoinRequest.Response();
			if (Clan.IsInClan() && Clan.GetMember(userId) != null)
			{
				response.status = Cmd_acceptClanJoinRequest.Status.AlreadyInClan;
			}
			else if (!Clan.IsInClan() || Clan.GetClanState().members_count >= Rules.consts.ClanMembersCountMax)
			{
				response.status = Cmd_acceptClanJoinRequest.Status.ClanIsFull;
			}
			else if (!Env.clan.warRules.IsWarFinished(Now))
			{
				response.status = Cmd_acceptClanJoinRequest.Status.ClanWarNotEnded;
			}
			else
			{
				response.status = Cmd_acceptClanJoinRequest.Status.Success;
			}
			return response;
		}

		/// <summary>
		/// The player's own stats; another player is not found: no clan, no level, no points.
		/// </summary>
		private static Cmd_getPlayerClanStats.Response GetPlayerClanStats(string playerId)
		{
			Cmd_getPlayerClanStats.Response response = new Cmd_getPlayerClanStats.Response();
			response.clanName = string.Empty;
			if (playerId != Env.clan.API.PlayerInfo.playerId)
			{
				return response;
			}
			if (Clan.IsInClan())
			{
				response.clanName = Clan.GetClanName();
				response.clanLevel = Clan.GetClanLevel();
			}
			response.level = Rules.GetPlayerLevel();
			response.vp = Rules.gameState.pvpWinPoints;
			return response;
		}

		private static object AnswerGetPlayerClanStats(Cmd cmd)
		{
			return GetPlayerClanStats(((Cmd_getPlayerClanStats.Request)cmd.request).parameters.playerId);
		}

		/// <summary>
		/// With the player's own loadout, as the local profile reads it; another player's is empty.
		/// </summary>
		private static object AnswerGetPlayerClanStatsFull(Cmd cmd)
		{
			string playerId = ((Cmd_getPlayerClanStatsFull.Request)cmd.request).parameters.playerId;
			Cmd_getPlayerClanStats.Response stats = GetPlayerClanStats(playerId);
			Cmd_getPlayerClanStatsFull.Response response = new Cmd_getPlayerClanStatsFull.Response();
			response.clanName = stats.clanName;
			response.clanLevel = stats.clanLevel;
			response.level = stats.level;
			response.vp = stats.vp;
			response.equippedWeaponIds = new List<string>();
			response.upgrades = new Dictionary<string, UpgradesData>();
			response.equippedSupportDroneWeapons = new List<SupportDroneWeaponData64>();
			response.trapLevels = new Dictionary<string, int>();
			if (playerId == Env.clan.API.PlayerInfo.playerId)
			{
				UserProfileDataLocal profile = new UserProfileDataLocal();
				response.equippedWeaponIds.AddRange(profile.GetEquippedWeaponsIds());
				response.upgrades = profile.GetUpgradesIds();
				response.equippedBaseUnitSet = profile.GetBaseUnitSetId();
				response.equippedBody = profile.GetEquippedBodySkinId();
				response.baseRoomSet = profile.GetBaseRoomSetId();
				response.supportDrone = profile.GetDroneData();
				response.equippedSupportDroneWeapons.AddRange(profile.GetDroneWeapons());
				response.personalContributionExp = profile.GetPersonalContributionExp();
				response.trapLevels = Rules.gameState.trapLevels;
			}
			return response;
		}

		/// <summary>
		/// No other clan exists offline to have fought a war with: the log is empty.
		/// </summary>
		private static object AnswerGetClanWarBattleLog(Cmd cmd)
		{
			Cmd_getClanWarBatlleLog.Response response = new Cmd_getClanWarBatlleLog.Response();
			response.status = Clan.IsInClan() ? Cmd_getClanWarBatlleLog.Status.NO_ERROR : Cmd_getClanWarBatlleLog.Status.NOT_IN_CLAN;
			response.entries = new List<ClanWarBattleLogEntry>();
			return response;
		}

		/// <summary>
		/// One message per timeout, as the push rules allow it.
		/// </summary>
		private static object AnswerSendClanPushNotification(Cmd cmd)
		{
			string message = ((Cmd_sendClanPushNotification.Request)cmd.request).parameters.message;
			Cmd_sendClanPushNotification.Response response = new Cmd_sendClanPushNotification.Response();
			if (!Clan.IsInClan())
			{
				response.status = Cmd_sendClanPushNotification.Status.NOT_IN_CLAN;
			}
			else if (Rules.GetTimeToNextPushNotification() > TimeSpan.Zero)
			{
				response.status = Cmd_sendClanPushNotification.Status.YOU_CANT_SEND_MESSAGE_NOW;
			}
			else if (!Rules.IsPushMessageValid(message, Now))
			{
				response.status = Cmd_sendClanPushNotification.Status.MESSAGE_IS_NOT_VALID;
			}
			else
			{
				response.status = Cmd_sendClanPushNotification.Status.NO_ERROR;
			}
			response.serverTime = Now;
			response.lastPushNotificationTime = Rules.gameState.lastPushNotificationTime;
			return response;
		}

		/// <summary>
		/// The clan inventory rules check the purchase and that the clan's inventory takes the item.
		/// </summary>
		private static object AnswerBuyClanItem(Cmd cmd)
		{
			Cmd_buyClanItem.Request.Parameters parameters = ((Cmd_buyClanItem.Request)cmd.request).parameters;
			Cmd_buyClanItem.Response response = new Cmd_buyClanItem.Response();
			StoreItemRef storeItem = Rules.reference.Find<StoreItemRef>(parameters.itemId);
			ClanInventoryRules inventory = Env.clan.inventoryRules;
			if (!Clan.IsInClan())
			{
				response.status = Cmd_buyClanItem.Response.Status.NOT_IN_CLAN;
			}
			else if (storeItem != null
				&& inventory.CanBuyItem(storeItem.id, storeItem.item.id, string.Empty, parameters.currencyType, parameters.currencyAmount, parameters.withConversion, Now, Rules.GetCoeffsByTier(1f))
				&& inventory.CanAddItem(storeItem.item.id))
			{
				response.status = Cmd_buyClanItem.Response.Status.SUCCESS;
			}
			else
			{
				response.status = Cmd_buyClanItem.Response.Status.CANT_ADD_ITEM;
			}
			return response;
		}

		/// <summary>
		/// The refusal of a map that the clan's inventory can't put on its base (one the clan doesn't
		/// own): none of the codes that the client names, so it takes it as an unknown error, keeps its
		/// base and syncs the clan again.
		/// </summary>
		private const ClanWarRules.ErrorCode MAP_NOT_EQUIPPABLE = (ClanWarRules.ErrorCode)(-1);

		/// <summary>
		/// Above a member's rank, a map of the clan's inventory (ClanInventoryRules.CanEquipMapToBase,
		/// as the client decides), and while nobody else holds the base: the map's defenders are set up
		/// anew.
		/// </summary>
		private static object AnswerEquipClanBaseMap(Cmd cmd)
		{
			string mapId = ((Cmd_equipClanBaseMap.Request)cmd.request).parameters.itemId;
			Cmd_equipClanBaseMap.Response response = new Cmd_equipClanBaseMap.Response();
			response.mapDefendersSetups = new Dictionary<string, string>();
			if (!Clan.IsInClan())
			{
				response.error = ClanWarRules.ErrorCode.NOT_IN_CLAN;
			}
			else if (!Clan.ICanEquipClanMapBase(Clan.GetCurrentMember()))
			{
				response.error = ClanWarRules.ErrorCode.INVALID_ACCESS_LEVEL;
			}
			else if (Clan.GetClanState().clanInventory.GetEquippedBaseMap() == mapId)
			{
				response.error = ClanWarRules.ErrorCode.ALREADY_EQUIPPED;
				response.mapDefendersSetups = Clan.GetClanState().clanInventory.GetMapDefendersSetup();
			}
			else if (!Env.clan.inventoryRules.CanEquipMapToBase(mapId))
			{
				response.error = MAP_NOT_EQUIPPABLE;
			}
			else if (!string.IsNullOrEmpty(Clan.GetClanState().clanBase.lockerPlayerId)
				&& !Env.clan.warRules.GetDefenderRules().IsManagementLockedBy(Env.clan.API.PlayerInfo.playerId))
			{
				response.error = ClanWarRules.ErrorCode.BASE_LOCKED;
			}
			else
			{
				response.error = ClanWarRules.ErrorCode.NO_ERROR;
			}
			return response;
		}
	}
}
