/*
 * Decides when interstitial ads may be fetched and shown, combining thresholds from reference data
 * (Config) with play counters kept in PlayerPrefs (State). Trigger checks the rules, then either
 * shows an ad already held or starts a fetch that shows it on arrival. A fetch that the rules
 * block is parked in _nextAdUnit and retried from Update. _activeAdUnit, _prefetchingAd and
 * _cachedAd together track the one unit being fetched or held. After a show ends, the same unit is
 * fetched again once the prefetch pause has passed. StartUp must run first and leaves the client
 * inactive when the feature flag is off.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.MoPub;
using UnityEngine;
using Logger = Zenmetor.Logger;

namespace Services {
    public class MoPubClient : Service {
        /// <summary>
        /// Counters that survive restarts through PlayerPrefs; sessionsCount grows by one on each
        /// Load.
        /// </summary>
        private class State {
            public int sessionsCount;
            public int adShowsCount;
            public int adsShownThisDay;
            public int missionsCompletedFromLastShow;
            public DateTime firstAdThisDay = DateTime.MinValue;
            public DateTime lastTimeShown = DateTime.MinValue;

            public void Save(bool flushPlayerPrefs = false) {
                // PlayerPrefs stores only 32-bit ints, so the 64-bit tick count is split into low
                // and high halves under two keys.
                int lastAd = (int) (lastTimeShown.Ticks & 0x00000000ffffffff);
                int highAd = (int) (lastTimeShown.Ticks >> 32 & 0x00000000ffffffff);
                PlayerPrefs.SetInt("MoPubLastTimeShownA", lastAd);
                PlayerPrefs.SetInt("MoPubLastTimeShownB", highAd);

                PlayerPrefs.SetInt("MoPubSessionsCount", sessionsCount);
                PlayerPrefs.SetInt("MoPubAdShowsCount", adShowsCount);
                PlayerPrefs.SetInt("MoPubAdsShownThisDay", adsShownThisDay);
                PlayerPrefs.SetInt("MoPubMissionsCompletedFromLastShow", missionsCompletedFromLastShow);
                if (flushPlayerPrefs) {
                    PlayerPrefs.Save();
                }
            }

            public void Load() {
                int lowTime = PlayerPrefs.GetInt("MoPubLastTimeShownA", 0);
                int highTime = PlayerPrefs.GetInt("MoPubLastTimeShownB", 0);
                // Casting the low half to uint keeps a negative stored int from sign-extending
                // into the high bits; for example, a stored -1 becomes 0xFFFFFFFF rather than all
                // ones. With no saved keys, both halves are 0 and the result equals
                // DateTime.MinValue.
                lastTimeShown = new DateTime((uint) lowTime | ((long) highTime) << 32, DateTimeKind.Local);

                // The first-ad-of-day time is not persisted, so it is approximated by the last
                // show time.
                firstAdThisDay = lastTimeShown;

                sessionsCount = PlayerPrefs.GetInt("MoPubSessionsCount", 0);
                adShowsCount = PlayerPrefs.GetInt("MoPubAdShowsCount", 0);
                adsShownThisDay = PlayerPrefs.GetInt("MoPubAdsShownThisDay", 0);
                missionsCompletedFromLastShow = PlayerPrefs.GetInt("MoPubMissionsCompletedFromLastShow", 0);
                // Each Load counts as a new session, and the increment is flushed to disk
                // immediately.
                sessionsCount++;

                Save(true);
            }

            public void HandleAdShow() {
                DateTime now = Env.serverTime.UnreliableNow;
                TimeSpan timeApartFromLastAd = now - lastTimeShown;
                // The daily counter resets when more than a day has passed since the last ad or
                // since the first ad of the day, or when the day of month has changed. For
                // example, ads at 23:50 and then 00:05 differ in Day, so adsShownThisDay is reset
                // to 0 before it becomes 1.
                if (timeApartFromLastAd.TotalDays > 1 ||
                    (now - firstAdThisDay).TotalDays > 1 ||
                    now.Day != firstAdThisDay.Day) {
                    firstAdThisDay = now;
                    adsShownThisDay = 0;
                }

                // Showing an ad restarts the mission streak that CanShowAd requires.
                missionsCompletedFromLastShow = 0;
                adsShownThisDay++;
                adShowsCount++;
                lastTimeShown = now;
                Save(true);
            }

            public void HandleMissionCompleted() {
                missionsCompletedFromLastShow++;
                // Written without an explicit PlayerPrefs.Save, unlike the flushed saves in Load
                // and HandleAdShow.
                Save();
            }
        }

        /// <summary>
        /// Field initializers are the defaults; Init replaces each one with the reference value for
        /// its key, passing the current value as the fallback.
        /// </summary>
        private class Config {
            public string startingMission;
            public int minLevel = 1;
            public int minSessionsCount = 2;
            public int numMissionsInRow = 3;
            public int adsPerDayCount = 3;
            public int minutesBetweenAds = 10;
            /// <summary>
            /// Minutes after a finished show during which no new fetch starts; see
            /// IsPrefetchingPaused.
            /// </summary>
            public float prefetchPause = 3f;

            public void Init() {
                startingMission = Env.play.reference.GetStringOrDefault("mopub_starting_mission", startingMission);
                minLevel = Env.play.reference.GetIntOrDefault("mopub_starting_level", minLevel);
                minSessionsCount = Env.play.reference.GetIntOrDefault("mopub_required_sessions", minSessionsCount);
                numMissionsInRow = Env.play.reference.GetIntOrDefault("mopub_required_missions_in_row",
                    numMissionsInRow);
                adsPerDayCount = Env.play.reference.GetIntOrDefault("mopub_ads_per_day",
                    adsPerDayCount);
                minutesBetweenAds = Env.play.reference.GetIntOrDefault("mopub_minutes_between_ads",
                    minutesBetweenAds);
                prefetchPause = Env.play.reference.GetFloatOrDefault("mopub_prefetch_pause",
                    prefetchPause);
            }
        }

        private class Logger : LoggerSingleton<Logger> {
            public Logger() { SetLoggerName("GlobalLogger.MoPub"); }
        }

        private IMoPub _moPub;
        private Config _config = new Config();
        private State _state = new State();
        /// <summary>
        /// Set when a show callback runs; MinValue means no pause applies before the first show.
        /// </summary>
        private DateTime _lastAdShown = DateTime.MinValue;

        private bool _isEnabled;
        private bool _isTablet;

        /// <summary>
        /// The base unit name, not the resolved id, that is currently being fetched or held in
        /// _cachedAd.
        /// </summary>
        private string _activeAdUnit;
        /// <summary>
        /// A base unit name whose fetch was blocked; UpdatePrefetching retries it.
        /// </summary>
        private string _nextAdUnit;

        private List<string> _adUnitsNames = new List<string> {
            "global",
            "adcolony",
            "marketplace",
            "flurry",
            "playhaven",
            "fan",
            "iads",
            "admob",
            "inmobi",
            "applovin",
        };

        private IMoPubInterstitial _cachedAd;

        private IMoPubInterstitialPrefetch _prefetchingAd;

        /// <summary>
        /// Maps a base unit name to a pair of (phone id, tablet id); filled by InitPlacementMap.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>> _placementDict =
            new Dictionary<string, KeyValuePair<string, string>>();

        private DoRarely _prefetchTimer = new DoRarely();

        public MoPubClient() {}

        public string GetGlobalAdUnit() {
            return GetCorrectAdUnitId("global");
        }

        public List<string> GetAvailableAdUnits() {
            // Returns a copy, so callers cannot change the internal list.
            return new List<string>(_adUnitsNames);
        }

        public bool IsAvailable() {
            return _isEnabled;
        }

        public void Trigger(string adUnitId) {
            Trigger(adUnitId, true);
        }

        public void TriggerWithourRules(string adUnitId) {
            Trigger(adUnitId, false);
        }

        /// <summary>
        /// When useRules is false, both the show rules and the prefetch rules are skipped, but
        /// TryShow's own checks still apply.
        /// </summary>
        private void Trigger(string adUnitId, bool useRules) {
            if (!IsAvailable()) {
                return;
            }

            if (useRules && !CanShowAd(adUnitId)) {
                return;
            }

            // An ad already held for this unit is shown now; otherwise the fetch is asked to show
            // it when it arrives.
            if (HasPrefetched(adUnitId)) {
                TryShow();
            } else {
                PrefetchAd(adUnitId, true, useRules);
            }
        }

        /// <summary>
        /// missionId is not used; every completion counts toward the streak.
        /// </summary>
        public void HandleMissionCompleted(string missionId) {
            _state.HandleMissionCompleted();
        }

        public string GetRulesInfo() {
            string info = "MoPub rules:";
            return info;
        }

        public override void StartUp() {
            base.StartUp();

            _isEnabled = Env.ids.isMoPubEnabled;
            if (!_isEnabled) {
                return;
            }

            // Config must load before State and the placement map, and all three must be ready
            // before the first PrefetchAd call below.
            _config.Init();
            _state.Load();
            InitPlacementMap();

            _moPub = new MoPub_Dummy(new CoroutineStarter());

            // Prefetches only, with no show; if the rules block it, the unit is parked in
            // _nextAdUnit.
            PrefetchAd("global", false, true);
        }

        public override void Update() {
            UpdatePrefetching();
        }

        public override void OnApplicationPause(bool pause) {
            base.OnApplicationPause(pause);
            // On resume, the global unit is fetched again.
            if (!pause) {
                PrefetchAd("global", false, true);
            }
        }

        private void UpdatePrefetching() {
            // Throttled by _prefetchTimer.DoEvery(5f), and does nothing while no unit is parked.
            if (!_prefetchTimer.DoEvery(5f) || String.IsNullOrEmpty(_nextAdUnit)) {
                return;
            }

            if (IsPrefetchingPaused() || IsPrefetching(_nextAdUnit) || HasPrefetched(_nextAdUnit)) {
                return;
            }

            // immediateShow is not remembered when a unit is parked, so a retried fetch only
            // caches the ad.
            PrefetchAd(_nextAdUnit, false, true);
        }

        private bool IsPrefetching(string adUnitId) {
            // Only the unit in _activeAdUnit can be in flight; asking about any other unit returns
            // false.
            return !String.IsNullOrEmpty(_activeAdUnit) && _activeAdUnit.Equals(adUnitId) && _prefetchingAd != null;
        }

        private bool HasPrefetched(string adUnitId) {
            return !String.IsNullOrEmpty(_activeAdUnit) && _activeAdUnit.Equals(adUnitId) && _cachedAd != null;
        }

        private bool IsPrefetchingPaused() {
            TimeSpan diff = Env.serverTime.UnreliableNow.Subtract(_lastAdShown);
            // For example, with prefetchPause 3 and the last show 2.5 minutes ago, the method
            // returns true (paused); after 3.1 minutes it returns false.
            if (diff.TotalMinutes > _config.prefetchPause) {
                return false;
            }

            return true;
        }

        private void InitPlacementMap() {
            _placementDict.Clear();

            // Dictionary.Add throws on a duplicate key, so names in _adUnitsNames must stay
            // distinct; the Clear above makes repeated calls possible.
            for (int i = 0; i < _adUnitsNames.Count; i++) {
                string key = _adUnitsNames[i];

                _placementDict.Add(key, new KeyValuePair<string, string>(IDs.EndPointConfigValue("mopub_" + key + "_phone_id"), IDs.EndPointConfigValue("mopub_" + key + "_tablet_id")));
            }
        }

        /// <summary>
        /// Each failed check returns false. Passing checkTimeConditions as false lets PrefetchAd
        /// load an ad before minutesBetweenAds has passed, so it is ready once showing is allowed.
        /// </summary>
        private bool CanShowAd(string adUnitId, bool checkTimeConditions = true) {
            if (!Env.flags.Has(EnvFlags.GameStarted)) {
                return false;
            }

            if (!Env.serverTime.HasValidServerTime) {
                return false;
            }

            // Any in-app purchase turns ads off for good.
            if (Env.play.rules.gameState.PlayerData.IAPsPurchased > 0) {
                return false;
            }

            if (_config.minSessionsCount > _state.sessionsCount) {
                return false;
            }

            if (_config.adsPerDayCount <= _state.adsShownThisDay) {
                return false;
            }

            if (_config.numMissionsInRow > _state.missionsCompletedFromLastShow) {
                return false;
            }

            if (checkTimeConditions) {
                // For example, with minutesBetweenAds 10 and the last show 7 minutes ago, the gap
                // is 7, so the method returns false. A lastTimeShown of MinValue always passes.
                double totalMinutesApartFromLastAd = (Env.serverTime.UnreliableNow - _state.lastTimeShown).TotalMinutes;
                if (_config.minutesBetweenAds > totalMinutesApartFromLastAd) {
                    return false;
                }
            }

            if (!Env.play.rules.IsMissionCompleted(_config.startingMission)) {
                return false;
            }

            int playerLevel = Env.play.rules.GetPlayerLevel();
            if (_config.minLevel > playerLevel) {
                return false;
            }

            return true;
        }

        private void PrefetchAd(string adUnitId, bool immediateShow, bool useRules = true) {
            if (HasPrefetched(adUnitId)) {
                return;
            }

            if (IsPrefetching(adUnitId)) {
                return;
            }

            // A blocked fetch records its unit so it can be retried later, replacing any unit
            // parked earlier.
            if ((useRules && !CanShowAd(adUnitId, false)) || IsPrefetchingPaused()) {
                _nextAdUnit = adUnitId;
                return;
            }

            _nextAdUnit = null;

            string targetAdUnitId = GetCorrectAdUnitId(adUnitId);
            // Only one unit is tracked at a time, so a new fetch replaces the previous active
            // unit.
            _activeAdUnit = adUnitId;
            _prefetchingAd = _moPub.RequestInterstitialAd(targetAdUnitId, null, request => {
                _prefetchingAd = null;
                // A failed fetch clears the active unit so that a later Trigger or PrefetchAd can
                // request it again.
                if (request.result == null) {
                    _activeAdUnit = null;
                    return;
                }

                _cachedAd = request.result;

                if (immediateShow) {
                    TryShow();
                }
            });
        }

        /// <summary>
        /// When any check fails the ad stays cached and can be shown by a later Trigger.
        /// </summary>
        private void TryShow() {
            if (GameplayController.isGameplayActive) {
                return;
            }

            if (!Env.serverTime.HasValidServerTime) {
                return;
            }

            if (Env.nativeViewSemaphoreLocked) {
                return;
            }

            if (_cachedAd == null) {
                return;
            }

            Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem();

            Env.playhaven.SkipNextGameLaunch();
            Env.playhaven.CancelRequest();

            // The show is counted and flushed when it starts, not when it closes.
            _state.HandleAdShow();
            // Holds the shared native-view lock until the show callback releases it, which blocks
            // another TryShow in the meantime.
            Env.nativeViewSemaphoreLocked = true;

            _cachedAd.Show(show => {
                Env.nativeViewSemaphoreLocked = false;
                Zenmetor.SoundManager.SoundManager.Instance.ResumeSoundSystem();

                // Read before clearing so the same unit can be fetched again. Because _lastAdShown
                // was just set, IsPrefetchingPaused is true, so the unit is parked until the pause
                // passes.
                string shownAdUnitId = _activeAdUnit;
                _lastAdShown = Env.serverTime.UnreliableNow;
                _cachedAd = null;
                _activeAdUnit = null;
                PrefetchAd(shownAdUnitId, false, true);
            });
        }

        public string GetCorrectAdUnitId(string adUnitBase) {
            KeyValuePair<string, string> adPair;
            if (_placementDict.TryGetValue(adUnitBase, out adPair)) {
                // Key holds the phone id and Value holds the tablet id.
                return _isTablet ? adPair.Value : adPair.Key;
            }

            // Names not in the map are returned unchanged, so raw ids pass straight through.
            return adUnitBase;
        }
    }
}
