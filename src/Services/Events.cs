using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Services
{
	/// <summary>
	/// The menu's announcements of events: a PvP event or a VIP event that has started is announced
	/// once (the ids already announced are kept in the player's prefs), and Facebook gifts waiting
	/// to be claimed are offered. Nothing is shown outside the menu or during a tutorial.
	/// </summary>
	public class Events : Service
	{
		private const string SHOWN_EVENTS_KEY = "new_events_shown";
		private const char SEPARATOR = ',';

		private readonly HashSet<string> _shownEventIds = new HashSet<string>();

		public override void StartUp()
		{
			_shownEventIds.Clear();
			foreach (string id in PlayerPrefs.GetString(SHOWN_EVENTS_KEY, string.Empty).Split(SEPARATOR))
			{
				if (id.Length > 0)
				{
					_shownEventIds.Add(id);
				}
			}
		}

		/// <summary>
		/// Offers to claim the Facebook gifts that friends sent, when there are any.
		/// </summary>
		public void TryShowFBRewards()
		{
			if (!CanShow() || ASocial_Wrapper.Instance == null)
			{
				return;
			}

			var cached = ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages;
			if (cached == null || cached.Count == 0)
			{
				return;
			}

			List<FacebookEDSMessage> gifts = new List<FacebookEDSMessage>(cached);
			StandardDialog.CreateOKCancel(
				Strings.GetString("LID_FB_GIFTS_TITLE"),
				Strings.GetStringFormat("LID_FB_GIFTS_MESSAGE", gifts.Count),
				() => Env.play.ClaimFBRewards(gifts, null));
		}

		/// <summary>
		/// Announces the running PvP event (the global one first, then the bracket one) with its
		/// rules, once per event.
		/// </summary>
		public void TryShowNewPVPEventPopup()
		{
			if (!CanShow() || TutorialProps.PvPLocked)
			{
				return;
			}

			foreach (EventType type in new[] { EventType.PVPEvent, EventType.PVPBracketEvent })
			{
				PVPEventRef pvpEvent = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(type);
				if (pvpEvent != null && MarkShown(pvpEvent.id))
				{
					PVPEventRulesDialog.Create(pvpEvent, false);
					return;
				}
			}
		}

		/// <summary>
		/// Announces the running VIP event with its details, once per event.
		/// </summary>
		public void TryShowNewVIPEventPopup()
		{
			if (!CanShow())
			{
				return;
			}

			VIPEventRef vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();
			if (vipEvent != null && MarkShown(vipEvent.id))
			{
				VIPEventDetailsDialog.Create();
			}
		}

		private static bool CanShow()
		{
			return ScreensManager.IsInMenu() && !TutorialProps.AnyTutorialInProgress;
		}

		/// <summary>
		/// False when the event was announced already.
		/// </summary>
		private bool MarkShown(string eventId)
		{
			if (!_shownEventIds.Add(eventId))
			{
				return false;
			}

			PlayerPrefs.SetString(SHOWN_EVENTS_KEY, string.Join(SEPARATOR.ToString(), new List<string>(_shownEventIds).ToArray()));
			PlayerPrefs.Save();
			return true;
		}
	}
}
