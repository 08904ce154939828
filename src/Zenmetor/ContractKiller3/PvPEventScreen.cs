/*
 * Drives a PvP event screen page: event title and league icon, countdown, the player's rank and
 * tabbed Leaderboards, Rewards, Milestones and Rules pages that share one ScrollView and UIGrid.
 * Init runs the setup only when online with no tutorial. ValidateEvent treats the event as enabled
 * when it has an id and a remaining time. If the event is not enabled, UpdateLeaderboards syncs
 * and OnLeaderboardsUpdated validates again, falling back to the disabled view. SetupEnabled sets
 * Switcher to position 1 and SetupDisabled to position 0, and both notify _onActivityChanged. A
 * per-second leaderboard event updates the timer. PVPIsHardDialog is a modal that shows whether
 * short- and long-range PvP is hard and offers attack, campaign or upgrade.
 */
using UnityEngine;
using System;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using zenmetor.Gluon;
using NGUIControlsLibrary;
using Zenmetor.ContractKiller3.Model;
using Analytics;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventPanel: ScreenPage,
		Message.ISubscriber,
		MessageLeaderboardsUpdated.ISubscriber
	{
		public LabelLocalization Name;
		public Transform TitleIconOffset;

		public UITimer Timer;
		public LabelLocalization Rank;

		public UIScrollView ScrollView;
		public UIGrid UIGrid;

		/// <summary>
		/// Each tab's plate height is written into the shared UIGrid when the tab is selected;
		/// Rules leaves the previous height.
		/// </summary>
		public int LeaderboadPlateHeight;
		public int RewardPlateHeight;
        public int MilestonePlateHeight;

		//? Tabs.
		public TabControl TabControl;
		public TabButton SelectedButton;
		
		//? Pages.
		public PVPEventLeaderboardsPage Leaderboards;
		public RewardsPage Rewards;
        public MilestonesPage Milestones;
		public RulesPage Rules;

		//? Switcher
		public UIPositionsSwitcher Switcher;

		//Debug.
		public LabelLocalization debugInfo;

		public LabelLocalization PlayerWinStreakValue;

		/// <summary>
		/// Switches the title text, the leaderboard id suffix, how rank is fetched, which rank is
		/// saved and the page name.
		/// </summary>
		public bool ClanEvent;

		private string _id;
		private EventType _eventType;

		private Action _onActivityChanged;
		private Action _onSetupFinished;
        private string _leaderboardId;

		private bool _enabled;
		private RankedLeaderboardEntry _playerEntry;
		private int _maxEntries;

		/// <summary>
		/// Captured in Init and restored by Select and Leaderboards.Init, since pages share the
		/// panel.
		/// </summary>
		int _initialScrollViewBottomOffset;
		/// <summary>
		/// Null until the first Select; TryAcivateDefaultPage uses that to pick the default tab.
		/// </summary>
		GameObject _activePage;

		public void Init(int maxEntries, EventType eventType, Action onActivityChanged, Action onSetupFinished)
		{
			_maxEntries = maxEntries;

			_eventType = eventType;
			_id = Env.leaderboards.GetCurrentEventId(_eventType);
			// Read before ValidateEvent, because SetupEnabled passes this value to
			// Leaderboards.Init.
			_initialScrollViewBottomOffset = ScrollView.GetComponent<UIPanel>().bottomAnchor.absolute;

			_onActivityChanged = onActivityChanged;
			_onSetupFinished = onSetupFinished;

			if( Env.props.Online && Env.tutorial == null )
			{
				// If the event is not yet enabled, leaderboards are synced and
				// OnLeaderboardsUpdated retries, ending in SetupDisabled if it is still off.
				ValidateEvent( _onSetupFinished, UpdateLeaderboards );
			}
			else
			{
				SetupDisabled();

				LangUtils.InvokeEvent( _onSetupFinished );
			}
		}

		void ValidateEvent( Action ifEnabled, Action ifDisabled )
		{
			_id = Env.leaderboards.GetCurrentEventId( _eventType );
			TimeSpan? timeRemaining = Env.leaderboards.GetCurrentEventRemainingTime( _eventType );
			// Both a non-empty id and a remaining time are needed; either missing disables the
			// page.
			_enabled = ( ( !string.IsNullOrEmpty( _id ) ) && ( timeRemaining != null ) );

			if( _enabled )
			{
				SetupEnabled();

				LangUtils.InvokeEvent( ifEnabled );
			}
			else
			{
				LangUtils.InvokeEvent( ifDisabled );
			}
		}

		void SetupEnabled()
		{
			PVPEventRef @event = Env.leaderboards.GetCurrentEventRef<PVPEventRef>( _eventType );
			// Sets the timer at once instead of waiting for the next per-second tick.
			UpdateView( Env.leaderboards.GetCurrentEventRemainingTime( _eventType ), _eventType );

			//? First, destroy all icon's copies and reinstatniate right.
			while( (TitleIconOffset!=null) && (TitleIconOffset.childCount > 0) )
			{
				// DestroyImmediate lowers childCount inside the loop; a deferred Destroy would
				// leave the loop condition true.
				DestroyImmediate( TitleIconOffset.GetChild( 0 ).gameObject );
			}

			// The default title; a league name, if one is found, replaces it.
			Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString( ClanEvent ? @event.lid_clan : @event.lid );

			PVPEventBracketRef currBracket = Env.leaderboards.GetCurrentEventBracketRef();
			if( currBracket != null && !string.IsNullOrEmpty( currBracket.leagueId ) )
			{
				PVPEventLeagueRef league = Env.play.reference.Find<PVPEventLeagueRef>( currBracket.leagueId );
				if( league != null && !string.IsNullOrEmpty( league.lid ) )
				{
					Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString( league.lid );
					if( TitleIconOffset != null && !string.IsNullOrEmpty( league.icon_path ) )
					{
						GameObject icon = Utils.LoadAndInstantiate( league.icon_path );

						Utils.PlaceUnderAndApplyLayer( icon, TitleIconOffset );
					}
				}
			}

            _leaderboardId = Env.leaderboards.GetCurrentEventZenmetorOnName(_eventType);

			// Only PVPEvent gets the clan suffix, e.g. "x" becomes "x_clan_event".
			if( (_eventType == EventType.PVPEvent) && ClanEvent )
			{
				_leaderboardId += "_clan_event";
			}

			// Called after _leaderboardId is set, because the rank request uses it.
			UpdateRank();

			Leaderboards.SetEventType( _eventType );
			Leaderboards.Init( _leaderboardId, _maxEntries, "GUI/Menu/Prefabs/PVPEventLeaderboardPlate", ScrollView, this.UIGrid, _initialScrollViewBottomOffset, null );
			Rewards.Init( _id, ClanEvent, ScrollView, this.UIGrid );
			if( Milestones != null )
				Milestones.Init( _id, ScrollView, this.UIGrid, _eventType );

			Rules.Init( @event, ClanEvent, ScrollView, this.UIGrid );

			Switcher.SetPositionNumber( 1 );

			PlayerWinStreakValue.nonLocalizedText = Env.play.rules.gameState.consecutiveWins.ToString();

			// Selects the default tab now if the tab control is active; otherwise Update keeps
			// retrying each frame.
			TryAcivateDefaultPage();

			LangUtils.InvokeEvent( _onActivityChanged );

			UpdateDebugInfoForEvent();
		}

		void SetupDisabled()
		{
			Switcher.SetPositionNumber( 0 );

			LangUtils.InvokeEvent( _onActivityChanged );
		}

		//? Various events.
		public void OnActivate()
		{
			// Subscribed only while active; OnDeactivate removes every subscription of this page.
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe( this );

			UpdateDebugInfoForEvent();
		}
		public void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll( this );
		}

		public void OnLeaderboardsSelected()
		{
			UpdateRank();
			UIGrid.cellHeight = LeaderboadPlateHeight;
			Select( Leaderboards );
		}
		public void OnRewardsSelected()
		{
			UIGrid.cellHeight = RewardPlateHeight;
			Select( Rewards );
		}

		public void OnMilestonesSelected()
		{
			UIGrid.cellHeight = MilestonePlateHeight;
			Select( Milestones );
		}

		public void OnRulesSelected()
		{
			Select( Rules );
		}

		public void OnLeaderboardsUpdated()
		{
			// If still enabled, SetupEnabled runs again and rebuilds the title, rank and pages.
			ValidateEvent( _onSetupFinished, () =>
			{
				SetupDisabled();

				LangUtils.InvokeEvent( _onSetupFinished );
			} );
		}

		void UpdateView( TimeSpan? timeRemaining, EventType eventType )
		{
			// OnNewSecond is shared by all event types, so ticks for other types are ignored.
			if( eventType != _eventType )
				return;

			if( _enabled )
			{
				if( timeRemaining != null )
				{
					Timer.UpdateTimer( (int)timeRemaining.Value.TotalSeconds );
				}
				else
				{
					// A missing remaining time on an enabled event triggers revalidation, which
					// switches to the disabled view if the event has ended.
					ValidateEvent( null, SetupDisabled );
				}
			}
		}
		void Start()
		{
			// Subscribed in Start and removed in OnDestroy so the leaderboards service stops
			// calling a destroyed page.
			Env.leaderboards.OnNewSecond += UpdateView;
		}
		void OnDestroy()
		{
			Env.leaderboards.OnNewSecond -= UpdateView;
		}
		void Update()
		{
			TryAcivateDefaultPage();
		}
		void TryAcivateDefaultPage()
		{
			// Runs only while enabled, with the tabs visible and no page selected yet.
			if( _enabled && TabControl.gameObject.activeInHierarchy && _activePage == null )
			{
				TabControl.SelectItem( SelectedButton, true );
			}
		}

		void UpdateRank()
		{
			// Bracket events need qualification points; below that, N/A is shown and no request is
			// made.
			int minVictoryPoints = Env.play.reference.GetInt("qualification_pvp_bracketed_event_points");

			if( _eventType == EventType.PVPBracketEvent && Env.play.rules.gameState.bracketEventPoints < minVictoryPoints )
			{
				Rank.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat( "LID_MY_RANK_NUMBER", Strings.GetString("LID_N_A") );
			}
			else
			{
				if (ClanEvent)
				{
					// Clan rank is requested only during an active clan season; otherwise a rank
					// of 0 is saved and N/A shown.
					if (Env.clan.rules.HasActiveClanSeason())
					{
						Env.gluon.GetLeaderboardClanEntry( _leaderboardId, Env.clan.rules.GetClanName(), OnLeaderboardPlayerEntryReceived );
					}
					else
					{
						Calculator.SaveClanEventRank(0);
						Rank.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_MY_RANK_NUMBER", Strings.GetString("LID_N_A"));
					}
				}
				else
				{
					Env.gluon.GetLeaderboardPlayerEntry( _leaderboardId, OnLeaderboardPlayerEntryReceived );
				}
			}

		}

		void UpdateLeaderboards()
		{
			Env.leaderboards.SyncIfNeeded( OnLeaderboardsUpdated, true );
		}
		
		void Select( Component page )
		{
			GameObject newPage = page.gameObject;

			// Reselecting the active page skips the rebuild but still restores the bottom anchor.
			if( _activePage != newPage )
			{
				_activePage = newPage;

				//? Deactivate pages.

				Leaderboards.gameObject.SetActive( false );
				Rewards.gameObject.SetActive( false );
				if( Milestones != null )
					Milestones.gameObject.SetActive( false );
				Rules.gameObject.SetActive( false );

				//? Destroy old active dynamic sultiple inctances.
				while( ScrollView.transform.childCount > 1 )
				{
					GameObject kill = ScrollView.transform.GetChild( 0 ).gameObject;
					if( kill == this.UIGrid.gameObject )
					{
						kill = ScrollView.transform.GetChild( 1 ).gameObject;
					}

					DestroyImmediate( kill );
				}

				ScrollView.ResetPosition();

				//? Activate page.
				_activePage.SetActive( true );
			}

			ScrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
		}

		private void OnLeaderboardPlayerEntryReceived( GetLeaderboardEntriesMessage message )
		{
			// A failed request shows N/A and saves nothing; a success with no entries saves rank 0
			// but still shows N/A.
			var rank = Strings.GetString("LID_N_A");
			if (message.succeeded)
			{
				int entryValueRank = 0;
				if (message.response.entries.Count > 0)
				{
					entryValueRank = (int)message.response.entries[0].entryValueRank;
					rank = entryValueRank.ToString();
				}

				// Only bracket and PvP event ranks are saved; any other type only updates the
				// label.
				switch (_eventType)
				{
					case EventType.PVPBracketEvent:
						Calculator.SaveBracketEventRank(entryValueRank);
						break;

					case EventType.PVPEvent:
						if (ClanEvent)
						{
							Calculator.SaveClanEventRank(entryValueRank);
						}
						else
						{
							Calculator.SaveGlobalEventRank(entryValueRank);
						}

						break;
				}
			}

			Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", rank);
		}

		private void UpdateDebugInfoForEvent()
		{
			debugInfo.gameObject.SetActive( false );
			return;
		}

		public override string GetPageName()
		{
			// E.g. a PVPEvent clan page is named "PVPEvent_clan".
			return _eventType.ToString() + (ClanEvent ? "_clan" : string.Empty);
		}
	}

	public class PVPIsHardDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPIsHardDialog";

		public GameObject ShortRangeColoredObject;
		public LabelLocalization ShortRangeStatusLabel;

		public GameObject LongRangeColoredObject;
		public LabelLocalization LongRangeStatusLabel;

		private Action _onAtackAction;

		private bool _shortIsHard;
		private bool _longIsHard;

		private bool _panelsWasInited = false;

		public static PVPIsHardDialog Create( bool shortIsHard, bool longIsHard, Action attackAction )
		{
			// Fields are set before Init so the content is configured when InitAttention runs.
			PVPIsHardDialog dialog = ModalDialog.CreateFrom( RESOURCE_PATH ) as PVPIsHardDialog;
			dialog._onAtackAction = attackAction;
			dialog._shortIsHard = shortIsHard;
			dialog._longIsHard = longIsHard;
			dialog.Init();

			// Applied at once and again on the first Update, guarded by _panelsWasInited.
			dialog.InitAttention( shortIsHard, longIsHard );
			return dialog;
		}

		public void OnAttackButton()
		{
			// Runs the deferred action passed in, e.g. the search start from PVPPanel.OnFindMatch,
			// then closes the dialog.
			LangUtils.InvokeEvent( _onAtackAction );
			Destroy();
		}

		public void OnCampaignButton()
		{
			// Campaign and Upgrade close the dialog without running the attack action.
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>( null, true, false, false, null );
			Destroy();
		}

		public void OnUpgradeButton()
		{
			ScreensManager.Instance.SwitchTo<UpgradesScreen>(s =>
			{
				(s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor());
			}, false, false, false, null);
			Destroy();
		}

		public void Update()
		{
			if( !_panelsWasInited )
			{
				_panelsWasInited = true;
				InitAttention( _shortIsHard, _longIsHard );
			}
		}

		public override void DestroyContent()
		{
			// The action is released so a destroyed dialog holds no reference to it.
			_onAtackAction = null;
			base.DestroyContent();
		}

		private void InitAttention( bool shortIsHard, bool longIsHard )
		{
			ShortRangeStatusLabel.nonLocalizedText = Strings.GetString( shortIsHard ? "LID_HARD" : "LID_OK" );
			SetDifficultyPanel( shortIsHard, ShortRangeColoredObject );

			LongRangeStatusLabel.nonLocalizedText = Strings.GetString( longIsHard ? "LID_HARD" : "LID_OK" );
			SetDifficultyPanel( longIsHard, LongRangeColoredObject );
		}

		private void SetDifficultyPanel( bool hard, GameObject go )
		{
			UIButton[] components = go.GetComponents<UIButton>();
			foreach (var button in components)
			{
				// Every UIButton on the object is set to Disabled for a hard range and to Normal
				// otherwise.
				button.SetState(hard ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal, true);
			}
		}
	}
}
