/*
 * Wraps the building of each server command in a typed method: callers pass the request parameters
 * and a listener, and get back the concrete command object. Each SendCmd_* method constructs its
 * command (from the caller's parameters where it takes any), assigns OnResponse and passes the
 * command through Send. Send is the one place in the class that calls Env.netflow. CGS keeps no
 * state of its own, so any order between commands rests with its callers. ClanService reaches
 * several of these methods through Env.cgs and applies the server's results to its clan rules
 * inside the listeners it passes.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// The game server's commands (CGS), as the game sends them: each SendCmd_* builds its command with
	/// the listener of the reply and hands it to Env.netflow, which sends it, or, in the offline build,
	/// has it answered locally. Each returns the command, so a caller can add listeners.
	/// </summary>
	public class CGS : Service
	{
		/// <summary>
		/// Queues a command built by the caller.
		/// </summary>
		public T Send<T>(T cmd) where T : Cmd
		{
			// Send does not read a result from Execute. Replies reach the caller only through the
			// listeners on the command.
			Env.netflow.Execute(cmd);
			// Because cmd is returned as the generic T, the caller keeps the concrete command
			// type, such as Cmd_buyArmor, rather than the base Cmd, and can add listeners without
			// a cast.
			return cmd;
		}

		#region Store

		/// <summary>
		/// Each store method takes the command's nested Request.Parameters type and an Action of
		/// its nested Response type. A request paired with the wrong kind of listener fails at
		/// compile time rather than at run time.
		/// </summary>
		public Cmd_buyArmor SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters args, Action<Cmd_buyArmor.Response> onResponse)
		{
			Cmd_buyArmor cmd = new Cmd_buyArmor(args);
			// The listener is assigned before Send, so it is already on the command when Execute
			// runs. A listener set only after Send could miss a reply that was handled during
			// Execute.
			cmd.OnResponse = onResponse;
			// T is inferred as Cmd_buyArmor here, which is why the return needs no cast.
			return Send(cmd);
		}

		public Cmd_buyBodySkin SendCmd_buyBodySkin(Cmd_buyBodySkin.Request.Parameters args, Action<Cmd_buyBodySkin.Response> onResponse)
		{
			Cmd_buyBodySkin cmd = new Cmd_buyBodySkin(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyWeapon SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters args, Action<Cmd_buyWeapon.Response> onResponse)
		{
			Cmd_buyWeapon cmd = new Cmd_buyWeapon(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buySupportDroneWeapon SendCmd_buySupportDroneWeapon(Cmd_buySupportDroneWeapon.Request.Parameters args, Action<Cmd_buySupportDroneWeapon.Response> onResponse)
		{
			Cmd_buySupportDroneWeapon cmd = new Cmd_buySupportDroneWeapon(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyBaseUnitSet SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters args, Action<Cmd_buyBaseUnitSet.Response> onResponse)
		{
			Cmd_buyBaseUnitSet cmd = new Cmd_buyBaseUnitSet(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyCountable SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters args, Action<Cmd_buyCountable.Response> onResponse)
		{
			Cmd_buyCountable cmd = new Cmd_buyCountable(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyRegionUnlock SendCmd_buyRegionUnlock(Cmd_buyRegionUnlock.Request.Parameters args, Action<Cmd_buyRegionUnlock.Response> onResponse)
		{
			Cmd_buyRegionUnlock cmd = new Cmd_buyRegionUnlock(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyItemPack SendCmd_buyItemPack(Cmd_buyItemPack.Request.Parameters args, Action<Cmd_buyItemPack.Response> onResponse)
		{
			Cmd_buyItemPack cmd = new Cmd_buyItemPack(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyWeaponUpgrade SendCmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args, Action<Cmd_buyWeaponUpgrade.Response> onResponse)
		{
			Cmd_buyWeaponUpgrade cmd = new Cmd_buyWeaponUpgrade(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyBaseUpgrade SendCmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args, Action<Cmd_buyBaseUpgrade.Response> onResponse)
		{
			Cmd_buyBaseUpgrade cmd = new Cmd_buyBaseUpgrade(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyAndOpenMysteryBox SendCmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args, Action<Cmd_buyAndOpenMysteryBox.Response> onResponse)
		{
			Cmd_buyAndOpenMysteryBox cmd = new Cmd_buyAndOpenMysteryBox(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyAndRefillChallenges SendCmd_buyAndRefillChallenges(Cmd_buyAndRefillChallenges.Request.Parameters args, Action<Cmd_buyAndRefillChallenges.Response> onResponse)
		{
			Cmd_buyAndRefillChallenges cmd = new Cmd_buyAndRefillChallenges(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_buyClanItem SendCmd_buyClanItem(Cmd_buyClanItem.Request.Parameters args, Action<Cmd_buyClanItem.Response> onResponse)
		{
			Cmd_buyClanItem cmd = new Cmd_buyClanItem(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_evolveTrap SendCmd_evolveTrap(Cmd_evolveTrap.Request.Parameters args, Action<Cmd_evolveTrap.Response> onResponse)
		{
			Cmd_evolveTrap cmd = new Cmd_evolveTrap(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_fuseItem SendCmd_fuseItem(Cmd_fuseItem.Request.Parameters args, Action<Cmd_fuseItem.Response> onResponse)
		{
			Cmd_fuseItem cmd = new Cmd_fuseItem(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_craftItem SendCmd_craftItem(Cmd_craftItem.Request.Parameters args, Action<Cmd_craftItem.Response> onResponse)
		{
			Cmd_craftItem cmd = new Cmd_craftItem(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_equipItem SendCmd_equipItem(Cmd_equipItem.Request.Parameters args, Action<Cmd_equipItem.Response> onResponse)
		{
			Cmd_equipItem cmd = new Cmd_equipItem(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_equipClanBaseMap SendCmd_equipClanBaseMap(Cmd_equipClanBaseMap.Request.Parameters args, Action<Cmd_equipClanBaseMap.Response> onResponse)
		{
			Cmd_equipClanBaseMap cmd = new Cmd_equipClanBaseMap(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_consumeEnergyItem SendCmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args, Action<Cmd_consumeEnergyItem.Response> onResponse)
		{
			Cmd_consumeEnergyItem cmd = new Cmd_consumeEnergyItem(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_collectSupply SendCmd_collectSupply(Cmd_collectSupply.Request.Parameters args, Action<Cmd_collectSupply.Response> onResponse)
		{
			Cmd_collectSupply cmd = new Cmd_collectSupply(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_unlockRepeatableMissionsSet SendCmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters args, Action<Cmd_unlockRepeatableMissionsSet.Response> onResponse)
		{
			Cmd_unlockRepeatableMissionsSet cmd = new Cmd_unlockRepeatableMissionsSet(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_saveDoubleCVAMission SendCmd_saveDoubleCVAMission(Cmd_saveDoubleCVAMission.Request.Parameters args, Action<Cmd_saveDoubleCVAMission.Response> onResponse)
		{
			Cmd_saveDoubleCVAMission cmd = new Cmd_saveDoubleCVAMission(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_giveDoMobReward SendCmd_giveDoMobReward(Cmd_giveDoMobReward.Request.Parameters args, Action<Cmd_giveDoMobReward.Response> onResponse)
		{
			Cmd_giveDoMobReward cmd = new Cmd_giveDoMobReward(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// Both IAP validations report through the shared IAPResponse type rather than a Response
		/// nested in the command. One listener can therefore serve either Cmd_validateIAP or
		/// Cmd_IAPValidateGVS.
		/// </summary>
		public Cmd_validateIAP SendCmd_validateIAP(Cmd_validateIAP.Request.Parameters args, Action<IAPResponse> onResponse)
		{
			Cmd_validateIAP cmd = new Cmd_validateIAP(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_IAPValidateGVS SendCmd_IAPValidateGVS(Cmd_IAPValidateGVS.Request.Parameters args, string productId, Action<IAPResponse> onResponse)
		{
			// productId goes to the constructor separately from args, so it is not part of the
			// Parameters object this method receives.
			Cmd_IAPValidateGVS cmd = new Cmd_IAPValidateGVS(args, productId);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// uniquenessDomain and isTimeCritical: see IUniqueCommand.
		/// </summary>
		public Cmd_checkPartnerCurrency SendCmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters args, Action<Cmd_checkPartnerCurrency.Response> onResponse, object uniquenessDomain, bool isTimeCritical)
		{
			// This is the only method in the class that sets properties beyond OnResponse. All
			// three are written before Send, so Execute sees the uniqueness settings together with
			// the listener.
			Cmd_checkPartnerCurrency cmd = new Cmd_checkPartnerCurrency(args);
			cmd.OnResponse = onResponse;
			// The domain is stored as the caller passed it; any object reference can serve as one.
			cmd.UniquenessDomain = uniquenessDomain;
			cmd.IsTimeCritical = isTimeCritical;
			return Send(cmd);
		}

		#endregion

		#region Player

		/// <summary>
		/// The player commands change nothing locally here. Whatever a reply should update is left
		/// to the listener the caller passes.
		/// </summary>
		public Cmd_completeDroneTutorial SendCmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args, Action<Cmd_completeDroneTutorial.Response> onResponse)
		{
			Cmd_completeDroneTutorial cmd = new Cmd_completeDroneTutorial(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_completeSupportDroneTutorial SendCmd_completeSupportDroneTutorial(Cmd_completeSupportDroneTutorial.Request.Parameters args, Action<Cmd_completeSupportDroneTutorial.Response> onResponse)
		{
			Cmd_completeSupportDroneTutorial cmd = new Cmd_completeSupportDroneTutorial(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_setTutorialStep SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters args, Action<Cmd_setTutorialStep.Response> onResponse)
		{
			Cmd_setTutorialStep cmd = new Cmd_setTutorialStep(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_setGameSettings SendCmd_setGameSettings(Cmd_setGameSettings.Request.Parameters args, Action<Cmd_setGameSettings.Response> onResponse)
		{
			Cmd_setGameSettings cmd = new Cmd_setGameSettings(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_pushNotificationsButtonPressed SendCmd_pushNotificationsButtonPressed(Cmd_pushNotificationsButtonPressed.Request.Parameters args, Action<Cmd_pushNotificationsButtonPressed.Response> onResponse)
		{
			Cmd_pushNotificationsButtonPressed cmd = new Cmd_pushNotificationsButtonPressed(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_ratedOrDeniedButtonPressed SendCmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters args, Action<Cmd_ratedOrDeniedButtonPressed.Response> onResponse)
		{
			Cmd_ratedOrDeniedButtonPressed cmd = new Cmd_ratedOrDeniedButtonPressed(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_changeNickname SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, Action<Cmd_changeNickname.Response> onResponse)
		{
			Cmd_changeNickname cmd = new Cmd_changeNickname(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_sendDefenseBragMail SendCmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters args, Action<Cmd_sendDefenseBragMail.Response> onResponse)
		{
			Cmd_sendDefenseBragMail cmd = new Cmd_sendDefenseBragMail(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_checkForPrizes SendCmd_checkForPrizes(Cmd_checkForPrizes.Request.Parameters args, Action<Cmd_checkForPrizes.Response> onResponse)
		{
			Cmd_checkForPrizes cmd = new Cmd_checkForPrizes(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_leaderboardsSync SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			Cmd_leaderboardsSync cmd = new Cmd_leaderboardsSync(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		#endregion

		#region Missions and duels

		/// <summary>
		/// startMission and finishMission are separate commands, and CGS neither pairs nor orders
		/// them. Sending the start before the finish is up to the caller.
		/// </summary>
		public Cmd_startMission SendCmd_startMission(Cmd_startMission.Request.Parameters args, Action<Cmd_startMission.Response> onResponse)
		{
			Cmd_startMission cmd = new Cmd_startMission(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_finishMission SendCmd_finishMission(Cmd_finishMission.Request.Parameters args, Action<Cmd_finishMission.Response> onResponse)
		{
			Cmd_finishMission cmd = new Cmd_finishMission(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_findOpponent SendCmd_findOpponent(Cmd_findOpponent.Request.Parameters args, Action<Cmd_findOpponent.Response> onResponse)
		{
			Cmd_findOpponent cmd = new Cmd_findOpponent(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_startDuel SendCmd_startDuel(Cmd_startDuel.Request.Parameters args, Action<Cmd_startDuel.Response> onResponse)
		{
			Cmd_startDuel cmd = new Cmd_startDuel(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_finishDuel SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters args, Action<Cmd_finishDuel.Response> onResponse)
		{
			Cmd_finishDuel cmd = new Cmd_finishDuel(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_startChallengeDuel SendCmd_startChallengeDuel(Cmd_startChallengeDuel.Request.Parameters args, Action<Cmd_startChallengeDuel.Response> onResponse)
		{
			Cmd_startChallengeDuel cmd = new Cmd_startChallengeDuel(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_finishChallengeDuel SendCmd_finishChallengeDuel(Cmd_finishChallengeDuel.Request.Parameters args, Action<Cmd_finishChallengeDuel.Response> onResponse)
		{
			Cmd_finishChallengeDuel cmd = new Cmd_finishChallengeDuel(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_verifyVIPEventReward SendCmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters args, Action<Cmd_verifyVIPEventReward.Response> onResponse)
		{
			Cmd_verifyVIPEventReward cmd = new Cmd_verifyVIPEventReward(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// This is the only method without a Parameters argument or a typed listener. The command
		/// is built with no arguments, and the caller's Action takes no response.
		/// </summary>
		public Cmd_findWGOpponent SendCmd_findWGOpponent(Action onResponse)
		{
			Cmd_findWGOpponent cmd = new Cmd_findWGOpponent();
			// The lambda drops the response object and only invokes the caller's Action through
			// LangUtils.InvokeEvent. The caller learns that a reply came, but nothing of its
			// content.
			cmd.OnResponse = response => LangUtils.InvokeEvent(onResponse);
			return Send(cmd);
		}

		/// <summary>
		/// This method uses the standalone ResetEndlessCooldownCmdParams and the general
		/// DefaultResponse instead of types nested in the command.
		/// </summary>
		public Cmd_resetEndlessCooldown SendCmd_resetEndlessCooldown(ResetEndlessCooldownCmdParams args, Action<DefaultResponse> onResponse)
		{
			Cmd_resetEndlessCooldown cmd = new Cmd_resetEndlessCooldown(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		#endregion

		#region Clan

		/// <summary>
		/// ClanService.GetPlayerClanStats sends this with only playerId set. It hands the
		/// response's clan name, clan level, level, vp and banned flag to its own callback.
		/// </summary>
		public Cmd_getPlayerClanStats SendCmd_getPlayerClanStats(Cmd_getPlayerClanStats.Request.Parameters args, Action<Cmd_getPlayerClanStats.Response> onResponse)
		{
			Cmd_getPlayerClanStats cmd = new Cmd_getPlayerClanStats(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// ClanService.GetPlayerClanStatsFull wraps this command's response in
		/// UserProfileDataCGSFull before passing it to its callback.
		/// </summary>
		public Cmd_getPlayerClanStatsFull SendCmd_getPlayerClanStatsFull(Cmd_getPlayerClanStatsFull.Request.Parameters args, Action<Cmd_getPlayerClanStatsFull.Response> onResponse)
		{
			Cmd_getPlayerClanStatsFull cmd = new Cmd_getPlayerClanStatsFull(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// ClanService.TryToShowClanWarTrophiesReward sends this with index 0 and size 1 and reads
		/// only entries[0] of the reply. It keeps a flag set until the reply arrives, so it never
		/// has two of these requests pending.
		/// </summary>
		public Cmd_getClanWarBatlleLog SendCmd_getClanWarBatlleLog(Cmd_getClanWarBatlleLog.Request.Parameters args, Action<Cmd_getClanWarBatlleLog.Response> onResponse)
		{
			Cmd_getClanWarBatlleLog cmd = new Cmd_getClanWarBatlleLog(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// ClanService.AcceptJoinRequest adds the member locally only on Success and only if the
		/// player is not already a member. It then adds MinutesForLockJoinInClan to the reply's
		/// clanLeaveTime; for example, a leave at 12:00 with 60 minutes gives a lock ending at
		/// 13:00.
		/// </summary>
		public Cmd_acceptClanJoinRequest SendCmd_acceptClanJoinRequest(Cmd_acceptClanJoinRequest.Request.Parameters args, Action<Cmd_acceptClanJoinRequest.Response> onResponse)
		{
			Cmd_acceptClanJoinRequest cmd = new Cmd_acceptClanJoinRequest(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// ClanService.SetRankInClan applies the new rank to its rules only when this reply's
		/// status is Success and the player is still a member locally.
		/// </summary>
		public Cmd_setRankInClan SendCmd_setRankInClan(Cmd_setRankInClan.Request.Parameters args, Action<Cmd_setRankInClan.Response> onResponse)
		{
			Cmd_setRankInClan cmd = new Cmd_setRankInClan(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		/// <summary>
		/// Replies come as RemoveFromClanCmdResponse, a type not nested in the command.
		/// ClanService.KickFromClan removes the member locally only when the status is Success and
		/// the local player is in a clan.
		/// </summary>
		public Cmd_kickFromClan SendCmd_kickFromClan(Cmd_kickFromClan.Request.Parameters args, Action<RemoveFromClanCmdResponse> onResponse)
		{
			Cmd_kickFromClan cmd = new Cmd_kickFromClan(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		#endregion

		#region Facebook

		/// <summary>
		/// The Facebook commands, and SendCmd_SubsValidate grouped with them, differ from the other
		/// methods only in their request and response types.
		/// </summary>
		public Cmd_fbLogin SendCmd_fbLogin(Cmd_fbLogin.Request.Parameters args, Action<Cmd_fbLogin.Response> onResponse)
		{
			Cmd_fbLogin cmd = new Cmd_fbLogin(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_fbMessage SendCmd_fbMessage(Cmd_fbMessage.Request.Parameters args, Action<Cmd_fbMessage.Response> onResponse)
		{
			Cmd_fbMessage cmd = new Cmd_fbMessage(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_fbReceive SendCmd_fbReceive(Cmd_fbReceive.Request.Parameters args, Action<Cmd_fbReceive.Response> onResponse)
		{
			Cmd_fbReceive cmd = new Cmd_fbReceive(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_fbUpdate SendCmd_fbUpdate(Cmd_fbUpdate.Request.Parameters args, Action<Cmd_fbUpdate.Response> onResponse)
		{
			Cmd_fbUpdate cmd = new Cmd_fbUpdate(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		public Cmd_SubsValidate SendCmd_SubsValidate(Cmd_SubsValidate.Request.Parameters args, Action<Cmd_SubsValidate.Response> onResponse)
		{
			Cmd_SubsValidate cmd = new Cmd_SubsValidate(args);
			cmd.OnResponse = onResponse;
			return Send(cmd);
		}

		#endregion
	}
}
