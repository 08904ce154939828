/*
 * Shows when the clan contribution daily limit resets and lets the player pay hc to reset it
 * sooner. Activate shows the price, registers a local watchdog entry for the next UTC midnight and
 * sets the slider's step marks to the limit. Deactivate removes that entry, and Update pushes the
 * countdown to the timer.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(LocalizationComponent))]
    public class ClanContributionDailyLimitPage : ScreenPage
    {
        public const string watchdogItemName = "contribution_daily_limit_reset";

        public LabelLocalization resetPriceLabel;
        public UITimer timer;
        public StepMarkSlider slider;

        private DoRarely _secondTicker = new DoRarely();
        private int _lastTimerValue = Utc.secondsInADay;

        public void ResetDailyLimit()
    	{
            // When a reset is not allowed, a shortage of hc gets the insufficiency prompt and any
            // other cause gets a generic error dialog.
            if (Env.clan.rules.CanResetContributionDailyLimit())
            {
                Env.clan.ContributionDailyLimitReset();
            }
            else
            {
                if (!Env.play.rules.HasEnoughCurrency(CountableItemType.hc, Env.clan.rules.GetDailyLimitContributionResetPrice()))
    			{
                    Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
    			}
    			else
    			{
                    StandardDialog.CreateOK(Strings.GetString("LID_CONTRIBUTION_DAILY_LIMIT_RESET_UNKNOWN_ERROR_TITLE"), Strings.GetString("LID_CONTRIBUTION_DAILY_LIMIT_RESET_UNKNOWN_ERROR_BODY"), null);
    			}
            }
        }

        public override void Activate()
        {
            base.Activate();

            _lastTimerValue = Utc.secondsInADay; //← just to start refreshing timer on activate

            resetPriceLabel.nonLocalizedText = UIUtil.ToShortString(Env.clan.rules.GetDailyLimitContributionResetPrice());

            DateTime willResetTotalToZeroAt = Env.serverTime.UtcNow.AddSeconds(GetSecondsTillAutoRefresh());
            Env.localWatchdog.AddWatchdogItem(watchdogItemName, willResetTotalToZeroAt);

            // Outside a clan, the slider shows no step marks.
            slider.markedSteps = !Env.clan.rules.IsInClan() ? 0 : (int) Env.clan.rules.GetCurrentContributionDailyLimit();
            slider.ForceUpdate();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Env.localWatchdog.Kill(watchdogItemName);
        }

        private void Update()
        {
            int value = GetSecondsTillAutoRefresh();

            // The timer is updated only when the seconds value drops, so at most once per second.
            if (_lastTimerValue > value)
            {
                _lastTimerValue = value;

                timer.UpdateTimer(value);
            }
        }

        private int GetSecondsTillAutoRefresh()
    	{
            DateTime currentUtcTime = Env.serverTime.UtcNow;

            // Seconds left in the current UTC day minus one: in the day's last second this returns
            // 0, and just after midnight it returns secondsInADay − 1.
            return Utc.secondsInADay - (int)currentUtcTime.TimeOfDay.TotalSeconds - 1;
    	}
    }
}
