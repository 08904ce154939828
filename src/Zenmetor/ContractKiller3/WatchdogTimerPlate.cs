using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3 {
    public class WatchdogTimerPlate : MonoBehaviour {
        public LabelLocalization Label;
        /// <summary>
        /// Counts down to a watchdog item's expiry time using server UTC time and shows what is
        /// left as hh:mm:ss. The label is rewritten only when the whole-second value changes.
        /// </summary>
        private DateTime _expiration;
        private int _timeLeft = 0;

        public void Init(WatchdogItem item) {
            _expiration = item.ExpirationTime;
            UpdateLabel();
        }

        void Update() {
            UpdateLabel();
        }

        private void UpdateLabel() {
            int timeLeft = GetTimeLeft();
            // _timeLeft starts at 0, so an item that has already expired at Init leaves the label
            // unwritten.
            if (_timeLeft != timeLeft) {
                _timeLeft = timeLeft;
                Label.nonLocalizedText = FormatTime(_timeLeft);
            }
        }
        
        private int GetTimeLeft() {
            // Truncated to whole seconds and clamped so it never goes below 0.
            int timeLeft = (int)_expiration.Subtract(Env.serverTime.UtcNow).TotalSeconds;
            return timeLeft > 0 ? timeLeft : 0;
        }

        /// <summary>
        /// 3725 seconds gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, so "01:02:05".
        /// Hours above 99 print with more digits.
        /// </summary>
        private static string FormatTime(int seconds) {
            int hours = 0;
            int minutes = 0;
            if (seconds >= 60) {
                minutes = seconds / 60;
                seconds -= minutes * 60;
            }
            if (minutes >= 60) {
                hours = minutes / 60;
                minutes -= hours * 60;
            }

            return String.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
    }
}
