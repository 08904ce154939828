/*
 * Shows a modal profile for another player or a bot, and carries the clan management and challenge
 * actions for that profile. Each factory fills the context fields, switches the stats area to its
 * waiting state and calls InitStats. InitStats runs either straight away or from a clan stats
 * callback, and Init then subscribes to clan change messages. InitStats refreshes the buttons and
 * header labels, then loads the detailed stats from cached profile data, masked placeholders,
 * walled garden bot defaults or an asynchronous profile request. Those successful paths end in
 * FinishGettingStats. Each server command turns off the netflow auto resolver and shows a wait
 * modal, and its callbacks turn the resolver back on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Gluon;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Services;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Only one of the context fields _clanMemberState, _clanJoinRequest, _wgBotRef and _botRef is
	/// normally set, by whichever factory built the dialog. UpdateButtonsVisibillity reads that
	/// context to decide which actions to show.
	/// </summary>
	public class PlayerProfileDialog : ModalDialogContent, MessageClanChanged.ISubscriber
	{
		private const string RESOURCE_PATH = @"GUI/Menu/Prefabs/PlayerProfileDialog";

		public GameObject PromoteButton;
		public GameObject DemoteButton;
		public GameObject KickButton;
		public GameObject InviteButton;
		public GameObject AcceptButton;
		public GameObject DeclineButton;
		public GameObject ChallengeButton;

		public GameObject PlayerStatsPanel;
		public LabelLocalization PlayerName;
		public LabelLocalization PlayerLevelValue;
		public LabelLocalization PlayerVPValue;

		public GameObject ClanStatsPanel;
		public LabelLocalization ClanName;
		
		public WeaponsPanel WeaponsPanel;

		public GameObject NoDrone;
		public GameObject HaveDrone;
		public GameObject DroneInfoNotAvailable;
		public LabelLocalization DronePowerLabel;

		public GameObject BaseInfoNotAvailable;
		public GameObject BaseInfo;
		public Transform BaseIconOffset;
		public LabelLocalization BaseNameLabel;
		public ItemStarsPlate BaseStarsPlate;
		public LabelLocalization BasePowerLabel;
		
		public GameObject UserGameStatsGO;
		public GameObject WaitingUserGameStatsGO;
		public GameObject RetryGetPlayerAttributesGroup;
		
		public GameObject InfoNotAvailableGO;
		public GameObject InfoPlayerBanned;
		public GameObject ChallengeCountsObject;
		public LabelLocalization ChallengesCountLeft;
		public LabelLocalization ChallengesCountMax;
		public LabelLocalization ChallengesTimer;
		
		public StoreItemIcon profileIcon;
		public GameObject loadingProfileGO;
		
		// traps
		public TrapsShortPageGrid trapsGrid;
		
		// perks
		public PerksShortPageGrid perksGrid;

		/// <summary>
		/// Set only for walled garden bots. It routes the stats to ShowWGBotFullInfo and hides
		/// every clan and challenge button.
		/// </summary>
		PVPWalledGardenBotRef _wgBotRef;
		/// <summary>
		/// Set only for static bots, whose factory also sets _infoUnavailable. The bot is used only
		/// as the name source.
		/// </summary>
		StaticBotRef _botRef;
		String _clanName = String.Empty;
		ClanJoinRequest _clanJoinRequest;
		int _clanLevel;
		ClanMemberState _clanMemberState;
		PlayerInfo _playerInfo;
		int _level;
		long _exp;
		long _vp;
		string _mailId = String.Empty;
		float _baseTier;
		/// <summary>
		/// When true, clan name, level and VP show "***", and the weapons, base and drone panels
		/// show their empty or unavailable state.
		/// </summary>
		bool _infoUnavailable;
		bool _banned;
		/// <summary>
		/// Called with the handled request after an accept or decline succeeds, so the caller can
		/// drop it from its list.
		/// </summary>
		Action<ClanJoinRequest> _onRemoveRequestAction;
		/// <summary>
		/// Full profile of the viewed player, from a clan stats callback or from
		/// UserProfile.GetByUserId. OnChallenge needs it, and FinishGettingStats recomputes _banned
		/// from it.
		/// </summary>
		IUserProfileData _profileData;
		/// <summary>
		/// Non-null only while the viewer has no challenges left. Update then uses it to tick the
		/// refresh countdown.
		/// </summary>
		DoRarely _timerDoRarely;
		Action _refreshOutMemberList;

		/// <summary>
		/// Opens the profile from a clan member list. The member state, clan name and level from
		/// the list are shown at once unless the reference asks for fresh stats from the server.
		/// </summary>
		public static PlayerProfileDialog Create(ClanMemberState userState, ClanState clanState, Action refresh)
		{
			var dialog =ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;
			dialog._clanName = clanState.name;
			// Turns the clan's experience into a display level through the clan rules.
			dialog._clanLevel = Env.clan.rules.FindClanLevelByXp(clanState.exp,1).level;
			dialog._clanMemberState = userState;
			dialog._playerInfo = userState.player_info;
			dialog._level = userState.level;
			dialog._vp = userState.vp ;
			dialog._infoUnavailable = false;
			// Puts the stats area into its waiting state before any data arrives, so a slow
			// callback leaves a spinner and not stale content.
			dialog.StartGettingStats();
			dialog._refreshOutMemberList = refresh;
			if(NeedGetActualClanStats()){
				Env.clan.GetPlayerClanStatsFull(userState.player_info.playerId, 
					(string clanName, int clanLevel, int level, long vp, IUserProfileData profileData)=>{
					
						// The callback can arrive after the dialog has been destroyed. Unity's
						// overloaded equality makes a destroyed dialog compare equal to null, so
						// the callback writes nothing then.
						if(dialog != null){
							dialog._clanName = clanName;
							dialog._clanLevel = clanLevel;
							dialog._level = level;
							dialog._vp = vp;
							dialog._banned = profileData.GetBan();
							dialog._profileData = profileData;
							dialog.InitStats();	
						}
					}
				);
			}else{
				dialog.InitStats();	
			}
			// Runs after InitStats, so SetupRevengeMailId must be called after Create or Init will
			// clear its value.
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Opens the profile from a pending clan join request. The clan name is blanked because the
		/// applicant is not shown as a member of any clan yet.
		/// </summary>
		public static PlayerProfileDialog Create(ClanJoinRequest clanJoinRequest, Action<ClanJoinRequest> onRemoveRequestAction)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;
			dialog._onRemoveRequestAction = onRemoveRequestAction;
			dialog._clanJoinRequest = clanJoinRequest;
			dialog._clanName = String.Empty;
			dialog._clanLevel = 0;
			dialog._playerInfo = clanJoinRequest.playerInfo;
			dialog._level = clanJoinRequest.level;
			dialog._vp = clanJoinRequest.vp;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();
			
			if(NeedGetActualClanStats()){
				Env.clan.GetPlayerClanStatsFull(clanJoinRequest.playerInfo.playerId, 
				(string clanName, int clanLevel, int level, long vp, IUserProfileData profileData)=>{
					
						if(dialog != null){
							dialog._clanName = clanName;
							dialog._clanLevel = clanLevel;
							dialog._level = level;
							dialog._vp = vp;
							dialog._banned = profileData.GetBan();
							dialog._profileData = profileData;
							dialog.InitStats();	
						}
					}
				);
			}else{

				dialog.InitStats();	
			}
			
			
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// Opens a profile known only by PlayerInfo. Level, VP and clan are unknown here, so one of
		/// the two clan stats requests is always made. InitStats runs only when its callback
		/// arrives, and until then level and VP stay 0.
		/// </summary>
		public static PlayerProfileDialog Create(PlayerInfo playerInfo)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;
			dialog._playerInfo = playerInfo;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();
			if(NeedGetActualClanStats()){
				Env.clan.GetPlayerClanStatsFull(playerInfo.playerId, 
				(string clanName, int clanLevel, int level, long vp, IUserProfileData profileData)=>{
						if(dialog != null){
							dialog._clanName = clanName;
							dialog._clanLevel = clanLevel;
							dialog._level = level;
							dialog._vp = vp;
							dialog._banned = profileData.GetBan();
							dialog._profileData = profileData;
							dialog.InitStats();	
						}
					}
				);
			}else{
				// The short request reports a ban flag but no profile data. UpdateUserGameStats
				// then fetches the profile, and FinishGettingStats replaces this ban flag with the
				// profile's.
				Env.clan.GetPlayerClanStats(playerInfo.playerId, 
	            (string clanName, int clanLevel, int level, long vp, bool banned)=>
	            {
						if(dialog != null){
							dialog._clanName = clanName;
							dialog._clanLevel = clanLevel;
							dialog._level = level;
							dialog._vp        = vp;
							dialog._banned    = banned;
							dialog.InitStats();	
						}
					}
				);	
			}
			
			
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// Bot level is read from the bot ref when labels are drawn. _level stays 0, and
		/// ShowWGBotFullInfo passes it to the base descriptor.
		/// </summary>
		public static PlayerProfileDialog CreateWalledGardenBotProfile(PVPWalledGardenBotRef botRef)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;			
			dialog._clanName = String.Empty;
			dialog._vp = botRef.VP;
			dialog._wgBotRef = botRef;
			dialog._infoUnavailable = false;
			dialog.StartGettingStats();
			dialog.InitStats();
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// Static bots have no data to show, so every stat is masked and VP is forced to 0.
		/// </summary>
		public static PlayerProfileDialog CreateStaticBotProfile(StaticBotRef botRef)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileDialog;
			dialog._clanName = String.Empty;
			dialog._vp = 0;
			dialog._botRef = botRef;
			dialog._infoUnavailable = true;
			dialog.StartGettingStats();
			dialog.InitStats();
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// Reads a reference flag, default false, that decides whether factories ask the server for
		/// full clan stats.
		/// </summary>
		private static bool NeedGetActualClanStats(){
			return RefUtils.GetBoolOrDefault(Env.play.reference, "need_receive_actual_player_clan_state", false);
		}

		/// <summary>
		/// Drives the challenge refresh countdown while no challenges are left. DoEvery(1.0f)
		/// throttles the work.
		/// </summary>
		void Update()
		{
			if(_timerDoRarely != null && _timerDoRarely.DoEvery(1.0f))
			{
				// The next challenge day starts one day after ChallengesDay. Server time is
				// shifted by challengeRefreshHoursOffset hours before the compare. Example: offset
				// 3, now 20:00 on day D, ChallengesDay is midnight D. The shifted time is 23:00 D,
				// nextDay is 00:00 D+1, and the label shows one hour.
				var date = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset,0,0);
				var nextDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
				if(date <= nextDay && Env.play.rules.gameState.PlayerData.ChallengesTodayCount != 0)
				{
					TimeSpan ts = nextDay - date;
					ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(ts);
                }
				else
				{
					// Once the boundary has passed, or the count has dropped to zero, the rules
					// move to the new challenge day. The button refresh then clears _timerDoRarely
					// if challenges are available again.
					Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
					UpdateButtonsVisibillity();
				}
			}
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public override void Init()
		{
			base.Init();
			_mailId = String.Empty;
			GameMessenger.Get<MessageClanChanged>().Subscribe(this);
		}
		
		public override void DestroyContent()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.DestroyContent();
		}
		
		public void SetupRevengeMailId(string mailId)
		{
			_mailId = mailId;
		}

		#region ISubscriber

		/// <summary>
		/// Another dialog or this one may have changed clan state, so the buttons are rebuilt. This
		/// is skipped when the viewer is no longer in a clan.
		/// </summary>
		public void OnClanChanged()
		{
			if(Env.clan.rules.IsInClan())
			{
				UpdateButtonsVisibillity();
			}
		}

		#endregion

        /// <summary>
        /// Promotes by one step: Member becomes Officer and Officer becomes ClanLeader. Any other
        /// rank keeps newRank at Member, so the rank check below fails and nothing happens. If the
        /// rules now forbid promotion, the buttons are refreshed to hide the stale action.
        /// </summary>
        public void OnPromote()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanPromoteUser(_clanMemberState))
			{
				var newRank = ClanMemberState.Rank.Member;
				switch (_clanMemberState.rank)
				{
					case ClanMemberState.Rank.Member:
						newRank = ClanMemberState.Rank.Officer;
						break;
					case ClanMemberState.Rank.Officer:
						newRank = ClanMemberState.Rank.ClanLeader;
						break;
				}
				
				if (newRank > _clanMemberState.rank)
				{
					// Promoting an officer uses its own confirmation text, since that step hands
					// over clan leadership.
					var notificationType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK;
					switch (_clanMemberState.rank)
						{
							case ClanMemberState.Rank.Officer:
								notificationType = ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK;
								break;
						}
					
					ClanUIWarningsFlow.ShowNotificationDialog(
						notificationType,
						_playerInfo.nickName,
						() =>
						{
							SetNewRank(newRank, true);
						});
				}
			}
			else
			{
				UpdateButtonsVisibillity();
			}
        }
		
		/// <summary>
		/// Demotion always goes back to Member, after the viewer confirms. If the rules now forbid
		/// demotion, the buttons are refreshed.
		/// </summary>
		public void OnDemote()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanDemoteUser(_clanMemberState))
			{
				ClanUIWarningsFlow.ShowNotificationDialog(
					ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK,
					_playerInfo.nickName,
					() =>
					{
						SetNewRank(ClanMemberState.Rank.Member, false);
					});
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}
		
		/// <summary>
		/// The wait modal is shown before the confirmation. It is hidden when the viewer cancels,
		/// when a clan war is still running, or when the server answers. A successful kick
		/// refreshes the member list, notifies subscribers and closes the dialog. Every other
		/// status shows a warning and leaves the dialog open.
		/// </summary>
		public void OnKick()
		{
			if (_clanMemberState != null && Env.clan.rules.ICanKickUser(_clanMemberState))
			{
				Action onPositiveClick = () =>
						{
							if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
							{
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
								DialogWait.HideModal();
							}
							else
							{
								// The auto resolver stays off until the kick callback returns, and
								// that callback turns it back on for every status.
								Env.netflow.DisableAutoResolver();
								Env.clan.KickFromClan(_playerInfo.playerId, (status) =>
									{
										DialogWait.HideModal();
										Env.netflow.EnableAutoResolver();

										switch (status)
										{
											case RemoveFromClanCmdResponse.Status.InvalidAccessLevel:
											   ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_KICK_INVALID_ACCESS_LEVEL); 
											   break;
											case RemoveFromClanCmdResponse.Status.CannotRemoveLeader:
											   ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.LEADER_CANT_BE_KICKED); 
											   break;
											case RemoveFromClanCmdResponse.Status.NoClan:
											   ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY);
											   break;
											case RemoveFromClanCmdResponse.Status.ClanWarNotEnded:
											   ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED); 
											   break;
											
											case RemoveFromClanCmdResponse.Status.Success:
												Env.gameAnalytics.clanAnalytics.MemberKickedOut();
												GameMessenger.Get<MessageClanChanged>().Send();
												_refreshOutMemberList.InvokeEvent(); 
												Destroy();
												break;
										}    
									}
								);
							}
						};

				DialogWait.ShowModal();
				
				ClanUIWarningsFlow.ShowNotificationDialog(
					ClanUIWarningsFlow.NOTIFICATION_TYPES.YOU_REALY_WANT_KICK_PLAYER_WITH_NICK, 
					_playerInfo.nickName,
					onPositiveClick,
					DialogWait.HideModal);
			}
			else
			{
				UpdateButtonsVisibillity();
			}
		}
		
        /// <summary>
        /// Clan war state and member capacity are checked on the client before the request is sent.
        /// Example: with ClanMembersCountMax 30 and 30 members, the clan-full warning appears and
        /// no command is sent.
        /// </summary>
        public void OnAcceptRequest()
		{
			if (_clanJoinRequest != null)
			{
				if (!Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
				{
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
				}
				else if (Env.clan.rules.GetClanMembers().Count() < Env.play.rules.consts.ClanMembersCountMax)
				{
					Env.netflow.DisableAutoResolver();
					DialogWait.ShowModal();
					Env.clan.AcceptJoinRequest(_clanJoinRequest, (status, lockTimeByLeaveClan) =>
					{
						DialogWait.HideModal();
						Env.netflow.EnableAutoResolver();
						
						switch (status)
						{
							case Cmd_acceptClanJoinRequest.Status.AlreadyInClan:
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN);
								break;
							case Cmd_acceptClanJoinRequest.Status.ClanIsFull:
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
								break;
							case Cmd_acceptClanJoinRequest.Status.ClanWarNotEnded:
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CLANWAR_NOT_ENDED);
								break;
							case Cmd_acceptClanJoinRequest.Status.LeaveTimeNotExpired:
								ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME, GetRestLeaveClanTime(lockTimeByLeaveClan));
								break;
							
							// Every status not listed above, success included, is treated as
							// handled. The request is removed through the caller's callback and
							// the dialog closes.
							default:
								_onRemoveRequestAction.InvokeEvent(_clanJoinRequest);
								GameMessenger.Get<MessageClanChanged>().Send();
								Destroy();
								break;
						}
					});
				}
				else
				{
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED);
				}
			}
			else
			{
				UpdateButtonsVisibillity();
			}
        }
		
        /// <summary>
        /// On success the request is removed and the dialog closes. On failure a warning is shown
        /// and the dialog stays open so the viewer can retry.
        /// </summary>
        public void OnDeclineRequest()
		{
			if (_clanJoinRequest != null)
			{
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				Env.clan.DeleteJoinRequest(
					_clanJoinRequest,
					()=>
					{
						DialogWait.HideModal();	
						Env.gameAnalytics.clanAnalytics.ApplicationDeclined();
						_onRemoveRequestAction.InvokeEvent(_clanJoinRequest);
						Env.netflow.EnableAutoResolver();
						Destroy();
					},
					()=>
					{
						DialogWait.HideModal();
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_DECLINE_MEMBER_REQUEST);
						Env.netflow.EnableAutoResolver();
					});
			}
			else
			{
				UpdateButtonsVisibillity();
			}
        }
		
        /// <summary>
        /// Without player info there is no id to invite, so nothing happens. A failed invite keeps
        /// the dialog open and shows a warning.
        /// </summary>
        public void OnSendInvite()
		{
			if (_playerInfo == null)
			{
				return;
			}

			if (Env.clan.rules.ICanSendInvite())
			{
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				Env.clan.SendInviteByPlayerId(
					_playerInfo.playerId,
					() =>
					{
						DialogWait.HideModal();
						Env.gameAnalytics.clanAnalytics.InvitationToClanSent();
						Env.netflow.EnableAutoResolver();
						Destroy();
					},
					response =>
					{
						DialogWait.HideModal();
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_SEND_INVITE_TO_THIS_PLAYER);
						Env.netflow.EnableAutoResolver();
					}
				);
			}
			else
			{
				UpdateButtonsVisibillity();
			}
        }

		/// <summary>
		/// Retry handler for the failed-load group. It reruns the same load path used at startup.
		/// </summary>
		public void OnGetAttributes()
		{
			UpdateUserGameStats();
		}
		
		/// <summary>
		/// Does nothing until the full profile has loaded. With no daily challenges left it opens
		/// the refill dialog. Otherwise it starts a challenge with the cached level, VP, base tier,
		/// revenge mail id and clan level.
		/// </summary>
		public void OnChallenge()
		{
			if (_profileData != null && _playerInfo != null)
			{
				if (Env.play.rules.consts.challengePerDay > Env.play.rules.gameState.PlayerData.ChallengesTodayCount)
				{
					Env.play.TryStartChallenge(_profileData, _playerInfo, _level, _vp, _baseTier, _mailId, _clanLevel);
				}
				else
				{
					RefillChallengesDialog.Create();
				}
			}
		}

		public void OnHelpPressed()
		{
			PlayerProfileHelpDialog.Create();
		}

		/// <summary>
		/// Formats the time until the leave lock expires as total hours and minutes. Example: a
		/// lock ending in 26 h 5 min gives "26:05", because hours are not wrapped at 24.
		/// </summary>
		private string GetRestLeaveClanTime(DateTime lockTimeByLeaveClan)
		{
			TimeSpan lockTime = lockTimeByLeaveClan - Env.serverTime.UtcNow;

			string restLockTimeLabelText = 
				Zenmetor.Localization.Strings.GetStringFormat("{0:00}:{1:00}",(int)lockTime.TotalHours, lockTime.Minutes);

			return restLockTimeLabelText;
		}
		
		/// <summary>
		/// Every server status ends the same way: clan change subscribers are notified, the
		/// resolver is turned back on and the dialog closes. Success also records analytics and
		/// refreshes the member list. A permission failure closes the dialog without a warning.
		/// </summary>
		private void SetNewRank(ClanMemberState.Rank newRank, bool promote)
		{
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.clan.SetRankInClan(_playerInfo.playerId, newRank, status =>
			{
				DialogWait.HideModal();
				
				switch(status)
				{
					case Cmd_setRankInClan.Status.Success:

						if(promote) 
						{
							Env.gameAnalytics.clanAnalytics.Promoted(newRank);
						}
						else
						{
							Env.gameAnalytics.clanAnalytics.Demoted(newRank);
						}
						_refreshOutMemberList.InvokeEvent();
						break;
					case Cmd_setRankInClan.Status.cannot_be_permission:
						break;
					case Cmd_setRankInClan.Status.Player_not_found:
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.PLAYER_ALREADY_NOT_IN_CLAN);
						break;
				}
				
				GameMessenger.Get<MessageClanChanged>().Send();
				Env.netflow.EnableAutoResolver();
				Destroy();
			});
		}

		/// <summary>
		/// The name comes from the first context that is set, in this order: walled garden bot,
		/// static bot, player. Static bots keep level 0, but their labels are masked anyway.
		/// </summary>
		private void UpdateUserAttributesUI()
		{
			int level = 0;
			string name = String.Empty;
			if (_wgBotRef != null)
			{
				name = Env.play.GetPVPWalledGardenBotName(_wgBotRef);
				level = _wgBotRef.level;
			}
			else if (_botRef != null)
			{
				name = _botRef.name;
			}
			else if (_playerInfo != null)
			{
				name = _playerInfo.nickName;
				level = _level;
			}
			PlayerName.nonLocalizedText = name;
			ClanName.nonLocalizedText = !_infoUnavailable ? _clanName : "***";
			PlayerLevelValue.nonLocalizedText = !_infoUnavailable ? level.ToString() : "***";
			PlayerVPValue.nonLocalizedText = !_infoUnavailable ? _vp.ToString("n0") : "***";
			
			// The clan panel is hidden only when the shown clan text is empty. Masked profiles
			// show "***", so their clan panel stays visible.
			var isClanEnabled = !string.IsNullOrEmpty(ClanName.nonLocalizedText);
			ClanStatsPanel.SetActive(isClanEnabled);
		}

		/// <summary>
		/// Every button is null-checked, so prefabs may leave any of them out. Kick is the only
		/// management action still offered for a banned player. The challenge counter and timer
		/// objects are updated only when the challenge button exists.
		/// </summary>
		private void UpdateButtonsVisibillity()
		{
			bool isWalledGardenBot = (_wgBotRef != null);
			bool isMember = (_clanMemberState != null);
			bool isRequest = (_clanJoinRequest != null);
			bool mySelf = (_playerInfo != null) 
							&& (_playerInfo.playerId == Gluon.Instance.playerInfo.playerId);

			if (PromoteButton != null)
			{
				PromoteButton.SetActive(
					!isWalledGardenBot 
					&& isMember 
					&& Env.clan.rules.ICanPromoteUser(_clanMemberState) && !_banned);
			}
			if (DemoteButton != null)
			{
				DemoteButton.SetActive(
					!isWalledGardenBot 
					&& isMember 
					&& Env.clan.rules.ICanDemoteUser(_clanMemberState) && !_banned);
			}
			if (KickButton != null)
			{
				KickButton.SetActive(!isWalledGardenBot && isMember && Env.clan.rules.ICanKickUser(_clanMemberState));
			}
			if (InviteButton != null)
			{
				InviteButton.SetActive(
					!isWalledGardenBot 
					&& !isMember 
					&& !isRequest
					&& Env.clan.rules.ICanSendInvite() && !_banned);
			}
			if (AcceptButton != null)
			{
				AcceptButton.SetActive(!isWalledGardenBot && isRequest && !_banned);
			}
			if (DeclineButton != null)
			{
				DeclineButton.SetActive(!isWalledGardenBot && isRequest && !_banned);
			}
			if (ChallengeButton != null)
			{
				// Challenges left is the daily allowance minus today's count. At zero or below,
				// the counter is swapped for the refresh countdown and the Update timer is
				// started.
				var challengesLeft = Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount;
				ChallengeButton.SetActive(!isWalledGardenBot && _playerInfo != null && !mySelf && !TutorialProps.InProgress && !_banned);
				ChallengeCountsObject.SetActive(challengesLeft > 0);
				ChallengesTimer.gameObject.SetActive(challengesLeft <= 0);
				if(challengesLeft <= 0)
				{
					var date = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset,0,0);
					var nextDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
					TimeSpan ts = nextDay - date;
					ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(ts);
					// A fresh DoRarely is created on every refresh while out of challenges. This
					// restarts the one-second throttle.
					_timerDoRarely = new DoRarely();
				}
				else
				{
					ChallengesCountLeft.nonLocalizedText = challengesLeft.ToString();
					ChallengesCountMax.nonLocalizedText = Env.play.rules.consts.challengePerDay.ToString();
					_timerDoRarely = null;
				}
			}
		}

		/// <summary>
		/// A profile opened without member or join request context may still belong to the viewer's
		/// own clan. A matching clan name then pulls that member's state from the local member
		/// list, so the management buttons can appear. If no member matches, the lookup gives null.
		/// </summary>
		private void InitStats()
		{
			if (_clanJoinRequest == null &&
			    _clanMemberState == null &&
			    Env.clan.rules.IsInClan() &&
			    string.Equals(_clanName, Env.clan.rules.GetClanName()))
			{
				var members = Env.clan.rules.GetClanMembers().ToList();
				_clanMemberState = members.Find(s => s.player_info.playerId == _playerInfo.playerId);
			}

			// The challenge day is rolled forward before the buttons read today's count.
			Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);

			UpdateButtonsVisibillity();
			UpdateUserAttributesUI();
			UpdateUserGameStats();
			InfoPlayerBanned.SetActive(_banned);
		}
		
		/// <summary>
		/// Chooses the source of the detailed stats. Cached profile data is used directly, masked
		/// profiles get placeholders, and walled garden bots get defaults. Other players are
		/// requested by id, and a failed request swaps the spinner for the retry group.
		/// </summary>
		void UpdateUserGameStats()
		{
			RetryGetPlayerAttributesGroup.SetActive(false);
			if(_profileData != null)
			{
				UserGameStatsGO.SetActive(false);
				WaitingUserGameStatsGO.SetActive(true);
				OnCompleteGetUserFullInfo(_profileData);
			}
			else if (_infoUnavailable)
			{
				ShowFullNotAvailableInfo();
			}
			else if (_wgBotRef != null) 
			{
				ShowWGBotFullInfo();
			}
			else
			{
				UserGameStatsGO.SetActive(false);
				WaitingUserGameStatsGO.SetActive(true);
				UserProfile.GetByUserId(
						_playerInfo.playerId,
						OnCompleteGetUserFullInfo,
						() =>
						{
							// Skips the UI updates when the request fails after the dialog's
							// GameObject is gone.
							if(gameObject != null)
							{
								WaitingUserGameStatsGO.SetActive(false);
								RetryGetPlayerAttributesGroup.SetActive(true);
							}
						}
					);
			}
		}

		void ShowFullNotAvailableInfo()
		{
			InitWeaponPanel(null, null);
			InitProfileIcon(RefUtils.GetString(Env.play.reference, "default_player_body_skin_id"));
			InitBasePanel(null, 0);
			InitDronePanel(null);
			FinishGettingStats();
		}

		/// <summary>
		/// A walled garden bot has no stored loadout. It shows the initial game state's weapons at
		/// base power, plus the tutorial assault weapon if that is missing. The base uses the
		/// initial base unit set with no upgrades and the bot's own power, and no drone is shown.
		/// </summary>
		void ShowWGBotFullInfo()
		{
			WaitingUserGameStatsGO.SetActive(false);
			UserGameStatsGO.SetActive(true);
			
			var assaultWeaponId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
			GameStateRef gameState = ((IReference)Env.play.reference).Get<GameStateRef>("initial");
			List<string> weapons = gameState.GetWeapons().ToList();
			if (!string.IsNullOrEmpty(assaultWeaponId) && !weapons.Contains(assaultWeaponId))
			{
				weapons.Add(assaultWeaponId);	
			}
			InitWeaponPanel(weapons, weaponRef => weaponRef.power);
			
			var baseData = new BaseDescriptor(string.Empty, gameState.base_unit_set, new List<BaseUpgradeRef>(), _level);
			InitBasePanel(baseData, _wgBotRef.power);
			InitDronePanel(null);
			InitProfileIcon(RefUtils.GetString(Env.play.reference, "default_player_body_skin_id"));
			FinishGettingStats();	
			trapsGrid.Init();
			perksGrid.Init();
		}
		
		/// <summary>
		/// Applies a loaded profile to the weapons, base, drone, icon, traps and perks panels, then
		/// ends the waiting state. Perks are told whether the player has a clan.
		/// </summary>
		void OnCompleteGetUserFullInfo(IUserProfileData profileData)
		{
			if(gameObject == null)
				return;
			_profileData = profileData;
			// Weapon power is base power plus one term per upgrade. An upgrade aimed at this
			// weapon adds its own power, and any other upgrade adds upgradePowerByLevel at its
			// level. Example: base 100, a matching upgrade worth 20, and another at level 2 where
			// the table gives 15: 100 + 20 + 15 = 135.
			InitWeaponPanel(profileData.GetEquippedWeaponsIds().ToList(), weaponRef =>
			{
				long power = weaponRef.power;
				UpgradesData upgradesData;
				profileData.GetUpgradesIds().TryGetValue(weaponRef.id, out upgradesData);
				List<UpgradeRef> upgradeRefs = InventoryUtils.GetUpgradesRef<UpgradeRef>(Env.play.reference, upgradesData);
				foreach(var upgrade in upgradeRefs)
				{
					if(upgrade.upgradable_item_id == weaponRef.id)
					{
						power += upgrade.power;
					}
					else
					{
						power += weaponRef.upgradePowerByLevel[upgrade.level];
					}
				}
				return power;
			});
			
			UpgradesData baseSetUpgradesData;
			profileData.GetUpgradesIds().TryGetValue(profileData.GetBaseUnitSetId(), out baseSetUpgradesData);
			List<BaseUpgradeRef> baseSetUpgradeRefs = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, baseSetUpgradesData);
			var baseData = new BaseDescriptor(string.Empty, profileData.GetBaseUnitSetId(), baseSetUpgradeRefs, _level);
			// The base tier is kept for OnChallenge, which passes it on when a challenge starts.
			_baseTier = baseData.Tier;
			InitBasePanel(baseData, baseData.power);
			InitDronePanel(profileData.GetDroneData());
			InitProfileIcon(profileData.GetEquippedBodySkinId());
			FinishGettingStats();
			trapsGrid.Init(_profileData);
			perksGrid.Init(_profileData, !string.IsNullOrEmpty(_clanName));
		}

		/// <summary>
		/// The icon loads asynchronously. When it is ready the loading indicator is hidden and the
		/// texture two children down is raised to depth 5.
		/// </summary>
		void InitProfileIcon(string bodyId)
		{
			var playerBody = ((IReference)Env.play.reference).Get<PlayerBodySkinRef>(bodyId);
			profileIcon.Init(playerBody.profileIconPrefab, playerBody.profile_pack_id, playerBody, (go)=> 
			{ 
			    loadingProfileGO.SetActive(false);
				var profileTex = profileIcon.transform.GetChild(0);
				if(profileTex != null)
				{
					var icon = profileTex.GetChild(0);
					if(icon != null)
					{
						var texture = icon.GetComponent<UITexture>();
						if(texture != null)
						{
							texture.depth = 5;
						}
					}
				}				
			});
		}
		
		/// <summary>
		/// Masked profiles always get an empty weapon list and plain weapon power, whatever the
		/// caller passed. The panel reads the list through a lambda, so it sees the list held here.
		/// </summary>
		void InitWeaponPanel(List<string> equippedWeapons, Func<PlayerWeaponRef,long> getWeaponPower)
		{
			if (_infoUnavailable)
			{
				equippedWeapons = new List<string>();
				getWeaponPower = weaponRef => weaponRef.power;
			}
			WeaponsPanel.Init(()=>equippedWeapons, getWeaponPower);
		}

		/// <summary>
		/// An existing icon is reused when its name matches "tier" plus the upgrade tier. Otherwise
		/// it is destroyed and the tier's prefab is loaded, reset to the local origin and given
		/// that name for the next compare.
		/// </summary>
		void InitBasePanel(BaseDescriptor baseDescription, long basePower)
		{
			if (_infoUnavailable || baseDescription == null)
			{
				BaseInfo.SetActive(false);
				BaseInfoNotAvailable.SetActive(true);
				return;
			}

			if (BaseIconOffset != null)
			{
				var icon = BaseIconOffset.childCount <= 0 ? null : BaseIconOffset.GetChild(0);
				if (icon == null || icon.name != "tier" + baseDescription.UpgradeTier)
				{
					if (icon != null)
					{
						UnityEngine.Object.Destroy(icon.gameObject);
					}

					icon = Utils.LoadAndInstantiate(baseDescription.GetUpgradeIconPath()).transform;
					icon.parent = BaseIconOffset;
					icon.localPosition = Vector3.zero;
					icon.localRotation = Quaternion.identity;
					icon.localScale = Vector3.one;
					icon.name = "tier" + baseDescription.UpgradeTier;
				}
			}
			
			BaseNameLabel.nonLocalizedText = baseDescription.GetLocalizedName();
			BasePowerLabel.nonLocalizedText = UIUtil.ToShortString(basePower);
			BaseStarsPlate.SetCount(baseDescription.Tier);
			BaseInfoNotAvailable.SetActive(false);
			BaseInfo.SetActive(true);
		}
		
		/// <summary>
		/// Exactly one of the three drone objects ends up active: unavailable for masked profiles,
		/// no drone when no drone id is set, or have drone. The power label shows the drone level
		/// that matches the drone's XP.
		/// </summary>
		void InitDronePanel(SupportDroneData64 droneData)
		{
			if (_infoUnavailable)
			{
				DroneInfoNotAvailable.SetActive(true);
				NoDrone.SetActive(false);
				HaveDrone.SetActive(false);
				return;
			}

			if (droneData == null || string.IsNullOrEmpty(droneData.Id))
			{
				DroneInfoNotAvailable.SetActive(false);
				NoDrone.SetActive(true);
				HaveDrone.SetActive(false);
				return;
			}

			var droneRef = ((IReference)Env.play.reference).Get<SupportDroneRef>(droneData.Id);
			var droneLevelRef = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp);
			DronePowerLabel.nonLocalizedText = UIUtil.ToShortString(droneLevelRef.power);
			
			DroneInfoNotAvailable.SetActive(false);
			NoDrone.SetActive(false);
			HaveDrone.SetActive(true);
		}

		/// <summary>
		/// Shows only the waiting spinner and hides the stats, retry and unavailable groups.
		/// </summary>
		void StartGettingStats()
		{
			RetryGetPlayerAttributesGroup.SetActive(false);
			WaitingUserGameStatsGO.SetActive(true);
			UserGameStatsGO.SetActive(false);
			InfoNotAvailableGO.SetActive(false);
		}

		/// <summary>
		/// Ends the waiting state. The ban flag is recomputed from _profileData, so without loaded
		/// profile data the player counts as not banned, whatever an earlier callback set. The
		/// buttons are then rebuilt with that flag.
		/// </summary>
		void FinishGettingStats()
		{
			if (_infoUnavailable)
			{
				InfoNotAvailableGO.SetActive(true);
			}
			RetryGetPlayerAttributesGroup.SetActive(false);
			WaitingUserGameStatsGO.SetActive(false);
			UserGameStatsGO.SetActive(true);

			_banned = _profileData != null && _profileData.GetBan();
			InfoPlayerBanned.SetActive(_banned);
			
			UpdateButtonsVisibillity();
		}
	}
}
