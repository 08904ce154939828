using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Services
{
	/// <summary>
	/// The local player's clan: the clan rules, war rules and clan inventory rules over the clan
	/// state, and the clan operations of the screens, which go to the server as commands and are
	/// applied to the rules when the server agrees. The rules are built on the play rules, and
	/// built again whenever Play assigns a new game state; the clan state carries over.
	/// </summary>
	public class ClanService : Service
	{
		/// <summary>
		/// What SyncClan brings up to date: the clan state or the clan inventory.
		/// </summary>
		public enum SyncState
		{
			CLAN_STATE,
			CLAN_INVENTORY
		}

		/// <summary>
		/// The player as the clan server knows it.
		/// </summary>
		public class ClanAPI
		{
			public PlayerInfo PlayerInfo
			{
				get { return Gluon.Instance.playerInfo; }
			}
		}

		private const string LAST_SHOWN_SEASON_KEY = "ClanService.LastShownSeason";
		private const string LAST_SHOWN_WAR_KEY = "ClanService.LastShownWar";

		public readonly ClanAPI API = new ClanAPI();

		/// <summary>
		/// Clan inventory pushes are applied only after the first sync; before it they are ignored.
		/// </summary>
		public bool pushesAccepted { get; private set; }

		/// <summary>
		/// Server time of the last full clan inventory sync; pushes sent before it are already in.
		/// </summary>
		public DateTime lastClanInventoryStateUpdate { get; private set; }

		/// <summary>
		/// Raised when the clan inventory changed from outside: a push or a sync.
		/// </summary>
		public Action clanInventoryUpdated;

		private PlayRules _playRules;
		private StoreRules _store;
		private ClientClanRules _rules;
		private ClanWarRules _warRules;
		private ClientClanInventoryRules _inventoryRules;
		private bool _warLogRequested;

		public ClientClanRules rules
		{
			get { EnsureRules(); return _rules; }
		}

		public ClanWarRules warRules
		{
			get { EnsureRules(); return _warRules; }
		}

		/// <summary>
		/// Null until Play has a game state.
		/// </summary>
		public ClientClanInventoryRules inventoryRules
		{
			get { EnsureRules(); return _inventoryRules; }
		}

		public override void ShutDown()
		{
			if (_inventoryRules != null)
			{
				_inventoryRules.ShutDown();
				_inventoryRules = null;
			}
			_rules = null;
			_warRules = null;
			_playRules = null;
			_store = null;
			pushesAccepted = false;
		}

		#region Sync

		/// <summary>
		/// Brings the clan state or inventory up to date and then calls onComplete. This build has
		/// no clan server to read them from (the clan state only changes through the commands
		/// below), so the local state is the current one: the sync marks it current, lets pushes
		/// in and tells the listeners.
		/// </summary>
		public void SyncClan(SyncState syncState, Action onComplete = null)
		{
			pushesAccepted = true;
			switch (syncState)
			{
				case SyncState.CLAN_STATE:
					GameMessenger.Get<MessageClanChanged>().Send();
					break;
				case SyncState.CLAN_INVENTORY:
					lastClanInventoryStateUpdate = Env.serverTime.UtcNow;
					clanInventoryUpdated.InvokeEvent();
					break;
			}
			onComplete.InvokeEvent();
		}

		/// <summary>
		/// Brings the named clan attributes up to date; the defenders setup of a base map is kept
		/// under the map's id. As with SyncClan, the local values are the current ones here, so
		/// nothing changes.
		/// </summary>
		public void SyncClan(List<string> attributeNames)
		{
		}

		/// <summary>
		/// Checks the membership again after the server said the player is in no clan.
		/// </summary>
		public void ForceUpdateStatus(Action onSuccess, Action onFail)
		{
			SyncClan(SyncState.CLAN_STATE, onSuccess);
		}

		#endregion

		#region Players

		public void GetPlayerClanStats(string playerId, Action<string, int, int, long, bool> onReceived)
		{
			Env.cgs.SendCmd_getPlayerClanStats(new Cmd_getPlayerClanStats.Request.Parameters { playerId = playerId }, response =>
			{
				if (onReceived != null)
				{
					onReceived(response.clanName, response.clanLevel, response.level, response.vp, response.banned);
				}
			});
		}

		/// <summary>
		/// As GetPlayerClanStats, plus the player's loadout as profile data.
		/// </summary>
		public void GetPlayerClanStatsFull(string playerId, Action<string, int, int, long, IUserProfileData> onReceived)
		{
			Env.cgs.SendCmd_getPlayerClanStatsFull(new Cmd_getPlayerClanStatsFull.Request.Parameters { playerId = playerId }, response =>
			{
				if (onReceived != null)
				{
					onReceived(response.clanName, response.clanLevel, response.level, response.vp, new UserProfileDataCGSFull(response));
				}
			});
		}

		/// <summary>
		/// The member's level follows the player's; the clan screens hear of it.
		/// </summary>
		public void ProcessPlayerExperienceChanged(int addedExp)
		{
			ClanMemberState member = GetCurrentMemberOrNull();
			if (member == null)
			{
				return;
			}
			member.level = Env.play.rules.GetPlayerLevel();
			GameMessenger.Get<MessageClanPlayerChanged>().Send(member.player_info.playerId);
		}

		/// <summary>
		/// VP won or lost count for the member and the clan alike.
		/// </summary>
		public void ProcessPlayerVPChanged(int addedVP)
		{
			ClanMemberState member = GetCurrentMemberOrNull();
			if (member == null)
			{
				return;
			}
			rules.AddCurrentMemberVP(addedVP);
			rules.state.SortMembers();
			GameMessenger.Get<MessageClanPlayerChanged>().Send(member.player_info.playerId);
		}

		public void ProcessPlayerNicknameChanged(string nickname)
		{
			ClanMemberState member = GetCurrentMemberOrNull();
			if (member == null)
			{
				return;
			}
			member.player_info.nickName = nickname;
			ClanState state = rules.state;
			if (state.owner_info != null && state.owner_info.playerId == member.player_info.playerId)
			{
				state.owner_info.nickName = nickname;
			}
			GameMessenger.Get<MessageClanPlayerChanged>().Send(member.player_info.playerId);
		}

		#endregion

		#region Members

		public void KickFromClan(string playerId, Action<RemoveFromClanCmdResponse.Status> onResponse)
		{
			Env.cgs.SendCmd_kickFromClan(new Cmd_kickFromClan.Request.Parameters { userId = playerId }, response =>
			{
				if (response.status == RemoveFromClanCmdResponse.Status.Success && rules.IsInClan())
				{
					rules.KickFromClan(playerId);
				}
				onResponse.InvokeEvent(response.status);
			});
		}

		/// <summary>
		/// A leader made of another member hands the leadership over (ClanRules.SetRankInClan).
		/// </summary>
		public void SetRankInClan(string playerId, ClanMemberState.Rank rank, Action<Cmd_setRankInClan.Status> onResponse)
		{
			Env.cgs.SendCmd_setRankInClan(new Cmd_setRankInClan.Request.Parameters { userId = playerId, rank = rank }, response =>
			{
				if (response.status == Cmd_setRankInClan.Status.Success && rules.IsInClan() && rules.GetMember(playerId) != null)
				{
					rules.SetRankInClan(playerId, rank);
				}
				onResponse.InvokeEvent(response.status);
			});
		}

		/// <summary>
		/// The accepted player joins as a member and gets a free cell of the war base. The second
		/// argument of onResponse is when the player's lock after leaving another clan ends; it
		/// matters for LeaveTimeNotExpired.
		/// </summary>
		public void AcceptJoinRequest(ClanJoinRequest request, Action<Cmd_acceptClanJoinRequest.Status, DateTime> onResponse)
		{
			Env.cgs.SendCmd_acceptClanJoinRequest(new Cmd_acceptClanJoinRequest.Request.Parameters { userId = request.playerInfo.playerId }, response =>
			{
				if (response.status == Cmd_acceptClanJoinRequest.Status.Success && rules.IsInClan() && rules.GetMember(request.playerInfo.playerId) == null)
				{
					rules.AcceptJoinRequest(new ClanMemberState
					{
						player_info = request.playerInfo,
						rank = ClanMemberState.Rank.Member,
						level = request.level,
						vp = request.vp
					});
				}
				DateTime lockEnd = response.clanLeaveTime + TimeSpan.FromMinutes(Env.play.rules.consts.MinutesForLockJoinInClan);
				onResponse.InvokeEvent(response.status, lockEnd);
			});
		}

		/// <summary>
		/// Declining an application is a request to the clan server's group of the clan, which this
		/// build has no connection to: onFail is called.
		/// </summary>
		public void DeleteJoinRequest(ClanJoinRequest request, Action onSuccess, Action onFail)
		{
			onFail.InvokeEvent();
		}

		/// <summary>
		/// Invitations go to the clan server's group of the clan, which this build has no
		/// connection to: onFail is called with the reason.
		/// </summary>
		public void SendInviteByPlayerId(string playerId, Action onSuccess, Action<string> onFail)
		{
			onFail.InvokeEvent("The clan server is not available");
		}

		#endregion

		#region Contributions

		/// <summary>
		/// Contributes currency for the given clan XP (the daily limit may trim the XP, not the
		/// price) and finishes the contribution screen's flow. onLevelUp runs when the clan reached
		/// a new level.
		/// </summary>
		public void ContributeCurrency(CountableItemType currency, long cxpToGain, Action onLevelUp)
		{
			int levelBefore = rules.GetClanLevel();
			rules.ContributeCurrency(currency, cxpToGain);

			ClanContributionScreen screen = GetCurrentScreen() as ClanContributionScreen;
			if (screen != null)
			{
				screen.FinishContribution();
			}
			else
			{
				DialogWait.HideModal();
			}

			if (rules.GetClanLevel() > levelBefore)
			{
				onLevelUp.InvokeEvent();
			}
		}

		/// <summary>
		/// Pays for another full daily limit; the contribution screen tells how it went.
		/// </summary>
		public void ContributionDailyLimitReset()
		{
			if (!rules.CanResetContributionDailyLimit())
			{
				ClanContributionScreen.HandleDailyLimitResetFailure();
				return;
			}
			rules.ContributionDailyLimitReset();
			ClanContributionScreen.HandleDailyLimitResetSuccess();
		}

		#endregion

		#region Clan war dialogs

		/// <summary>
		/// Announces the clan's war season once per season.
		/// </summary>
		public void TryToShowClanSeasonStart()
		{
			if (!rules.IsInClan() || !rules.HasActiveClanSeason())
			{
				return;
			}

			string seasonId = rules.GetClanState().seasonRef;
			if (PlayerPrefs.GetString(LAST_SHOWN_SEASON_KEY, string.Empty) == seasonId)
			{
				return;
			}
			PlayerPrefs.SetString(LAST_SHOWN_SEASON_KEY, seasonId);

			ClanWarSeasonRef seasonRef = Env.play.reference.Find<ClanWarSeasonRef>(seasonId);
			ClanWarStartDialog.Create(
				Strings.GetString("LID_CLAN_WARS_SEASON_START_TITLE"),
				Strings.GetStringFormat("LID_CLAN_WARS_SEASON_START_MESSAGE", seasonRef.seasonNumber),
				Strings.GetString("LID_OK"),
				null);
		}

		/// <summary>
		/// Once the clan's war is over, shows the trophies the clan took in it, as the last entry of
		/// the clan's war log tells. Each war is shown once.
		/// </summary>
		public void TryToShowClanWarTrophiesReward()
		{
			if (_warLogRequested || !rules.IsInClan())
			{
				return;
			}

			ClanWarState war = rules.GetClanState().war;
			if (war == null || !warRules.IsWarFinished(Env.serverTime.UtcNow))
			{
				return;
			}

			string warKey = war.endTime.Ticks.ToString();
			if (PlayerPrefs.GetString(LAST_SHOWN_WAR_KEY, string.Empty) == warKey)
			{
				return;
			}

			_warLogRequested = true;
			Env.cgs.SendCmd_getClanWarBatlleLog(new Cmd_getClanWarBatlleLog.Request.Parameters { index = 0, size = 1 }, response =>
			{
				_warLogRequested = false;
				PlayerPrefs.SetString(LAST_SHOWN_WAR_KEY, warKey);
				if (response.status != Cmd_getClanWarBatlleLog.Status.NO_ERROR || response.entries == null || response.entries.Count == 0)
				{
					return;
				}

				ClanWarBattleLogEntry entry = response.entries[0];
				if (entry.currentTrophies <= 0)
				{
					return;
				}
				ClanWarStartDialog.Create(
					Strings.GetString("LID_CLAN_WAR_TROPHIES_REWARD_TITLE"),
					Strings.GetStringFormat("LID_CLAN_WAR_TROPHIES_REWARD_MESSAGE", entry.enemyClan, entry.currentTrophies, entry.maxTrophies),
					Strings.GetString("LID_OK"),
					null);
			});
		}

		#endregion

		/// <summary>
		/// The clan rules stand on the play rules and the store: they are built again, with the
		/// clan state carried over, when Play has new rules or the store is new. The inventory
		/// rules, a vendor of the store, need Play's game state, so they wait for the play rules.
		/// </summary>
		private void EnsureRules()
		{
			PlayRules playRules = Env.play != null ? Env.play.rules : null;
			if (_rules != null && playRules == _playRules && Env.store == _store)
			{
				return;
			}

			ClanState state = _rules != null ? _rules.state : null;
			if (_inventoryRules != null)
			{
				_inventoryRules.ShutDown();
			}

			_playRules = playRules;
			_store = Env.store;
			_rules = new ClientClanRules(playRules);
			_warRules = new ClanWarRules(playRules, _rules);
			_inventoryRules = playRules != null && _store != null
				? new ClientClanInventoryRules(playRules, _rules, _warRules.GetDefenderRules(), _store, Env.play)
				: null;
			_rules.Init(_warRules, _inventoryRules);
			_rules.SetState(state);
		}

		private ClanMemberState GetCurrentMemberOrNull()
		{
			return rules.IsInClan() ? rules.GetCurrentMember() : null;
		}

		private static BaseScreen GetCurrentScreen()
		{
			return ScreensManager.Exists() ? ScreensManager.Instance.GetCurrentScreen() : null;
		}
	}
}
