/*
 * Runs the PVP landing page. Start measures the leaderboard scroll view's bottom offset and then
 * builds the player and clan leaderboard pages and the global and bracketed event panels behind a
 * modal wait dialog. If the nickname was never changed, the nickname dialog also gets InitPanels
 * as its callback. The modal and the disabled auto resolver stay in place until both event panels
 * report back through SetupPanelFinished. UpdatePanels runs after setup, from event panel
 * callbacks and on leaderboard update messages while the screen is active. It shows either the
 * event area or the plain leaderboards, based on which PVP events currently exist, and picks a
 * default tab only when none has been saved yet.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PVPLandingScreen : PageScreen, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber
	{
		public GameObject GlobalAndBracketTabButtons;
		public NGUIControlsLibrary.TabButton GlobalEventTabButton1;
		public NGUIControlsLibrary.TabButton BracketEventTabButton1;
		public PVPPanel CommonPanel;
		public GameObject EventsGameObject;
		public PVPEventPanel GlobalEventPanel;
		public PVPEventPanel BracketedEventPanel;
		public GlobalLeaderboardsPage Leaderboards;
		public GlobalClanLeaderboardsPage ClanLeaderboards;
		public UIScrollView LeaderboardsScrollView;
		public UIGrid LeaderboardsUIGrid;
		public GameObject LeaderboardsPanel;
		public NGUIControlsLibrary.TabButton ClanLeaderboardsButton;
		public NGUIControlsLibrary.TabButton LeaderboardsButton;
		public GameObject PlayerWinStreakBlock;
		public NGUIControlsLibrary.TabControl LeaderboardsTabControl;

		/// <summary>
		/// Number of event panels that have not yet reported setup finished. It is set to 2 in
		/// InitPanels, one per event panel, and counted down by SetupPanelFinished.
		/// </summary>
		private int _setupActionInProcess;
		/// <summary>
		/// Bottom anchor offset measured once in Start. It is restored on every page select and
		/// handed to both leaderboard pages, so all of them share the same baseline.
		/// </summary>
		private int _initialScrollViewBottomOffset;

		public override string TopPanelTitle
		{
			get { return "LID_PVP_LANDING_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.PVP; }
		}

		public override string GetScreenName()
		{
			return _pageName + "PVPLandingScreen";
		}

		protected override void Select(ScreenPage page)
		{
			// Restores the measured offset and scroll position before the page switch, so every
			// page starts from the same layout whatever was changed before.
			LeaderboardsScrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
			LeaderboardsScrollView.ResetPosition();
			base.Select(page);
		}

		private void Start()
		{
			// Anchors are reset and recomputed before the offset is read, so the stored value
			// matches the current layout rather than an earlier one.
			LeaderboardsScrollView.panel.ResetAnchors();
			LeaderboardsScrollView.panel.UpdateAnchors();
			_initialScrollViewBottomOffset = LeaderboardsScrollView.panel.bottomAnchor.absolute;
			InitPanels();
			if (!Env.play.rules.gameState.nicknameChanged)
			{
				// InitPanels is passed to the dialog as its callback, so setup may run a second
				// time. Each run shows the modal again and sets the pending counter back to 2.
				NicknameDialog.Create(gameObject, InitPanels);
			}
		}

		protected override void OnActivate()
		{
			Env.clan.TryToShowClanSeasonStart();
			Env.clan.TryToShowClanWarTrophiesReward();
			Env.play.TryToShowCVAOffer();
			Env.play.TryToShowPVPEventRewardDialogs();
			Env.play.TryToShowClanWarsRewardDialog();
			Env.play.TryToShowSDExplanationDialog();
			Env.rewardEvents.TryToShowAlert();
			Env.rewardEvents.TryToShowRewards();
			GlobalEventPanel.OnActivate();
			BracketedEventPanel.OnActivate();
			// The subscription lasts only while the screen is active; OnDeactivate removes it
			// again.
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
		}

		protected override void OnDeactivate()
		{
			GlobalEventPanel.OnDeactivate();
			BracketedEventPanel.OnDeactivate();
			GameMessenger.Get<MessageLeaderboardsUpdated>().Unsubscribe(this);
		}

		public void OnLeaderboardsUpdated()
		{
			UpdatePanels();
		}

		private void InitPanels()
		{
			SetupPanelsStart();
			int globalMaxEntries = RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event");
			int bracketMaxEntries = RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event_bracketed");
			Leaderboards.Init(Env.play.GetLeaderboardName(),
				Env.staticData.MaxPlayersInLeaderboard,
				"GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding",
				LeaderboardsScrollView,
				LeaderboardsUIGrid,
				_initialScrollViewBottomOffset);
			ClanLeaderboards.Init(Env.play.GetClanLeaderboardName(),
				Env.staticData.MaxPlayersInLeaderboard,
				"GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding",
				LeaderboardsScrollView,
				LeaderboardsUIGrid,
				_initialScrollViewBottomOffset);
			// Set before the panels' Init calls, so that a finish callback arriving during Init is
			// still counted. The modal from SetupPanelsStart closes only after both panels have
			// called SetupPanelFinished.
			_setupActionInProcess = 2;
			GlobalEventPanel.Init(globalMaxEntries, Model.EventType.PVPEvent,
				() => UpdatePanels(),
				SetupPanelFinished);
			BracketedEventPanel.Init(bracketMaxEntries, Model.EventType.PVPBracketEvent,
				() => UpdatePanels(),
				SetupPanelFinished);
			CommonPanel.Init();
			UpdatePanels();
		}

		private void SetupPanelsStart()
		{
			DialogWait.ShowModal();
			Env.netflow.DisableAutoResolver();
		}

		private void SetupPanelFinished()
		{
			// Calls after the counter reaches zero are ignored, so the resolver is enabled and the
			// modal hidden at most once per setup run.
			if (_setupActionInProcess > 0)
			{
				_setupActionInProcess--;
				if (_setupActionInProcess <= 0)
				{
					Env.netflow.EnableAutoResolver();
					DialogWait.HideModal();
				}
			}
		}

		private void UpdatePanels()
		{
			PVPEventRef globalPvpEvent = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(Model.EventType.PVPEvent);
			Boolean isGlobalPvpEvent = globalPvpEvent != null;
			Boolean isBracketPvpEvent = Env.leaderboards.GetCurrentEventRef(Model.EventType.PVPBracketEvent) != null;
			Boolean isAnyPvpEvent = isGlobalPvpEvent || isBracketPvpEvent;
			EventsGameObject.SetActive(isAnyPvpEvent);
			PlayerWinStreakBlock.SetActive(isGlobalPvpEvent);
			// The global/bracketed switch appears only when both events exist. With a single
			// event, that event's tab is selected directly.
			GlobalAndBracketTabButtons.SetActive(isGlobalPvpEvent && isBracketPvpEvent);
			if (isAnyPvpEvent)
			{
				// A tab the player already chose (saved by PageScreen) is kept. Otherwise the
				// global event tab is preferred; for example, with only a bracketed event and
				// nothing saved, BracketEventTabButton1 is selected.
				NGUIControlsLibrary.TabButton currentTabButton = _currentTabButton
					? _currentTabButton
					: isGlobalPvpEvent ? GlobalEventTabButton1 : BracketEventTabButton1;
				if (!_currentTabButton)
				{
					TabControl.SelectItem(currentTabButton, true);
				}
				LeaderboardsPanel.gameObject.SetActive(false);
			}
			else
			{
				// With no PVP event, the leaderboards panel is shown instead, and the player
				// leaderboard tab is the default unless a tab was saved.
				LeaderboardsPanel.gameObject.SetActive(true);
				if (!_currentTabButton)
				{
					LeaderboardsTabControl.SelectItem(LeaderboardsButton, true);
				}
			}
		}
	}
}
