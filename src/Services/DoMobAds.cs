/*
 * Decides when an interstitial ad may be shown through the Zenmetor.DoMobAds plugin, using limits
 * from the play reference config. StartUp reads the enable flag and, if it is set, seeds
 * PlayerPrefs on first run, initializes the plugin and loads the limits; if the flag is false,
 * Open does nothing. IsAdsAvailable combines a per-UTC-day watch count, the plugin's availability,
 * and CanShowAd's spend, cooldown and first-show checks. Timestamps are kept in PlayerPrefs as
 * DateTime.ToString text and read back with DateTime.Parse.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
    public class DoMobAds : Service
    {
        private const string DoMobAdsFirstAdShowTime = "do_mob_ads_first_ad_show_time";
        private const string DoMobAdsMaxAdsPerDay = "do_mob_ads_max_ads_per_day";
        private const string DoMobAdsCooldown = "do_mob_ads_cooldown_seconds";
        private const string DoMobAdsRealMoneySpentThreshold = "do_mob_ads_real_money_spent_threshold";

        /// <summary>
        /// PlayerPrefs keys for state that survives restarts: two timestamps, the day's ad count
        /// and when that count was last reset.
        /// </summary>
        private const string DoMobAdsGameFirstStarted = "DO_MOB_ADS_GAME_FIRST_STARTED";
        private const string DoMobAdsLastAdShown = "DO_MOB_ADS_LAST_SHOWN";
        private const string DoMobAdsWatchedToday = "DO_MOB_ADS_WATCHED_COUNT";
        private const string DoMobAdsWatchedCounterChangedDate = "DO_MOB_ADS_WATCHED_COUNTER_CHANGED_DATE";

        private float _cooldown;
        private float _moneySpentThreshold;
        private float _timeInGame;
        private int _maxCount;

        private bool _doMobAdsEnabled;

        public bool IsAdsAvailable
        {
            get
            {
                // CheckWatchedAdsDate comes first, so every read also resets the daily count once
                // a new UTC day has begun.
                return CheckWatchedAdsDate() && Zenmetor.DoMobAds.IsAvailable && CanShowAd();
            }
            private set { }
        }

        public bool IsEnabled()
        {
            return _doMobAdsEnabled;
        }

        public void Open(string placement)
        {
            if (!_doMobAdsEnabled)
                return;

            if (IsAdsAvailable)
            {
                // The count and the cooldown timestamp are updated before the plugin is asked to
                // present the ad.
                IncWatchedAdsCount();
                Zenmetor.DoMobAds.PresentInterstitialAd(null);
            }
        }

        public override void StartUp()
        {
            base.StartUp();
            _doMobAdsEnabled = bool.Parse(((IReference)Env.play.reference).Get<CommonRef>("do_mob_ads_enabled").value);
            if (!_doMobAdsEnabled)
                return;

            // An empty counter date marks a first run, so both delays are measured from this
            // moment.
            if (UnityEngine.PlayerPrefs.GetString(DoMobAdsWatchedCounterChangedDate) == "")
            {
                PlayerPrefs.SetString(DoMobAdsLastAdShown, System.DateTime.UtcNow.ToString());
                PlayerPrefs.SetString(DoMobAdsGameFirstStarted, System.DateTime.UtcNow.ToString());
                PlayerPrefs.SetString(DoMobAdsWatchedCounterChangedDate, System.DateTime.UtcNow.ToString());
                PlayerPrefs.SetInt(DoMobAdsWatchedToday, 0);
            }

            // Called only for its reset side effect; its result is ignored, and _maxCount is not
            // loaded yet.
            CheckWatchedAdsDate();

            Zenmetor.DoMobAds.Init(Env.ids.DoMobAdsPublisherId, Env.ids.DoMobAdsPlacementId, null);

            Zenmetor.DoMobAds.interstitialDidLoad += InterstitionalDidLoad;
            Zenmetor.DoMobAds.interstitialDidDismiss += InterstitionalDidDismissed;
            Zenmetor.DoMobAds.interstitialDidFailToLoad += InterstitionalDidFailToLoad;

            _timeInGame = float.Parse(((IReference)Env.play.reference).Get<CommonRef>(DoMobAdsFirstAdShowTime).value);
            _cooldown = float.Parse(((IReference)Env.play.reference).Get<CommonRef>(DoMobAdsCooldown).value);
            _moneySpentThreshold = float.Parse(((IReference)Env.play.reference).Get<CommonRef>(DoMobAdsRealMoneySpentThreshold).value);
            _maxCount = int.Parse(((IReference)Env.play.reference).Get<CommonRef>(DoMobAdsMaxAdsPerDay).value);
        }

        private bool CanShowAd()
        {
            var b1 = (Env.play.rules.gameState.PlayerData.RealMoneySpent > _moneySpentThreshold);
            var lastAd = System.DateTime.Parse(PlayerPrefs.GetString(DoMobAdsLastAdShown));
            var b2 = (System.DateTime.UtcNow - lastAd).TotalSeconds > _cooldown;
            var b3 = (System.DateTime.UtcNow - System.DateTime.Parse(PlayerPrefs.GetString(DoMobAdsGameFirstStarted))).TotalSeconds > _timeInGame;

            // Any spending above the threshold, or a cooldown that has not passed, blocks the ad;
            // otherwise the first-show delay decides. Example: with a cooldown of 300 and the last
            // ad 200 s ago, the result is false; at 400 s it depends on b3.
            return b1 || !b2 ? false : b3;
        }

        private void InterstitionalDidLoad()
        {
        }

        private void InterstitionalDidDismissed()
        {
        }

        private void InterstitionalDidFailToLoad()
        {
        }

        private bool CheckWatchedAdsDate()
        {
            System.DateTime lastCounterDate = System.DateTime.Parse(PlayerPrefs.GetString(DoMobAdsWatchedCounterChangedDate));
            System.DateTime currentDate = System.DateTime.UtcNow;
            // Only calendar dates are compared, so a count stamped at 23:50 on one UTC day is
            // reset at 00:10 the next.
            if (currentDate.Date > lastCounterDate.Date)
            {
                PlayerPrefs.SetString(DoMobAdsWatchedCounterChangedDate, System.DateTime.UtcNow.ToString());
                PlayerPrefs.SetInt(DoMobAdsWatchedToday, 0);
            }

            // With _maxCount 3, counts 0, 1 and 2 allow an ad, and 3 blocks it until the next UTC
            // day.
            return (PlayerPrefs.GetInt(DoMobAdsWatchedToday, 0) < _maxCount);
        }

        private void IncWatchedAdsCount()
        {
            // A stale count is reset first, so the increment lands on today's counter.
            CheckWatchedAdsDate();
            PlayerPrefs.SetString(DoMobAdsLastAdShown, System.DateTime.UtcNow.ToString());
            PlayerPrefs.SetInt(DoMobAdsWatchedToday, PlayerPrefs.GetInt(DoMobAdsWatchedToday) + 1);
        }
    }
}
