/*
 * Drives the endless-mode side panel of the PVE campaign screen. The Type given to Create decides
 * which groups Init shows: skin purchase or equip, a cooldown wait with a paid reset, or play.
 * Update runs the cooldown countdown and switches the panel to the play state once the lock end
 * time has passed. Pressing play in READY_TO_PLAY does not start the mission. It switches to
 * CHOOSE_TICKET and shows the ticket plates, and buying one stores the ticket and calls
 * OnPlayButton again, which then starts the game. The bottom board's play-button lock follows both
 * the state and the DLC download status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelEndlessMode : CampaignScreenSidePanel
	{
		/// <summary>
		/// Panel state. Create sets it, Update moves WAIT_FOR_COOLDOWN to READY_TO_PLAY, and
		/// OfferTicket moves READY_TO_PLAY to CHOOSE_TICKET. Init's switch has no case for
		/// CHOOSE_TICKET, NEED_ITEM or OPEN_SOON, so for those it only shows the info group and
		/// locks the play button.
		/// </summary>
		public enum Type
		{
			PURCHASE_SKIN,
			EQUIP_SKIN,
			READY_TO_PLAY,
			WAIT_FOR_COOLDOWN,
			CHOOSE_TICKET,
			NEED_ITEM,
			OPEN_SOON
		}
		
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelEndlessMode";

		public GameObject buyGroup;
		public GameObject playGroup;
		public GameObject infoGroup;
		public GameObject ticketGroup;
		public GameObject recruitButton;
		public GameObject equipButton;
		public GameObject unlockButton;

		public LabelLocalization hiScoreLabel;
		public LabelLocalization missionTitle;
		public LabelLocalization missionDescription;
		public LabelLocalization buyUnlockText;
		public LabelLocalization unlockPrice;
		
		public EndlessModeLeaderboardsPage leaderboard;
		public EndlessModeRewardsPage rewards;
		
		public Transform buyGroupIconParent;
		public UIGrid ticketsGrid;

		/// <summary>
		/// Throttles the countdown refresh in Update through DoEvery(1).
		/// </summary>
		DoRarely _countDownRarely = new DoRarely();

		public DLCDownloadManager earlyUnlockDownloadManager;
		public DLCDownloadManager downloadManager;

		Type _type;
		/// <summary>
		/// Makes OnPlayButton start the mission at most once per Init; Init clears it.
		/// </summary>
		bool _missionStarted = false;
		bool _cheatMission;
		/// <summary>
		/// Plates built once by InitTickets and reinitialised on every later offer.
		/// </summary>
		readonly List<BuyTicketPlate> _tickets = new List<BuyTicketPlate>();

		public UISprite[] topStrips;
		public UISprite[] leftStrips;
		public UISprite[] rightStrips;

		public Color accessedColor;
		public Color lockedColor;
		public Color accessedTextColor;
		public Color lockedTextColor;

		/// <summary>
		/// Path of the icon last built by CreateEarlyUnlockIcon, so a repeat call with the same
		/// path keeps the existing icon instead of reloading it.
		/// </summary>
		string _oldEarlyUnlockIconPath = string.Empty;
		bool _ticketsInitialized;
		TicketRef _ticket;

		public UIWidget rightPanel;

		UIAnimationAutoPlay _ticketOfferAppearing;

		public Type type
		{
			get
			{
				return _type;
			}
		}


		protected override Vector3 GetLocalPosForPanel()
		{
			Vector3 localPosForPanel = new Vector3(0, 0, 0);
			return localPosForPanel;
		}


		protected override Vector3 GetOffsetScreenPosForPanel(float initXPos)
		{
			// Places the panel one screen width to the right of initXPos, e.g. initXPos 0 with
			// width 1920 gives (1920, 0, 0).
			Vector3 offsetScreenPosForPanel = new Vector3(initXPos+Utils.GetWidth(), 0, 0);
			return offsetScreenPosForPanel;
		}

		protected override void Awake()
		{
			base.Awake();

			buyGroup.SetActive(false);
			playGroup.SetActive(false);
			ticketGroup.SetActive(false);

			// Init resets this animation and OfferTicket plays it when the ticket group appears.
			_ticketOfferAppearing = ticketGroup.GetComponent<UIAnimationAutoPlay>();

			// The leaderboard reports the best score through OnBestScoreReceived, which refreshes
			// the hi-score label.
			leaderboard.Init(OnBestScoreReceived);

			//Move right panel for center
			var pos = rightPanel.transform.localPosition;
			float halfWidth = Utils.GetWidth() / 2;
			// newPosition is half the screen width minus half the panel width, and the panel moves
			// only half the way toward it. E.g. screen 1920, panel 400, x 500: newPosition 760,
			// xOffset 260, final x 630.
			var newPosition = halfWidth - rightPanel.width / 2;
			float xOffset = newPosition - pos.x;
			rightPanel.transform.localPosition = new Vector3(pos.x + xOffset / 2, pos.y, pos.z);

			SetSizeforTopStrips();
		}


		private void Update()
		{
			// Only in WAIT_FOR_COOLDOWN, so the countdown stops after the switch to READY_TO_PLAY.
			if(_type == Type.WAIT_FOR_COOLDOWN && _countDownRarely.DoEvery(1))
			{
				var time = Env.play.rules.GetEndlessModeRules().GetEndlessModeLockEndTime() - Env.serverTime.UtcNow;
				if (time >= TimeSpan.Zero)
				{
					// The hours come from TotalHours, so they do not wrap at a day: 1 day 3 h 5
					// min 9 s shows as "27:05:09".
					buyUnlockText.nonLocalizedText = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
				}
				else
				{
					// When the lock end time has passed, the panel moves to the play state and
					// ShowPlayGroup hides the wait group and re-evaluates the play-button lock.
					_type = Type.READY_TO_PLAY;
					ShowPlayGroup();
				}
			}
		}


		public static CampaignScreenSidePanel Create(PVECampaignScreen parent, Type type)
		{
			// _type is set after the base Create returns, and Init reads it to choose the groups.
			var panel = CampaignScreenSidePanel.Create(parent, PREFAB_PATH) as CampaignScreenSidePanelEndlessMode;
			panel._type = type;
			return panel;
		}


		public override void Init(MissionRef mission, bool cheat)
		{
			base.Init(mission, cheat);

			// Clears any ticket and the start flag, so each Init begins a fresh offer-and-start
			// cycle.
			_ticket = null;
			_missionStarted = false;
			_cheatMission = cheat;
			
			// WAIT_FOR_COOLDOWN enables playGroup here, but ShowWaitGroup below turns it off
			// again.
			playGroup.SetActive(_type == Type.READY_TO_PLAY || _type == Type.WAIT_FOR_COOLDOWN);
			infoGroup.SetActive(true);
			buyGroup.SetActive(_type==Type.PURCHASE_SKIN || _type == Type.EQUIP_SKIN);

			// Hides any ticket offer left over from a previous Init.
			_ticketOfferAppearing.Reset();
			ticketGroup.SetActive(false);

			// Locked unless READY_TO_PLAY; ShowPlayGroup can keep it locked until the mission's
			// packs are up to date.
			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(_type != Type.READY_TO_PLAY);

			switch(_type)
			{
				case Type.PURCHASE_SKIN:
				case Type.EQUIP_SKIN:
					ShowBuyAndEquipGroup();
				break;

				case Type.WAIT_FOR_COOLDOWN:
					ShowWaitGroup();
				break;

				case Type.READY_TO_PLAY:
					ShowPlayGroup();
				break;
			}

			CreateEarlyUnlockIcon(GetUnlockIconPrefabPath());
			
			SetCommonInfo();
		}

		/// <summary>
		/// A two-step flow: the first call in READY_TO_PLAY only offers tickets and changes _type
		/// to CHOOSE_TICKET, and the call made by ConfirmTicket then gets past that check and
		/// starts the mission.
		/// </summary>
		public override void OnPlayButton()
		{
			if (_missionStarted)
			{
				return;
			}

			if (_type == Type.READY_TO_PLAY)
			{
				OfferTicket();
				return;
			}

			// Set before starting, so any later call returns at the top.
			_missionStarted = true;
			ScreensManager.StartFrom<PVECampaignScreen>();
			PVECampaignScreen.LastTimeSidePanelWasShown = false;
			PrototypeGame.Mission = MissionDescriptor.CreatePVE(_mission);
			PrototypeGame.Mission.ticket = _ticket;
			PrototypeGame.Start();
		}

		void OnTicketBought(TicketRef ticket)
		{
			// Checks the hard-currency balance against the ticket price; if it is short, the
			// insufficiency dialog is shown and no ticket is selected. A price of 0 never asks for
			// confirmation, and with the dialog, ConfirmTicket runs only on OK.
			bool hasEnough = Env.play.rules.HasEnoughCurrency(CountableItemType.hc, ticket.price);
			if (!hasEnough)
			{
				Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
				return;
			}

			if (ticket.price > 0 && Env.play.NeedHcConfirmDialog(CountableItemType.hc))
			{
				StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), () => ConfirmTicket(ticket));
			}
			else
			{
				ConfirmTicket(ticket);
			}
		}

		void ConfirmTicket(TicketRef ticket)
		{
			_ticket = ticket;
			// _type is now CHOOSE_TICKET, so this call passes the READY_TO_PLAY check and starts
			// the mission with _ticket.
			OnPlayButton();
		}
		
		public void OnRecruitButtonClicked()
		{
			EndlessModeBankDialog.Create();
		}


		public void OnEquipButtonClicked()
		{
			// Equips the first skin in unlockSkins order that the inventory holds; if none is
			// owned, nothing happens.
			foreach (var skinId in Env.play.rules.GetEndlessModeRules().consts.unlockSkins)
			{
				if(Env.play.rules.gameState.Inventory.HasBodySkin(skinId))
				{
					Env.play.EquipItem(skinId);
					break;
				}
			}
		}

		/// <summary>
		/// The entry is not used; the label shows the stored endlessModeHiScore, so SetCommonInfo
		/// can pass null.
		/// </summary>
		public void OnBestScoreReceived(zenmetor.Gluon.RankedLeaderboardEntry entry)
		{
			hiScoreLabel.nonLocalizedText = Strings.GetStringFormat("LID_YOUR_BEST_SCORE", UIUtil.ToShortString(Env.play.rules.gameState.endlessModeHiScore));
		}


		public void OnResetCooldownClicked()
		{
			// Checks the balance against the reset cost and confirms through the dialog when the
			// cost is above 0. ResetCooldown reads the same cost again when it sends the command.
			int cost = Env.play.rules.consts.getEndlessModeTimeUnlock;
			bool hasEnough = Env.play.rules.HasEnoughCurrency(CountableItemType.hc, cost);
			if (hasEnough)
			{
				if(cost > 0 && Env.play.NeedHcConfirmDialog(CountableItemType.hc))
				{
					StandardDialog.CreateOKCancel(
						Strings.GetString("LID_HC_CONFIRM_TITLE"),
						Strings.GetString("LID_HC_CONFIRM_TEXT"),
					ResetCooldown);
				}
				else
				{
					ResetCooldown();
				}
			}
			else
			{
				Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
			}
		}

		public override UnityEngine.Vector2 GetSize()
		{
			return Vector2.zero;
		}


		/// <summary>
		/// Switches to CHOOSE_TICKET, builds the plates on the first call, and feeds every plate
		/// the per-floor hi scores before playing the appearing animation.
		/// </summary>
		void OfferTicket()
		{
			_type = Type.CHOOSE_TICKET;
			ticketGroup.SetActive(true);
			InitTickets();

			for (int i = 0; i < _tickets.Count; i++)
			{
				_tickets[i].Init(Env.play.rules.gameState.endlessModeHiScorePerFloor);
			}

			_ticketOfferAppearing.Play();
		}


		/// <summary>
		/// Sizes the left and right strips from their parents' x positions. E.g. screen 1920 and
		/// parent x -200: a left strip gets -200 + 960 = 760 and a right strip 960 - (-200) = 1160.
		/// </summary>
		void SetSizeforTopStrips()
		{
			var width = (int)Utils.GetWidth();
        
			foreach (var strip in leftStrips)
			{
				strip.width = (int)strip.transform.parent.localPosition.x + width/2;
			}

			foreach (var strip in rightStrips)
			{
				strip.width = width/2 - (int)strip.transform.parent.localPosition.x;
			}
		}


		void SetTopStripsAndTitleColor(Color stripColor, Color titleColor)
		{
			foreach(var strip in topStrips)
			{
				strip.color = stripColor;
			}

			// The title colour is set on its UILabel component.
			missionTitle.GetComponent<UILabel>().color = titleColor;
		}
		
		
		void SetCommonInfo()
		{
			// Passes null because OnBestScoreReceived ignores the entry.
			OnBestScoreReceived(null);
			missionTitle.nonLocalizedText = Strings.GetString(_mission.lid_name);
			var pos = missionTitle.transform.localPosition;
			// Gives the title the right panel's x, converted into the title's parent space by
			// subtracting the parent's local x. This relies on Awake having already moved the
			// right panel.
			missionTitle.transform.localPosition = new Vector3(rightPanel.transform.localPosition.x - missionTitle.transform.parent.localPosition.x, pos.y, pos.z);
			missionDescription.nonLocalizedText = Strings.GetString(_mission.lid_description_full);
			rewards.Init(Env.play.rules.GetEndlessModeRules().GetModeRef().rewards, Env.play.rules.GetEndlessModeRules().GetModeRef().chaseItems.rewards);
		}


		void ResetCooldown()
		{
			int cost = Env.play.rules.consts.getEndlessModeTimeUnlock;
			// The auto resolver is off and a modal wait is shown while the command is in flight.
			// The response callback restores both, then applies the cost to the local rules and
			// reports the currency sink.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.cgs.SendCmd_resetEndlessCooldown(new ResetEndlessCooldownCmdParams(), response =>
			{
				DialogWait.HideModal();
				Env.netflow.EnableAutoResolver();
				Env.play.rules.GetEndlessModeRules().ResetCooldown(cost);
				Env.gameAnalytics.ECO__CURRENCY_SINK_TO_RESTORE_ENDLESS_MODE(cost, CountableItemType.hc);
			});
		}


		/// <summary>
		/// Shows the locked colours and the go-to-early-unlock text. EQUIP_SKIN shows the equip
		/// button only once the skin's packs report UpToDate, and this method passes itself to the
		/// download manager's Init. PURCHASE_SKIN shows only the recruit button.
		/// </summary>
		void ShowBuyAndEquipGroup()
		{
			SetTopStripsAndTitleColor(lockedColor, lockedTextColor);

			earlyUnlockDownloadManager.gameObject.SetActive(_type == Type.EQUIP_SKIN);
			unlockButton.SetActive(false);
			buyUnlockText.nonLocalizedText = Strings.GetString("LID_GO_TO_EARLY_UNLOCK");

			switch(_type)
			{
				case Type.EQUIP_SKIN:
					var skinRef = GetUnlockSkinRef();
					var possiblePacksForCurrentMode = new List<string>();
					// pack_id may list several packs, which DefaultSplit separates.
					possiblePacksForCurrentMode.AddRange(Utils.DefaultSplit(skinRef.pack_id));
					earlyUnlockDownloadManager.Init(ShowBuyAndEquipGroup, possiblePacksForCurrentMode.ToArray());
					var readyToEquip = earlyUnlockDownloadManager.GetStatus() == DLC.AssetBundlePack.Status.UpToDate;
					equipButton.SetActive(readyToEquip);
					recruitButton.SetActive(false);
				break;

				case Type.PURCHASE_SKIN:
					equipButton.SetActive(false);
					recruitButton.SetActive(true);
				break;
			}
		}

		void CreateEarlyUnlockIcon(string path)
		{
			// The same path as last time keeps the existing icon.
			if(String.Equals(_oldEarlyUnlockIconPath, path))
			{
				return;
			}

			_oldEarlyUnlockIconPath = path;

			if (buyGroupIconParent.childCount > 0)
			{
				// The old icon is destroyed before any new one is added, so at most one icon sits
				// under the parent.
				buyGroupIconParent.DestroyChildren();
			}

			// An empty path only clears the parent.
			if(!string.IsNullOrEmpty(path))
			{
				var obj = Utils.LoadAndInstantiate(path);
				Utils.PlaceUnderAndApplyLayer(obj, buyGroupIconParent);
			}
		}

		/// <summary>
		/// Reuses buyGroup for the wait: only the reset button and its price are shown, and Update
		/// writes the countdown into buyUnlockText.
		/// </summary>
		void ShowWaitGroup()
		{
			earlyUnlockDownloadManager.gameObject.SetActive(false);
			buyGroup.SetActive(true);
			playGroup.SetActive(false);
			SetTopStripsAndTitleColor(lockedColor, lockedTextColor);
			unlockButton.SetActive(true);
			equipButton.SetActive(false);
			recruitButton.SetActive(false);
			unlockPrice.nonLocalizedText = Env.play.rules.consts.getEndlessModeTimeUnlock.ToString();
		}

		/// <summary>
		/// Shows the play group in the unlocked colours and passes itself to the download manager's
		/// Init. The play button stays locked unless the mission's packs are UpToDate and _type is
		/// READY_TO_PLAY. An empty pack_id gives an empty pack list.
		/// </summary>
		void ShowPlayGroup()
		{
			SetTopStripsAndTitleColor(accessedColor, accessedTextColor);
			buyGroup.SetActive(false);
			playGroup.SetActive(true);
			var possiblePacksForCurrentMode = new List<string>();
			if (!string.IsNullOrEmpty(_mission.pack_id))
			{
				possiblePacksForCurrentMode.AddRange(Utils.DefaultSplit(_mission.pack_id));
			}

			downloadManager.Init(ShowPlayGroup, possiblePacksForCurrentMode.ToArray());
			var readyToPlay = downloadManager.GetStatus() == DLC.AssetBundlePack.Status.UpToDate;
			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(!readyToPlay || _type!=Type.READY_TO_PLAY);
		}

		PlayerBodySkinRef GetUnlockSkinRef()
		{
			// The reference value is comma-separated, and only its first non-empty field is looked
			// up as the skin id. A missing or empty value returns null.
			var skinIdAndCost = RefUtils.GetStringOrDefault(Env.play.rules.reference, "endless_mode_early_unlock_skin");
			if (string.IsNullOrEmpty(skinIdAndCost))
			{
				return null;
			}

			var skinParams = skinIdAndCost.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			return Env.play.rules.reference.Find<PlayerBodySkinRef>(skinParams[0]);
		}

		string GetUnlockIconPrefabPath()
		{
			// Returns string.Empty when the key is missing or empty, so CreateEarlyUnlockIcon
			// loads nothing.
			var path = RefUtils.GetStringOrDefault(Env.play.rules.reference, "endless_mode_early_unlock_icon", string.Empty);
			if (string.IsNullOrEmpty(path))
			{
				return string.Empty;
			}

			return path;
		}


		/// <summary>
		/// Builds plates from at most the first three ticket refs, only once per panel. Index i
		/// also sets each plate's Type, so the first ref gets Type 0. With five refs three plates
		/// appear; with none, none appear.
		/// </summary>
		void InitTickets()
		{
			if(_ticketsInitialized)
			{
				return;
			}

			Transform ticketsGridTr = ticketsGrid.transform;
			
			var ticketsRefs = Env.play.rules.GetEndlessModeRules().GetModeRef().tickets;
			for (int i = 0; i < Mathf.Min(3, ticketsRefs.Count); i++)
			{
				TicketRef ticketRef = ticketsRefs[i];
				BuyTicketPlate plate = BuyTicketPlate.Create(ticketRef, (BuyTicketPlate.Type)i, OnTicketBought);
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, ticketsGridTr);
				_tickets.Add(plate);
			}

			ticketsGrid.Reposition();
			_ticketsInitialized = true;
		}
	}
}
