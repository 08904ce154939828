using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Services
{
	/// <summary>
	/// The timed events that run on the server's leaderboards: the PvP event, the bracketed PvP event and the clan
	/// wars season. The server's leaderboards sync (Play.SyncLeaderboards) lists the active leaderboards with their
	/// time spans; each is matched to its event in the reference, and an event is current while the server's time
	/// is inside its span. Every second OnNewSecond gets each event type's remaining time (null with no current
	/// event), and the leaderboards are synced again when a current event ends.
	/// </summary>
	public class Leaderboards : Service
	{
		/// <summary>
		/// How old the last sync may be before SyncIfNeeded syncs again.
		/// </summary>
		private static readonly TimeSpan SYNC_INTERVAL = TimeSpan.FromMinutes(5);

		private static readonly EventType[] EVENT_TYPES = { EventType.PVPEvent, EventType.PVPBracketEvent, EventType.ClanWarsSeasonEvent };

		public Action<TimeSpan?, EventType> OnNewSecond;

		private List<LeaderboardInfo> _activeLeaderboards = new List<LeaderboardInfo>();
		private readonly Dictionary<EventType, LeaderboardInfo> _currentEvents = new Dictionary<EventType, LeaderboardInfo>();
		private DateTime? _lastSync;
		private bool _syncInProgress;
		private readonly List<Action> _onSynced = new List<Action>();
		private long _lastSecond;

		public override void Update()
		{
			base.Update();

			if (!Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				return;
			}

			// The first sync comes as soon as the play state is there, so the events are known on the menus.
			if (_lastSync == null)
			{
				SyncIfNeeded(null);
			}

			DateTime now = Env.serverTime.UtcNow;
			long second = now.Ticks / TimeSpan.TicksPerSecond;
			if (second == _lastSecond)
			{
				return;
			}
			_lastSecond = second;

			bool eventEnded = false;
			foreach (EventType eventType in EVENT_TYPES)
			{
				LeaderboardInfo info;
				if (_currentEvents.TryGetValue(eventType, out info) && info.end <= now)
				{
					eventEnded = true;
				}
			}
			if (eventEnded)
			{
				UpdateCurrentEvents();
				SyncIfNeeded(null, true);
			}

			foreach (EventType eventType in EVENT_TYPES)
			{
				OnNewSecond.InvokeEvent(GetCurrentEventRemainingTime(eventType), eventType);
			}
		}

		/// <summary>
		/// Syncs the leaderboards with the server when forced, when they were never synced, or when the last sync is
		/// older than SYNC_INTERVAL; then onComplete runs (at once when no sync is needed). A sync that is already
		/// under way is joined, not repeated.
		/// </summary>
		public void SyncIfNeeded(Action onComplete, bool force = false)
		{
			bool needed = force || _lastSync == null || Env.serverTime.UtcNow - _lastSync.Value >= SYNC_INTERVAL;
			if (!needed && !_syncInProgress)
			{
				onComplete.InvokeEvent();
				return;
			}

			if (onComplete != null)
			{
				_onSynced.Add(onComplete);
			}
			if (_syncInProgress)
			{
				return;
			}

			_syncInProgress = true;
			Env.play.SyncLeaderboards(OnSynced);
		}

		private void OnSynced(List<LeaderboardInfo> activeLeaderboards)
		{
			_syncInProgress = false;
			_lastSync = Env.serverTime.UtcNow;
			_activeLeaderboards = activeLeaderboards ?? new List<LeaderboardInfo>();
			UpdateCurrentEvents();

			GameMessenger.Get<MessageLeaderboardsUpdated>().Send();

			List<Action> callbacks = new List<Action>(_onSynced);
			_onSynced.Clear();
			foreach (Action callback in callbacks)
			{
				callback.InvokeEvent();
			}
		}

		/// <summary>
		/// Finds the current event of each type among the active leaderboards, at the server's time now.
		/// </summary>
		public void UpdateCurrentEvents()
		{
			_currentEvents.Clear();
			if (Env.play == null || Env.play.reference == null)
			{
				return;
			}

			DateTime now = Env.serverTime.UtcNow;
			foreach (LeaderboardInfo info in _activeLeaderboards)
			{
				if (string.IsNullOrEmpty(info.leaderboard) || now < info.start || now >= info.end)
				{
					continue;
				}

				PVPEventRef pvpEvent = Env.play.reference.Find<PVPEventRef>(info.leaderboard);
				if (pvpEvent != null)
				{
					_currentEvents[pvpEvent.eventType] = info;
				}
				else if (Env.play.reference.Find<ClanWarSeasonRef>(info.leaderboard) != null)
				{
					_currentEvents[EventType.ClanWarsSeasonEvent] = info;
				}
			}
		}

		public LeaderboardInfo GetCurrentEventLeaderboardinfo(EventType eventType)
		{
			LeaderboardInfo info;
			return _currentEvents.TryGetValue(eventType, out info) ? info : null;
		}

		/// <summary>
		/// The reference id of the current event of the type; null with none.
		/// </summary>
		public string GetCurrentEventId(EventType eventType)
		{
			LeaderboardInfo info = GetCurrentEventLeaderboardinfo(eventType);
			return info == null ? null : info.leaderboard;
		}

		/// <summary>
		/// The online service's name of the current event's leaderboard; null with none.
		/// </summary>
		public string GetCurrentEventZenmetorOnName(EventType eventType)
		{
			LeaderboardInfo info = GetCurrentEventLeaderboardinfo(eventType);
			return info == null ? null : info.leaderboardZenmetorOnName;
		}

		/// <summary>
		/// The time left of the current event of the type; null with none.
		/// </summary>
		public TimeSpan? GetCurrentEventRemainingTime(EventType eventType)
		{
			LeaderboardInfo info = GetCurrentEventLeaderboardinfo(eventType);
			if (info == null)
			{
				return null;
			}
			TimeSpan remaining = info.end - Env.serverTime.UtcNow;
			return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
		}

		/// <summary>
		/// The current event of the type: a PVPEventRef for the PvP events, a ClanWarSeasonRef for the season; null
		/// with none.
		/// </summary>
		public EntityRef GetCurrentEventRef(EventType eventType)
		{
			if (eventType == EventType.ClanWarsSeasonEvent)
			{
				return GetCurrentEventRef<ClanWarSeasonRef>(eventType);
			}
			return GetCurrentEventRef<PVPEventRef>(eventType);
		}

		public T GetCurrentEventRef<T>(EventType eventType) where T : EntityRef
		{
			string id = GetCurrentEventId(eventType);
			return string.IsNullOrEmpty(id) ? null : Env.play.reference.Find<T>(id);
		}

		/// <summary>
		/// The current PvP events, the global one first.
		/// </summary>
		public List<PVPEventRef> GetCurrentPVPEventsRefs()
		{
			List<PVPEventRef> events = new List<PVPEventRef>();
			PVPEventRef pvpEvent = GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);
			if (pvpEvent != null)
			{
				events.Add(pvpEvent);
			}
			PVPEventRef bracketEvent = GetCurrentEventRef<PVPEventRef>(EventType.PVPBracketEvent);
			if (bracketEvent != null)
			{
				events.Add(bracketEvent);
			}
			return events;
		}

		/// <summary>
		/// The player's bracket in the current bracketed PvP event (fixed when the player first saw the event); null
		/// with no such event.
		/// </summary>
		public PVPEventBracketRef GetCurrentEventBracketRef()
		{
			if (GetCurrentEventLeaderboardinfo(EventType.PVPBracketEvent) == null)
			{
				return null;
			}
			string bracketId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
			return string.IsNullOrEmpty(bracketId) ? null : Env.play.reference.Find<PVPEventBracketRef>(bracketId);
		}
	}
}
