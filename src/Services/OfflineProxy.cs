using System;
using System.Collections.Generic;
using System.Text;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Services
{
	/// <summary>
	/// The game server of the offline build (EnvFlags.UsesOfflineProxy): Env.netflow hands it the
	/// commands that wait for a reply (Question and Exchange flows), and it answers them from the
	/// client's own rules, as JSON, the way the server would. A command it knows no answer for gets a
	/// reply that carries only the server time: no opponent found, no prizes, no Facebook messages.
	/// Directive commands don't come here: the client has applied them already, and their default reply
	/// is the answer.
	/// </summary>
	public class OfflineProxy
	{
		/// <summary>
		/// The reply to a command the offline build has no answer for.
		/// </summary>
		private class EmptyResponse : BaseResponse
		{
			public DateTime serverTime;
		}

		private readonly Dictionary<string, Func<Cmd, object>> _answers;

		public OfflineProxy()
		{
			// Keyed by the commands' names on the server.
			_answers = new Dictionary<string, Func<Cmd, object>>
			{
				{ "finishMission", AnswerFinishMission },
				{ "collectSupply", AnswerCollectSupply },
				{ "buyAndOpenMysteryBox", AnswerBuyAndOpenMysteryBox },
				{ "changeNickname", AnswerChangeNickname },
				{ "verifyVIPEventRewards", AnswerVerifyVIPEventReward },
				{ "leaderboardsSync", AnswerLeaderboardsSync },
				{ "fbUpdate", AnswerFBUpdate },
				{ "buyClanItem", AnswerBuyClanItem },
				{ "equipClanBaseMap", AnswerEquipClanBaseMap },
				{ "startEndlessMission", AnswerStartEndlessMission },
				{ "checkPointEndlessMission", AnswerCheckPointEndlessMission },
				{ "finishEndlessMission", AnswerFinishEndlessMission },
			};
		}

		/// <summary>
		/// The reply to cmd, as the server would send it.
		/// </summary>
		public string Answer(Cmd cmd)
		{
			Func<Cmd, object> answer;
			object response;
			if (_answers.TryGetValue(cmd.command, out answer))
			{
				response = answer(cmd);
			}
			else
			{
				response = new EmptyResponse { serverTime = Now };
			}
			return JSONCodec.Encode(response, true);
		}

		private static DateTime Now
		{
			get { return Env.serverTime.UtcNow; }
		}

		private static PlayRules Rules
		{
			get { return Env.play.rules; }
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
				foreach (StoreItemRef item in Rules.GetDropForMission(win, mission.id))
				{
					response.dropped_store_items.Add(item.id);
				}
			}
			return response;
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
		/// No leaderboard runs offline.
		/// </summary>
		private static object AnswerLeaderboardsSync(Cmd cmd)
		{
			Cmd_leaderboardsSync.Response response = new Cmd_leaderboardsSync.Response();
			response.activeLeaderboards = new List<LeaderboardInfo>();
			response.lastLeaderboardSync = Now;
			response.serverTime = Now;
			return response;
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
		/// Clans live on the server: offline the player is in none.
		/// </summary>
		private static object AnswerBuyClanItem(Cmd cmd)
		{
			Cmd_buyClanItem.Response response = new Cmd_buyClanItem.Response();
			response.status = Cmd_buyClanItem.Response.Status.NOT_IN_CLAN;
			return response;
		}

		private static object AnswerEquipClanBaseMap(Cmd cmd)
		{
			Cmd_equipClanBaseMap.Response response = new Cmd_equipClanBaseMap.Response();
			response.error = ClanWarRules.ErrorCode.NOT_IN_CLAN;
			return response;
		}
	}
}
