/*
 * Runs the client side of challenge duels and Facebook social actions for the Play service.
 * Starting a duel checks energy first. If the rules allow the start, a pack download dialog opens,
 * queued network operations are flushed, and the start command is sent; only its response updates
 * local rules, after which gameplay is built from the opponent's profile. Finishing sends the
 * result, clears the current mission, waits for a mail leaderboard sync, and then applies the
 * reward and drops and shows the result dialog. Facebook login and reward claims apply rewards
 * only when the server answers "OK"; invites and updates pass the server response on to the
 * caller.
 */
using zenmetor.Gluon;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.ASocial;
using LZ4Sharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Модель игры и взаимодействие с сервером
	/// </summary>
	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// Energy is checked first: if the challenge energy cost cannot be consumed, only the
		/// energy dialog opens. Otherwise, when profile and player info are both present and the
		/// rules allow a start (the server's current time is passed for both time arguments), the
		/// pack dialog's callback shows a modal wait, starts the duel on the server and builds
		/// gameplay once that completes.
		/// </summary>
		public void TryStartChallenge(IUserProfileData profileData, PlayerInfo playerInfo, int level, long opponentVP, float baseTier, string mailId, int clanLevel)
		{
			if (!rules.CanConsumeEnergy(rules.consts.challengeEnergyCost))
			{
				EnergyDialog.Create();
				return;
			}

			if (profileData != null && playerInfo != null && rules.CanStartChallenge(mailId, Env.serverTime.UtcNow, Env.serverTime.UtcNow))
			{
				GirlDownloadPacksDialog.Create(GetRequiredDLCPacksForPVP(), true, () =>
				{
					DialogWait.ShowModal();
					StartChallengeDuel(playerInfo.playerId, mailId, baseTier, () =>
					{
						DialogWait.HideModal();
						StartChallengeDuelGameplay(profileData, playerInfo, level, opponentVP, clanLevel);
					});
				});
				return;
			}

			RevengedMailData revengedMail = null;
			if (string.IsNullOrEmpty(mailId) == false)
			{
				revengedMail = rules.gameState.ChallengeRevengedMails.Find(m => m.Id == mailId);
			}
		}

		/// <summary>
		/// Builds a challenge duel MissionDescriptor from the opponent's profile. Base upgrades
		/// come from the upgrade set keyed by the base unit set id. Sniper and assault power each
		/// come from the equipped weapon of that type plus its upgrade data, which stays at its
		/// default when TryGetValue finds no entry. The contribution level is looked up from the
		/// opponent's personal contribution XP.
		/// </summary>
		private void StartChallengeDuelGameplay(IUserProfileData profileData, PlayerInfo playerInfo, int level, long opponentVP, int clanLevel)
		{
			UpgradesData upgradesIds;
			profileData.GetUpgradesIds().TryGetValue(profileData.GetBaseUnitSetId(), out upgradesIds);
			var refUpgrades = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, upgradesIds);
			var equipedWeapons = profileData.GetEquippedWeaponsIds().ToList();
			var sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper, equipedWeapons);
			UpgradesData sniperUpgradesData;
			profileData.GetUpgradesIds().TryGetValue(sniper.id, out sniperUpgradesData);
			var sniperPower = Env.play.rules.GetPowerForOpponentWeapon(sniper, sniperUpgradesData);
			var assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault, equipedWeapons);
			UpgradesData assaultUpgradesData;
			profileData.GetUpgradesIds().TryGetValue(assault.id, out assaultUpgradesData);
			var assaultPower = Env.play.rules.GetPowerForOpponentWeapon(assault, assaultUpgradesData);

			var levelData = Env.play.rules.GetPersonalRules().FindContributionLevelByXp(profileData.GetPersonalContributionExp(), 0);
			var result = MissionDescriptor.CreateChallengeDuel(
				new BaseDescriptor(profileData.GetBaseRoomSetId(), profileData.GetBaseUnitSetId(), refUpgrades, level),
				profileData.GetEquippedBodySkinId(),
				sniperPower,
				assaultPower,
				profileData.GetDroneData(),
				profileData.GetDroneWeapons().ToList(),
				false, 
				clanLevel, 
				levelData.level
			);

			// The mission must be assigned before PrototypeGame.Start. The opponent name stored
			// next is later shown by the result dialog in ProcessFinishChallengeDuel.
			PrototypeGame.Mission = result;

			Env.staticData.OpponentName = playerInfo.nickName;
			Env.gameAnalytics.PROG__MISSION_STARTED__PVP((int)opponentVP);

			PrototypeGame.Start();
		}

		/// <summary>
		/// The gameplay flag is set before anything else. The real start runs only after the
		/// network operation queue has finished flushing.
		/// </summary>
		public void StartChallengeDuel(string opponentId, string mailId, float opponentBaseTier, Action onComplete)
		{
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.netflow.FlushOperationsQueue(() => StartChallengeDuelImpl(opponentId, mailId, opponentBaseTier, onComplete));
		}

		/// <summary>
		/// Help notifications stay paused until FinishChallengeDuel's response resumes them. Local
		/// duel data is created and started only after the server answers. Energy listeners then
		/// receive the new energy bars, and the caller's completion runs last.
		/// </summary>
		private void StartChallengeDuelImpl(string opponentId, string mailId, float opponentBaseTier, Action onComplete)
		{
			Env.helpShift.PauseDisplayNotifications();

			Env.cgs.SendCmd_startChallengeDuel(new Cmd_startChallengeDuel.Request.Parameters { opponentID = opponentId, revengedMailID = mailId, startDuelTime = Env.serverTime.UtcNow }, response =>
			{
				rules.CreateChallengeDuelData(opponentId, opponentBaseTier);
				rules.StartChallengeDuel(mailId, Env.serverTime.UtcNow);

				GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);

				onComplete.InvokeEvent();
			});
		}

		/// <summary>
		/// A modal wait is shown until the server answers. The opponent skin id is read before the
		/// mission is cleared because the result dialog still needs it. Result processing waits for
		/// the mail leaderboard sync, while notifications resume immediately without waiting for
		/// it.
		/// </summary>
		public void FinishChallengeDuel(MissionResult missionResult)
		{
			DialogWait.ShowModal();
			Env.cgs.SendCmd_finishChallengeDuel(new Cmd_finishChallengeDuel.Request.Parameters { result = missionResult }, response =>
			{
				DialogWait.HideModal();

				// Аналитика
				Env.gameAnalytics.PROG__MISSION_ENDED(response.reward.Win, true);
				Analytics.Calculator.SetPlayerPVPReward(null);

				var opponentSkinId = PrototypeGame.Mission.OpponentSkinId;
				PrototypeGame.Mission = null;

				Env.SyncMailLeaderboards(delegate
				{
					ProcessFinishChallengeDuel(missionResult.armorSufferedDamage, opponentSkinId, response);
				});
				Env.helpShift.ResumeDisplayNotifications();
			});
		}

		/// <summary>
		/// Records brag data for the active duel's opponent under the returned mail id and clears
		/// the gameplay flag. Dropped ids are mapped to StoreItemRefs; ids with no reference are
		/// left out of the list given to the rules, but the raw id list still goes to the dialog.
		/// The reward and armor damage are then applied before the dialog opens.
		/// </summary>
		private void ProcessFinishChallengeDuel(float armorSufferedDamage, string opponentSkinId, Cmd_finishChallengeDuel.Response response)
		{
			rules.SetBragData(rules.gameState.ActiveChallengeDuelData.opponentId, response.mailId, true);
			Env.flags.Reset(EnvFlags.GameplayRunning);

			// When the quality settings disable runtime analytics, the queued tutorial analytics
			// are processed here, after the duel ends.
			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			var dropedItems = new List<StoreItemRef>();
			if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
			{
				response.dropped_store_items.ForEach(i =>
				{
					var lootItem = reference.Get<StoreItemRef>(i);
					if (lootItem != null)
					{
						dropedItems.Add(lootItem);
					}
				});
			}

			rules.FinishChallengeDuel(response.reward, dropedItems, Env.serverTime.UtcNow);
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
			// Runs when the result dialog closes: it announces ResultDialogClosed and then
			// finalizes the mission.
			System.Action onComplete = () =>
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
				FinalizeMission();
			};

			ResultChallengeDialog.Create(response.reward, true, Env.staticData.OpponentName, "", response.dropped_store_items, opponentSkinId, onComplete);
		}

		/// <summary>
		/// Currency is spent and the daily challenge count refreshed locally before the server
		/// command is sent. The response callback is empty, so local state neither waits for nor
		/// reacts to the server.
		/// </summary>
		public void BuyAndRechargeChallenges(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
		{
			rules.ConsumeCurrency(item, currency, price, withConversion, GetTierCoeffForItem(item));
			rules.RefreshChallengesCountToday();
			Env.gameAnalytics.ECO__CHALLENGES_ITEM_SOURCE(item, EventSource.Store);

			Env.cgs.SendCmd_buyAndRefillChallenges(new Cmd_buyAndRefillChallenges.Request.Parameters { itemId = item.id, currencyType = currency, currencyAmount = price, withConversion = withConversion }, s =>
			{
			});

		}

		public void ProcessChallengePush(ServerPushPacket packet)
		{
			// The pushed result dialog appears only while the player has challenge notifications
			// turned on.
			if (IsChallengeNotificationsEnabled())
			{
				ResultChallengeDialog.Create(packet);
			}
		}

		public StoreItemRef GetRefillChallengesItem()
		{
			// Returns the first store item whose item is a ChallengeRefillRef, or the default
			// value when none matches.
			var itemCoinsRef = reference.GetAll<StoreItemRef>().Find(i => { return (i.item is ChallengeRefillRef); });
			return itemCoinsRef;
		}

		public bool IsChallengeNotificationsEnabled()
		{
			// A missing preference reads as 1, so notifications default to enabled.
			return PlayerPrefs.GetInt(CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID, 1) == 1;
		}

		public void SetChallengeNotifications(bool enabled)
		{
			// Stored as 1 or 0 in the same preference that IsChallengeNotificationsEnabled reads.
			PlayerPrefs.SetInt(CHALLENGE_NOTIFICATION_SETTINGS_PREF_ID, enabled ? 1 : 0);
		}

		/// <summary>
		/// The server is contacted only when a login reward is due for this Facebook id and the
		/// credentials hold full info; otherwise the caller gets a locally built OK response. On a
		/// real OK, the id is stored first, and the reward is granted and its dialog shown only if
		/// a login reward exists.
		/// </summary>
		public void FBLogin(Action<Cmd_fbLogin.Response> onComplete)
		{
			Env.gameAnalytics.SOC_FB_LOGIN(Env.fb.credentials.id);

			var credentials = Env.fb.credentials;
			if (PlayRulesFacebook.ShouldGiveRewardForFBLogin(rules, credentials.id) && credentials.ContainsFullInfo)
			{
				var par = new Cmd_fbLogin.Request.Parameters
				{
					player = new FacebookPlayer { fbId = credentials.id, fbName = credentials.name }
				};
				Env.cgs.SendCmd_fbLogin(par, (resp) =>
				{
					if (resp.result == "OK")
					{
						PlayRulesFacebook.StoreFacebookID(rules, credentials.id);

						var loginReward = PlayRulesFacebook.GetLoginReward(rules);
						if (loginReward != null)
						{
							PlayRulesFacebook.GiveFacebookReward(Env.store, loginReward, EventSource.FbLogin);
							Env.fb.ShowLoginRewardDialog(loginReward.id);
						}
					}

					onComplete.InvokeEvent(resp);
				});
			}
			else
			{
				onComplete.InvokeEvent(new Cmd_fbLogin.Response { result = "OK" });
			}
		}

		/// <summary>
		/// When inviting is not allowed, nothing is sent and the caller gets a locally built OK
		/// response. Otherwise a single Invite message addressed to every id is sent, carrying the
		/// invite reward's id as a gift when a reward exists. The ids sequence is enumerated twice,
		/// once for analytics and once for the recipients.
		/// </summary>
		public void FBInvite(IEnumerable<string> ids, Action<Cmd_fbMessage.Response> onComplete)
		{
			Env.gameAnalytics.SOC_FB_INVITE_SEND(Env.fb.credentials.id, new List<string>(ids));

			if (PlayRulesFacebook.CanInviteFriends(rules))
			{
				var par = new Cmd_fbMessage.Request.Parameters();

				var msg = new FacebookEDSMessage();
				par.msg = msg;
				msg.from = new FacebookPlayer { fbId = Env.fb.credentials.id, fbName = Env.fb.credentials.name };
				msg.to = new List<string>(ids);
				msg.messageType = FBMessageType.Invite;

				var reward = PlayRulesFacebook.GetInviteReward(rules);
				if (reward != null)
				{
					msg.giftId = reward.id;
				}

				Env.cgs.SendCmd_fbMessage(par, onComplete);
			}
			else
			{
				onComplete.InvokeEvent(new Cmd_fbMessage.Response { result = "OK" });
			}
		}

		public void FBUpdate(Action<Cmd_fbUpdate.Response> onComplete)
		{
			var par = new Cmd_fbUpdate.Request.Parameters();

			// fb_id is filled only when a Facebook id exists; otherwise the update is sent with it
			// left unset.
			if (Facebook.GetID() != null)
			{
				Debug.Log("DDD: FBUpdate " + Facebook.GetID());
				par.fb_id = Facebook.GetID();
			}

			Env.cgs.SendCmd_fbUpdate(par, onComplete);
		}

		/// <summary>
		/// Sends the ids of all given messages together with the current Facebook id while a modal
		/// wait is shown. On OK, the cached social messages are cleared, each message's gift reward
		/// is granted and the sender is logged to analytics. The response reaches the caller
		/// whatever its result.
		/// </summary>
		public void ClaimFBRewards(IEnumerable<FacebookEDSMessage> msgs, Action<Cmd_fbReceive.Response> onComplete)
		{
			var messageIds = new List<string>();
			foreach (var msg in msgs)
			{
				messageIds.Add(msg.messageId);
			}

			var par = new Cmd_fbReceive.Request.Parameters();
			par.facebookId = Facebook.GetID();
			par.messageIDs = messageIds;

			DialogWait.ShowModal();
			Env.cgs.SendCmd_fbReceive(par, (resp) =>
			{
				DialogWait.HideModal();

				if (resp.result == "OK")
				{
					ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Clear();

					foreach (var msg in msgs)
					{
						var reward = rules.reference.Find<StoreItemRef>(msg.giftId);
						PlayRulesFacebook.GiveFacebookReward(Env.store, reward, EventSource.FbInvite);

						Env.gameAnalytics.SOC_FB_INVITE_ACCEPT(msg.from.fbId);
					}
				}

				onComplete.InvokeEvent(resp);
			});
		}

		public void OnClanItemAdded(string id, long amount, EventSource eventSource)
		{
		}
		
		/// <summary>
		/// Validates the subscription on the server with the given amount while a modal wait is
		/// shown, and adds the same amount locally through AddHCBySubs once the response arrives.
		/// </summary>
		public void AddSubscribersHC(int amount)
		{
			DialogWait.ShowModal();
			Env.cgs.SendCmd_SubsValidate(new Cmd_SubsValidate.Request.Parameters { HCAmount = amount}, (resp) =>
			{
				DialogWait.HideModal();
				rules.AddHCBySubs(amount, Env.serverTime.UtcNow);
			});
		}

		/// <summary>
		/// Data holder for a reward id, a rank and an event id.
		/// </summary>
		public class ClanWarSeasonPrefsSave
		{
			public string rewardId;
			public long rank;
			public string eventId;
		}

		/// <summary>
		/// Same fields as ClanWarSeasonPrefsSave, plus whether the event is a clan event.
		/// </summary>
		public class PVPEventRewardPrefsSave
		{
			public string rewardId;
			public long rank;
			public string eventId;
			public bool isClanEvent;
		}
		/// <summary>
		/// Pairs a mission with its completion time.
		/// </summary>
		private class MCCData
		{			
			public MissionRef mission;
			public DateTime completionTime;
		}
	}
}
