/*
 * Shows a countdown for the current PVP event, and only while that event is running. The regular
 * PVP event takes precedence over the bracket event. The view updates every leaderboard second
 * tick and whenever the component is enabled.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventButtonInfo : MonoBehaviour
    {
		public UnityEngine.GameObject EventState;
		
		public LabelLocalization TimerLabel;

        void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so every live instance receives each
            // tick.
            Env.leaderboards.OnNewSecond += UpdateView;
        }

        void OnDestroy()
        {
            if (Env.leaderboards != null)
            {
                Env.leaderboards.OnNewSecond -= UpdateView;
            }
        }

        void OnEnable()
        {
            var evtType = GetMoreImportantCurrentEventType();
            var timeRemaining = Env.leaderboards.GetCurrentEventRemainingTime(evtType);
            UpdateView(timeRemaining, evtType);
        }

        private void UpdateView(TimeSpan? timeRemaining, EventType evtType)
        {
            // Ticks for the less important event type are ignored. Days fold into hours, so 1 day
            // 3 h 5 m shows 27:05:00.
            if (evtType != GetMoreImportantCurrentEventType()) return;
            
            EventState.SetActive(timeRemaining != null);
            if (timeRemaining != null)
                TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Value.Days * 24 + timeRemaining.Value.Hours, timeRemaining.Value.Minutes, timeRemaining.Value.Seconds);
            Env.events.TryShowNewPVPEventPopup();
        }

        private EventType GetMoreImportantCurrentEventType()
        {
            // Falls back to the bracket event whenever no regular PVP event is current.
            if (Env.leaderboards.GetCurrentEventRef(EventType.PVPEvent) == null)
            {
                return EventType.PVPBracketEvent;
            }

            return EventType.PVPEvent;
        }
    }
}
