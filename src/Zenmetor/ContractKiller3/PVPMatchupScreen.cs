/*
 * Runs the matchup screen shown before a PVP duel. Setup takes a find-opponent response, plus a
 * mail id for a revenge. It fills the player and opponent panels, the find-next price and the
 * reward, then starts a deadline that Update counts down; on expiry, once no dialog is open, an OK
 * dialog sends the player back. OnFindNext asks for another opponent and feeds the answer back
 * through Setup. OnAttack and OnAllIn check energy, start a server duel or a walled-garden bot
 * fight, play the start-fight animation and then build the mission and start the game.
 * _allButtonsBlocked keeps the buttons inert while requests are in flight, and because the screen
 * is cached its fields carry over between uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PVPMatchupScreen : BaseScreen
	{
		public LabelLocalization RangeTitle;
		public GameObject ShortRangeIcon;
		public GameObject LongRangeIcon;
		public WidgetsCenterer RangeTitleCenterer;

		public LabelLocalization RewardValue;

		public LabelLocalization PlayerName;
		public LabelLocalization PlayerVictoryPointsValue;
		public LabelLocalization PlayerAttackPower;
		public ItemStarsPlate PlayerStarsPlate;
		public Transform playerMMIconParent;

		public StoreBuyButton FindNewTargetButton;
		public GameObject FindNewTargetButtonWithPriceBlock;
		public GameObject FindNewTargetButtonWithoutPriceBlock;

		public LabelLocalization EnemyName;
		public LabelLocalization EnemyVictoryPointsValue;
		public LabelLocalization EnemyAttackPower;
		public LabelLocalization EnemyAttackPowerTitle;
		public ItemStarsPlate EnemyStarsPlate;
		public Transform enemyMMIconParent;

		public UISprite PowerBorder;
		public UIWidget[] EnemyColoredObjects = new UIWidget[0];

		public GameObject BannedPlayerInfo;

		public GameObject AttackButton;
		public LabelLocalization AttackButtonLabel;
		public LabelLocalization AttackButtonText;
		public GameObject AttackWithPrice;
		public GameObject AttackWithoutPrice;

		public UIAnimationAutoPlay NewTargetAnimations;
		public UIAnimationAutoPlay StartFightAnimations;

		public GameObject TimerBlock;
		public LabelLocalization TimerLabel;

		public GameObject Blocker;

		public GameObject MyDronePanel;
		public LabelLocalization MyDronePower;

		public GameObject DronePanel;
		public LabelLocalization DronePower;

		/// <summary>
		/// Invoked on the next attack that passes the energy check, then cleared, so it fires only
		/// once.
		/// </summary>
		public Action OneTimeAttackHandler;

		private Cmd_findOpponent.Response _response;
		/// <summary>
		/// Matchup lifetime in seconds, read from reference data in OnActivate and added to the
		/// current real time by UpdateScreenValidTime.
		/// </summary>
		private float _menuLockDuration;
		/// <summary>
		/// An absolute real-time deadline, not a remaining duration. A value of -1 switches the
		/// timer off (tutorial, revenge, after an attack or after the expiry dialog).
		/// </summary>
		private float _screenValidLeftTime;
		private CountableItemType _currency;
		private int _price;
		/// <summary>
		/// A non-empty value marks a revenge; it is also passed to StartDuel.
		/// </summary>
		private String _mailId;
		public Boolean AnimateNewTargetOnInit = true;
		/// <summary>
		/// Percent thresholds that are matched against _powerDiffColors by index to pick the
		/// opponent's tint; see SetupOpponentPanel.
		/// </summary>
		private List<float> _powerDiffPercents;
		private List<string> _powerDiffColors;
		/// <summary>
		/// Ids of the skins whose icons are currently instantiated, so an icon is rebuilt only when
		/// the skin changes. They persist because the screen is cached.
		/// </summary>
		private String _spawnedPlayerSkin = String.Empty;
		private String _spawnedEnemySkin = String.Empty;
		/// <summary>
		/// True from OnActivate until Setup finishes, and again while a find-next or attack request
		/// is running. Each button handler returns early while it is set.
		/// </summary>
		private Boolean _allButtonsBlocked;
		/// <summary>
		/// Once a find-next has been made, later Setup calls play the new-target animation even if
		/// AnimateNewTargetOnInit is false.
		/// </summary>
		private Boolean _shouldPlayNextTargetAnimations;

		public override string TopPanelTitle
		{
			get { return "LID_PVP_MATCHUP_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.None; }
		}

		public override Boolean IsCached()
		{
			return true;
		}

		protected override void OnActivate()
		{
			// Buttons stay blocked until Setup has been given a response.
			_allButtonsBlocked = true;
			_menuLockDuration = RefUtils.GetFloat(Env.play.reference, "attack_lock_duration_menu");
			_powerDiffPercents = RefUtils.GetListOfFloat(Env.play.reference, "pvp_matchup_power_diff_percents");
			_powerDiffColors = RefUtils.GetListOfString(Env.play.reference, "pvp_matchup_power_diff_colors");
			SetupPlayerPanel();
		}

		public void Setup(Cmd_findOpponent.Response response, String mailId)
		{
			_currency = Env.play.rules.GetPvpFindCurrency();
			_price = Env.play.rules.GetPvpFindPrice();
			_mailId = mailId;
			FindNewTargetButton.InitRegular(_currency, _price, 0, 0, OnFindNext);
			FindNewTargetButtonWithoutPriceBlock.SetActive(_price == 0);
			FindNewTargetButtonWithPriceBlock.SetActive(_price > 0);
			this._response = response;
			// A missing opponent skin is written back into the stored response with the reference
			// default, so GoToPvPOpponent and GoToPvPBot later read a value.
			if (this._response.opponentStats.opponentSkin == null)
			{
				this._response.opponentStats.opponentSkin =
					RefUtils.GetString(Env.play.reference, "default_player_body_skin_id");
			}
			SetupAttackButton(this._response.banned);
			SetupOpponentPanel(this._response.opponentStats,
				this._response.duelData == null ? string.Empty : this._response.duelData.opponentRoomSetId);
			DuelResultData resultSelf = this._response.duelData == null ? null : this._response.duelData.resultSelf;
			SetupRewardPanel(resultSelf == null ? 0 : resultSelf.tcVaultRewardWin + resultSelf.tcSupplyRewardWin);
			if (_shouldPlayNextTargetAnimations || AnimateNewTargetOnInit)
			{
				NewTargetAnimations.Play();
			}
			// Finding another target is not offered against a walled-garden bot or in a revenge.
			if (Env.play.rules.GetCurrentWalledGardenBot() != null
			    || IsRevenge())
			{
				FindNewTargetButton.gameObject.SetActive(false);
			}
			else
			{
				FindNewTargetButton.gameObject.SetActive(true);
			}
			// Every Setup call restarts the deadline.
			UpdateScreenValidTime();
			_allButtonsBlocked = false;
		}

		private void Start()
		{
			NewTargetAnimations.collectedAnimations.ForEach(a => { a.SetSkipFrame(2); });
		}

		private void Update()
		{
			TimerBlock.SetActive(_screenValidLeftTime > 0);
			// Shows the seconds left as deadline minus now, rounded; for example, a deadline of
			// 130.0 at time 100.4 shows 30. When the timer is off the value is negative, but the
			// block is hidden.
			TimerLabel.nonLocalizedText =
				Mathf.RoundToInt(_screenValidLeftTime - (float) Env.realTime.SinceStartup).ToString();
			// Expiry waits until no dialog is open. Setting -1 first makes the expiry dialog
			// appear only once.
			if (_screenValidLeftTime > 0 && !Singleton.Instance.AreAnyDialogs() &&
			    _screenValidLeftTime <= (float) Env.realTime.SinceStartup)
			{
				_screenValidLeftTime = -1;
				StandardDialog.CreateOK(Strings.GetString("LID_LOCK_EXPIRED_TITLE"),
					Strings.GetString("LID_LOCK_EXPIRED_MESSAGE"), ScreensManager.Instance.GoBack);
			}
		}

		public void OnFindNext()
		{
			if (_allButtonsBlocked)
			{
				return;
			}
			_allButtonsBlocked = true;
			// Forces the new-target animation for the Setup that follows a successful find.
			_shouldPlayNextTargetAnimations = true;
			Env.gameAnalytics.PROG__MATCH_MAKING(false);
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			// The second callback handles insufficient currency: the wait dialog closes,
			// buttons unblock and the resolver is enabled again.
			Env.play.TryToFindOpponent(
				(currency, price, withConversion) =>
				{
					// On success, OnOpponentFound runs before the modal is hidden and the resolver
					// enabled again. Buttons are unblocked by Setup when an opponent comes back.
					Env.play.FindOpponent(null, currency, price, withConversion,
						(response) =>
						{
							OnOpponentFound(response);
							DialogWait.HideModal();
							Env.netflow.EnableAutoResolver();
						});
				},
				() =>
				{
					DialogWait.HideModal();
					Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
					Env.netflow.EnableAutoResolver();
					_allButtonsBlocked = false;
				});
		}

		public void OnAttack()
		{
			Attack(false);
		}

		public void OnAllIn()
		{
			Attack(true);
		}

		private void OnOpponentFound(Cmd_findOpponent.Response response)
		{
			// A response without opponent stats means no opponent was found. That case is logged
			// and answered with a dialog that goes back.
			if (response.opponentStats == null)
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);
				ShowNotFoundDialog();
			}
			else
			{
				Setup(response, null);
				UpdateScreenValidTime();
			}
		}

		private void UpdateScreenValidTime()
		{
			_screenValidLeftTime = (float) Env.realTime.SinceStartup + _menuLockDuration;
			// Tutorial and revenge matchups have no time limit.
			if (TutorialProps.InProgress || IsRevenge())
			{
				_screenValidLeftTime = -1f;
			}
		}

		private Boolean IsRevenge()
		{
			return !string.IsNullOrEmpty(_mailId);
		}

		private void Attack(Boolean allIn)
		{
			if (_allButtonsBlocked)
			{
				return;
			}
			// An all-in needs the maximum energy, while a normal attack needs 1.
			if (!Env.play.rules.CanConsumeEnergy(allIn ? Env.play.rules.GetMaxEnergy() : 1))
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
			}
			else
			{
				// The timer is switched off so the expiry dialog cannot appear during the fight,
				// and the buttons are blocked against a second attack.
				_screenValidLeftTime = -1f;
				_allButtonsBlocked = true;
				if (OneTimeAttackHandler != null)
				{
					OneTimeAttackHandler();
					OneTimeAttackHandler = null;
				}
				ScreensManager.StartFrom<PVPLandingScreen>();
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				// A walled-garden bot fight needs no server duel, so the modal is hidden at once
				// and the fight starts directly.
				if (Env.play.rules.GetCurrentWalledGardenBot() != null)
				{
					DialogWait.HideModal();
					StartCoroutine(StartFightCorutine(GoToPvPBot));
				}
				else
				{
					Env.play.StartDuel(this._mailId, allIn,
						() =>
						{
							DialogWait.HideModal();
							StartCoroutine(StartFightCorutine(GoToPvPOpponent));
						});
				}
			}
		}

		private static Boolean FreeAttack()
		{
			return TutorialProps.PVPIsFree;
		}

		private void SetBannedObjects(Boolean banned)
		{
			BannedPlayerInfo.SetActive(banned);
			AttackButton.SetActive(!banned);
		}

		private void SetupAttackButton(Boolean banned)
		{
			SetBannedObjects(banned);
			if (!banned)
			{
				if (FreeAttack())
				{
					AttackWithPrice.SetActive(false);
					AttackWithoutPrice.SetActive(true);
				}
				else
				{
					AttackWithPrice.SetActive(true);
					AttackWithoutPrice.SetActive(false);
					AttackButtonLabel.nonLocalizedText = "1";
				}
				AttackButtonText.nonLocalizedText = IsRevenge() ? Strings.GetString("LID_REVENGE") : Strings.GetString("LID_ATTACK");
			}
		}

		private IEnumerator StartFightCorutine(Action startAction)
		{
			// An active Blocker means a fight start is already running, so a second call ends
			// here.
			if (Blocker.activeSelf)
			{
				yield break;
			}
			Blocker.SetActive(true);
			DisableCaching();
			StartFightAnimations.Play();
			// Waits frame by frame until the start animation has finished before the mission
			// launches.
			while (StartFightAnimations.IsPlaying())
			{
				yield return new WaitForEndOfFrame();
			}
			startAction();
			yield return null;
		}

		private void ShowNotFoundDialog()
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"),
				Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"), ScreensManager.Instance.GoBack);
		}

		private void GoToPvPOpponent()
		{
			BaseDescriptorPVP baseDescriptor = null;
			// Two base formats are handled. Without an upgrade list the base is built from flat
			// stats. With upgrades it is built from the unit set and upgrade refs, and the
			// opponent's sniper and assault power are recomputed for the player's equipped weapons
			// with the opponent's weapon upgrades.
			if (_response.opponentStats.baseData.Upgrades == null)
			{
				baseDescriptor = new BaseDescriptorPVP(
					_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId,
					_response.opponentStats.baseData.power,
					_response.opponentStats.baseData.ai_level,
					_response.opponentStats.baseData.sentry_gun_level,
					_response.opponentStats.baseData.player_health,
					_response.opponentStats.baseData.tier);
			}
			else
			{
				List<BaseUpgradeRef> baseUpgradeRefs =
					InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference,
						_response.opponentStats.baseData.Upgrades);
				baseDescriptor = new BaseDescriptorPVP(
					_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId,
					_response.opponentStats.baseData.UnitSetId, baseUpgradeRefs);
				if (_response.opponentStats.weaponUpgrades != null)
				{
					PlayerWeaponRef sniper = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper);
					PlayerWeaponRef assault = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault);
					_response.opponentStats.sniperPower =
						Env.play.rules.GetPowerForOpponentWeapon(sniper, _response.opponentStats.weaponUpgrades);
					_response.opponentStats.assaultPower =
						Env.play.rules.GetPowerForOpponentWeapon(assault, _response.opponentStats.weaponUpgrades);
				}
			}
			PrototypeGame.Mission = MissionDescriptor.CreatePVP(baseDescriptor, _response.opponentStats.opponentSkin,
				_response.opponentStats.sniperPower, _response.opponentStats.assaultPower,
				_response.opponentStats.supportDrone, _response.opponentStats.equippedSupportDroneWeapons, false,
				_response.opponentStats.clan_lvl, _response.opponentStats.personal_contrib_lvl);
			Env.gameAnalytics.PROG__MISSION_STARTED__PVP(_response.opponentStats.victoryPoints);
			PrototypeGame.Start();
		}

		private void GoToPvPBot()
		{
			// The bot's base uses an empty upgrade list, and the bot id comes from the current
			// walled-garden bot in the rules.
			PrototypeGame.Mission = MissionDescriptor.CreatePVPWalledGarden(
				new BaseDescriptorPVP(
					_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId,
					_response.opponentStats.baseData.UnitSetId,
					new List<BaseUpgradeRef>()),
				_response.opponentStats.opponentSkin,
				_response.opponentStats.sniperPower,
				_response.opponentStats.assaultPower,
				Env.play.rules.GetCurrentWalledGardenBot().id);
			PrototypeGame.Start();
		}

		private void SetupPlayerPanel()
		{
			PlayerName.nonLocalizedText = Env.play.rules.gameState.nickname;
			PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();

			PlayerBodySkinRef playerSkin = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
			// The player icon is destroyed and rebuilt only when the equipped skin differs from
			// the one already spawned. A skin with no icon prefab leaves the slot empty.
			if (!string.Equals(playerSkin.id, _spawnedPlayerSkin))
			{
				playerMMIconParent.DestroyChildren();
				if (!string.IsNullOrEmpty(playerSkin.mmIconPrefab))
				{
					GameObject playerIcon = Utils.LoadAndInstantiate(playerSkin.mmIconPrefab);
					Utils.PlaceUnderAndApplyLayer(playerIcon, playerMMIconParent);
				}
				_spawnedPlayerSkin = playerSkin.id;
			}
		}

		private void SetupOpponentPanel(OpponentStatsPVP opponentStats, string opponentRoomSetId)
		{
			Env.staticData.OpponentName = opponentStats.name;
			EnemyName.nonLocalizedText = opponentStats.name;
			EnemyVictoryPointsValue.nonLocalizedText = opponentStats.victoryPoints.ToString();

			BaseRoomSetRef roomSetRef = Env.play.reference.Get<BaseRoomSetRef>(opponentRoomSetId);
			// The range comes from the type of the first room set; First throws if the set list is
			// empty.
			Boolean shortRange = roomSetRef.roomSets.First().GetRoomSetType() == RoomWaveSet.RoomSetType.ShortRange;
			Int64 opponentPower = 0;
			PVPWalledGardenBotRef botRef = Env.play.rules.GetCurrentWalledGardenBot();
			// Power source, in order: the current walled-garden bot's power, then the server's bot
			// data, then the base's own power.
			if (botRef == null)
			{
				if (_response.botData != null)
				{
					opponentPower = _response.botData.botPower;
				}
				else
				{
					opponentPower = opponentStats.baseData.power;
				}
			}
			else
			{
				opponentPower = botRef.power;
			}
			EnemyAttackPower.nonLocalizedText = UIUtil.ToShortString(opponentPower);

			BaseUnitSetRef unitSetRef =
				Env.play.reference.Get<BaseUnitSetRef>(opponentStats.baseData.UnitSetId);
			BaseDescriptorPVP baseDescriptor = null;
			if (opponentStats.baseData.Upgrades == null)
			{
				baseDescriptor = new BaseDescriptorPVP(
					opponentRoomSetId,
					opponentStats.baseData.power,
					opponentStats.baseData.ai_level,
					opponentStats.baseData.sentry_gun_level,
					opponentStats.baseData.player_health,
					opponentStats.baseData.tier);
			}
			else
			{
				List<BaseUpgradeRef> baseUpgradeRefs =
					InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference,
						opponentStats.baseData.Upgrades);
				baseDescriptor = new BaseDescriptorPVP(
					opponentRoomSetId,
					opponentStats.baseData.UnitSetId, baseUpgradeRefs);
			}
			// A walled-garden bot always shows one star; otherwise the star count is the tier of a
			// descriptor built just for this value.
			EnemyStarsPlate.SetCount(botRef == null ? baseDescriptor.Tier : 1);
			SetupRangePanel(shortRange);

			PlayerWeaponRef weapon = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Sniper : WeaponType.Assault);
			PlayerWeaponRef greandeLauncher = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.GrenadeLauncher : WeaponType.AssaultGrenadeLauncher);
			// Shows the grenade launcher when one is equipped and its power is at least the main
			// weapon's, so a tie picks the launcher.
			PlayerWeaponRef weaponToShow = greandeLauncher != null && Env.play.GetPower(weapon) <= Env.play.GetPower(greandeLauncher) ? greandeLauncher : weapon;
			Int64 myPower = Env.play.GetPower(weaponToShow);
			this.PlayerAttackPower.nonLocalizedText = UIUtil.ToShortString(myPower);
			PlayerStarsPlate.SetCount(weaponToShow);

			Boolean hasSupportDrone = Env.play.rules.gameState.Inventory.HasAnySupportDrone();
			MyDronePanel.SetActive(hasSupportDrone);
			if (hasSupportDrone)
			{
				SupportDroneRef supportDroneRef = Env.play.rules.GetCurrentSupportDroneRef();
				MyDronePower.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(supportDroneRef));
			}

			// Opponent power as a percentage of the player's. Example with thresholds [80, 120]
			// and three colors: 1500 against 1000 gives 150, the last threshold below it is index
			// 1, and so the third color is used. At 50 no threshold matches, the index is -1, and
			// the first color is used.
			Single hardPercent = (opponentPower * 100f) / myPower;
			Int32 powerDiffIndex = _powerDiffPercents.FindLastIndex(p => hardPercent > p);
			String powerDiffColor =
				_powerDiffColors[Mathf.Clamp(powerDiffIndex + 1, 0, _powerDiffColors.Count)];
			Color powerDiffColorParsed = NGUIText.ParseColor(powerDiffColor);

			// When EnemyColoredObjects is configured, only those widgets are tinted. Otherwise a
			// fixed set of border and labels is tinted.
			if (EnemyColoredObjects != null && EnemyColoredObjects.Length > 0)
			{
				foreach (UIWidget enemyObject in EnemyColoredObjects)
				{
					enemyObject.color = powerDiffColorParsed;
				}
			}
			else
			{
				PowerBorder.color = powerDiffColorParsed;
				EnemyName.label.color = powerDiffColorParsed;
				EnemyAttackPowerTitle.label.color = powerDiffColorParsed;
				EnemyAttackPower.label.color = powerDiffColorParsed;
			}

			// The drone panel shows only for a drone with a non-empty id. Its power is the level
			// reached for the drone's XP.
			Boolean hasOpponentSupportDrone = opponentStats.supportDrone != null &&
			                                  !string.IsNullOrEmpty(opponentStats.supportDrone.Id);
			DronePanel.SetActive(hasOpponentSupportDrone);
			if (hasOpponentSupportDrone)
			{
				EntityRef supportDroneEntityRef =
					Env.play.reference.Get<EntityRef>(opponentStats.supportDrone.Id);
				SupportDroneLevelRef sdLevelRef =
					Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(supportDroneEntityRef,
						opponentStats.supportDrone.Xp);
				DronePower.nonLocalizedText = UIUtil.ToShortString(sdLevelRef.power);
			}

			string opponentSkin = String.IsNullOrEmpty(opponentStats.opponentSkin)
					? RefUtils.GetString(Env.play.reference, "default_player_body_skin_id")
					: opponentStats.opponentSkin;

			PlayerBodySkinRef enemySkinRef = Env.play.reference.Get<PlayerBodySkinRef>(opponentSkin);
			if (!string.Equals(enemySkinRef.id, _spawnedEnemySkin))
			{
				enemyMMIconParent.DestroyChildren();
				// A failure while loading the enemy icon is logged and swallowed.
				// _spawnedEnemySkin then stays unchanged, so the next Setup tries again.
				try
				{
					if (!string.IsNullOrEmpty(enemySkinRef.skinAsOpponentIconPrefab))
					{
						GameObject enemyIcon = Utils.LoadAndInstantiate(enemySkinRef.skinAsOpponentIconPrefab);
						Utils.PlaceUnderAndApplyLayer(enemyIcon, enemyMMIconParent);
					}
					_spawnedEnemySkin = enemySkinRef.id;
				}
				catch (Exception e)
				{
					Crittercism.Crittercism.LogHandledException(e);
				}
			}
		}

		private void SetupRewardPanel(Int64 currency)
		{
			RewardValue.nonLocalizedText = UIUtil.ToShortString(currency);
		}

		private void SetupRangePanel(Boolean shortRange)
		{
			ShortRangeIcon.SetActive(shortRange);
			LongRangeIcon.SetActive(!shortRange);
			RangeTitle.nonLocalizedText = !shortRange
					? Strings.GetString("LID_LONG_RANGE_ASSAULT")
					: Strings.GetString("LID_SHORT_RANGE_ASSAULT");
			// Re-centered after the text changes, because the title's width depends on the text.
			RangeTitleCenterer.Center();
		}
	}
}
