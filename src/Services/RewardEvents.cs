/*
 * Drives three kinds of server-fed content: timed alert dialogs and free-advertise windows, both
 * read from XML files downloaded on RefreshContent, and prize dialogs fetched by a server command.
 * Each download completes asynchronously, is hashed with MD5, and is parsed only when the digest
 * differs from the last parsed one; alerts then get a sorted list of remaining-minute checkpoints.
 * TryToShowAlert compares the minutes left in each active alert with those checkpoints and records
 * in PlayerPrefs the checkpoint at which each alert was last shown. Prizes are requested when a
 * command response flags pending rewards, are queued in PlayerPrefs as one comma-separated string,
 * and stay there until RemoveRewardingEvent drops them.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Crittercism;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace Services
{
    public class RewardEvents : Service
    {
        // alertEvents
        private const string ALERT_FILE_XML = "alertevents.xml";
        /// <summary>
        /// PlayerPrefs key for the shown-alert record, stored as "id=minutes," pairs, where minutes
        /// is the checkpoint at which that alert was last shown.
        /// </summary>
        private const string ALERT_SHOWN_IDS = "alert_shown_ids";

        // rewardEvents
        private const string REWARDEVENTS_KEY = "prizes";
        private const string REWARD_FILE_XML = "prizes.xml";
        /// <summary>
        /// PlayerPrefs key holding queued prize events in the format written by SavePrizesToPrefs.
        /// </summary>
        private const string REWARD_EVENTS_FOR_SHOW = "reward_events_for_show";
        /// <summary>
        /// One queued prize event as kept in PlayerPrefs; rewardIds holds up to three ids joined by
        /// ';'.
        /// </summary>
        private class RewardingEventRefsSave
        {
            public int refId;
            public string message;
            public string rewardIds;
        }
        
        // freeAdvertise
        private const string FREE_ADVERTISE_FILE_XML = "freeadvertise.xml";

        // alertEvents
        private AlertEvents _alertEvents = new AlertEvents();
        private DownloadToFileAction _alertDownload;
        /// <summary>
        /// Maps an alert id to the remaining-minutes checkpoint at which it was last shown. It is
        /// loaded in StartUp and written back by SaveShownIds.
        /// </summary>
        private Dictionary<string, int> _shownIds = new Dictionary<string, int>();
        /// <summary>
        /// Ascending checkpoint lists per alert, rebuilt on each successful alert parse. The keys
        /// are the alert objects from that parse, so lookups must use the same instances held in
        /// _alertEvents.alerts.
        /// </summary>
        private Dictionary<MessagingAlertRef, List<int> > _timePoints = new Dictionary<MessagingAlertRef, List<int>>();
        
        // rewardEvents
        private bool _rewardResponsePending;

        // freeAdvertise
        private FreeAdvertise _freeAdvertise = new FreeAdvertise();
        private DownloadToFileAction _freeAdvertiseDownload;

        /// <summary>
        /// Returns true when a free-advertise entry names the given source (case-insensitive) and
        /// its UTC window contains the current server time; parameter then carries that entry's
        /// parameter, otherwise it is empty. An unparsable source string makes Enum.Parse throw,
        /// and the catch ends the scan with a false result.
        /// </summary>
        public bool TestFreeAdvertise(FreeAdvertise.Source source, out string parameter)
        {
            if (_freeAdvertise.refs != null)
            {
                try
                {
                    var now = Env.serverTime.UtcNow;
                    foreach (var r in _freeAdvertise.refs)
                    {
                        // Both ends of the window are inclusive.
                        if (r.begin_date_utc <= now && r.end_date_utc >= now)
                        {
                            // parameter is assigned before the source test; if no later entry
                            // matches, the reset at the end of the method clears it again.
                            parameter = r.parameter;
                            var advertiseSource = (FreeAdvertise.Source)Enum.Parse(typeof(FreeAdvertise.Source), r.source, true);
                            if (advertiseSource == source)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            parameter = string.Empty;
            return false;
        }
        
        /// <summary>
        /// Starts both downloads. Each result is applied later from its Complete handler, so alert
        /// and free-advertise data keep their previous values until then.
        /// </summary>
        public void RefreshContent()
        {
            RefreshAlerts();
            RefreshFreeAdvertise();
        }

        public void TryToShowRewards()
        {
            // Nothing is shown without a screens manager or while any tutorial runs; queued prizes
            // stay in PlayerPrefs for a later call.
            if (!ScreensManager.Exists() || TutorialProps.AnyTutorialInProgress)
            {
                return;
            }

            // RewardEvents
            var savedData = GetParsedSavedData();
            if (savedData != null && savedData.Count > 0)
            {
                int i = savedData.Count - 1; // Start from the latest (if any), so the oldest will pop last. :)
                // i is declared outside the loop so the catch can identify the event whose dialog
                // threw and drop it from the queue.
                try
                {
                    for(i = savedData.Count - 1; i >= 0; i--)
                    {
                        ShowPrizesDialog(savedData[i]);
                    }
                }
                catch (Exception)
                {
                    // Only the failing event is removed. Events the loop had not yet reached stay
                    // queued for a later call.
                    if (savedData[i] != null)
                    {
                        RemoveRewardingEvent(savedData[i].refId);
                    }
                }
            }
        }
        
        /// <summary>
        /// For each active alert, this finds the smallest checkpoint that is at least the minutes
        /// remaining. It shows the dialog unless the alert was already shown at that checkpoint or
        /// a smaller one. Example: a 1440-minute alert with shown_time_points "60,360" has
        /// checkpoints [60, 360, 1440]. With 1000 minutes left it shows at 1440, with 300 left it
        /// shows again at 360, and with 200 left it stays quiet because 360 is recorded.
        /// </summary>
        public void TryToShowAlert()
        {
            if (!ScreensManager.Exists() || TutorialProps.AnyTutorialInProgress)
            {
                return;
            }

            // AlertEvents
            foreach (var alertRef in _alertEvents.alerts)
            {
                if (String.IsNullOrEmpty(alertRef.id))
                {
                    continue;
                }

                DateTime now = Env.serverTime.UtcNow;
                if (now < alertRef.begin_date_utc || now > alertRef.end_date_utc)
                {
                    continue;
                }
                
                var remaining = alertRef.end_date_utc - now;
                // The cast truncates toward zero, so 59.9 minutes left counts as 59.
                var remainingMinutes = (int)remaining.TotalMinutes;
                List<int> listTimePoints = _timePoints[alertRef];
                
                bool showedPassed = false;
                for(int i=0; i<listTimePoints.Count; i++)
                {
                    // Index safe [alertRef] because everithing checked with "now" before.
                    var checkTimePoint = listTimePoints[i];
                    // Lists are ascending, so the first match is the tightest checkpoint; the
                    // break allows at most one dialog per alert per call.
                    if(remainingMinutes <= checkTimePoint)
                    {
                        bool showedByMinutes = IsShownAlertByMinutes(alertRef.id, checkTimePoint);
                        if(!showedByMinutes)
                        {
                            ProcessAlertDialog(alertRef, checkTimePoint);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed to every command response in StartUp; a response that flags pending rewards
        /// starts a prize request.
        /// </summary>
        public void SetPrizesAvailable(BaseResponse response)
        {
            if (response.pendingRewards)
            {
                GetPrizes();
            }
        }

        /// <summary>
        /// Rereads the queue from PlayerPrefs, drops the first entry with this refId and writes the
        /// rest back. An unknown id leaves the stored queue untouched.
        /// </summary>
        public void RemoveRewardingEvent(int id)
        {
            List<RewardingEventRefsSave> savedData = GetParsedSavedData();
            if (savedData != null && savedData.Count > 0)
            {
                var removeData = savedData.Find((RewardingEventRefsSave p) => p.refId == id);
                if (removeData != null)
                {
                    savedData.Remove(removeData);
                    SavePrizesToPrefs(savedData);
                }
            }
        }

        /// <summary>
        /// Hooks command responses and restores the shown-alert record from PlayerPrefs.
        /// </summary>
        public override void StartUp() 
        {
            base.StartUp();

            Env.netflow.cmdResponseReceived += SetPrizesAvailable;

            // AlertEvents
            try
            {
                string shown = PlayerPrefs.GetString(ALERT_SHOWN_IDS, string.Empty);
                if (!String.IsNullOrEmpty(shown))
                {
                    // The saved string ends with a trailing comma, which RemoveEmptyEntries drops.
                    // Entries that do not split into exactly two parts on '=', or whose value is
                    // not numeric, are skipped.
                    string[] idnums = shown.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string idnum in idnums)
                    {
                        string[] entry = idnum.Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
                        if (entry.Length == 2)
                        {
                            int time = 0;
                            if (Int32.TryParse(entry[1], out time))
                            {
                                // Add throws on a repeated id; the catch below then ends loading,
                                // keeping the entries read so far.
                                _shownIds.Add(entry[0], time);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the response handler added in StartUp.
        /// </summary>
        public override void ShutDown()
        {
            Env.netflow.cmdResponseReceived -= SetPrizesAvailable;

            base.ShutDown();
        }

        /// <summary>
        /// Clears the in-flight flag, so the next GetPrizes call can send a request even if no
        /// response came for the previous one.
        /// </summary>
        public void Reset()
        {
            _rewardResponsePending = false;
        }

        #region freeAdvertise
        private void RefreshFreeAdvertise()
        {
            // The file sits under the startup URL; the completion handler reopens the same file
            // name from the temporary cache path.
            string url = Env.props.GetStartupUrl() + "/" + FREE_ADVERTISE_FILE_XML;
            _freeAdvertiseDownload = DownloadToFileAction.DownloadToTempCachePath(url, FREE_ADVERTISE_FILE_XML);
            // The download object is kept in a field because the handler reads its success flag.
            _freeAdvertiseDownload.Complete += action => OnFreeAdvertiseDownloadComplete();
            _freeAdvertiseDownload.Start();
        }
        #endregion

        #region alertMessage
        private void RefreshAlerts()
        {
            string url = Env.props.GetStartupUrl() + "/" + ALERT_FILE_XML;
            _alertDownload = DownloadToFileAction.DownloadToTempCachePath(url, ALERT_FILE_XML);
            _alertDownload.Complete += action => OnAlertsDownloadComplete();
            _alertDownload.Start();
        }

        /// <summary>
        /// Records the checkpoint before showing the dialog, so the same checkpoint is not shown
        /// again on later TryToShowAlert calls, including after a restart.
        /// </summary>
        private void ProcessAlertDialog(MessagingAlertRef alertRef, int minutes)
        {
            if (_shownIds.ContainsKey(alertRef.id))
            {
                _shownIds[alertRef.id] = minutes;
            }
            else
            {
                _shownIds.Add(alertRef.id, minutes);
            }

            SaveShownIds();

            ShowAlertDialog(alertRef);
        }

        /// <summary>
        /// The title comes from a fixed localization key, and the alert's message field is itself
        /// used as a localization key.
        /// </summary>
        private void ShowAlertDialog(MessagingAlertRef alertRef)
        {
            AlertMessageDialog.Create(Strings.GetString("LID_GLOBAL_ANNOUNCEMENTS"),
                                      Strings.GetString(alertRef.message),
                                      alertRef.icon_url,
                                      alertRef.end_date_utc, 
                                      alertRef.show_timer);
        }

        /// <summary>
        /// Writes "id=minutes," for every entry, e.g. {a:360, b:60} gives "a=360,b=60,". An empty
        /// record writes nothing, leaving the stored string as it was.
        /// </summary>
        private void SaveShownIds()
        {
            string shownIds = string.Empty;
            foreach (var entry in _shownIds)
            {
                shownIds += entry.Key + "=" + entry.Value.ToString() + ",";
            }

            if (!String.IsNullOrEmpty(shownIds))
            {
                PlayerPrefs.SetString(ALERT_SHOWN_IDS, shownIds);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// An alert counts as shown when its recorded checkpoint is at or below the one asked
        /// about. Checkpoints shrink as the end nears, so a larger recorded value means the alert
        /// is due again.
        /// </summary>
        private bool IsShownAlertByMinutes(string id, int minutes)
        {
            return _shownIds.ContainsKey(id) && _shownIds[id] <= minutes;
        }
        #endregion

        #region reward events
        /// <summary>
        /// Produces lower-case hex with two characters per byte, so an MD5 digest becomes 32
        /// characters; a null array gives an empty string.
        /// </summary>
        private string HashBytesToString(byte[] hash)
        {
            if (hash != null)
            {
                string str = string.Empty;
                foreach (byte item in hash)
                {
                    str += item.ToString("x2").ToLower();
                }
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows one queued event with at most three reward ids. An event with no ids is removed
        /// from the queue instead of being shown.
        /// </summary>
        private void ShowPrizesDialog(RewardingEventRefsSave data)
        {
            if (!String.IsNullOrEmpty(data.rewardIds))
            {
                string[] currentEvents = data.rewardIds.Split(';');
                var events = currentEvents.ToList();

                // Not more that 3 cards
                if (events.Count > 3)
                {
                    events.RemoveRange(3, events.Count - 3);
                }

                PrizeEventRewardDialog.Create(data.refId, events, data.message, false);
            }
            else
            {
                RemoveRewardingEvent(data.refId);
            }
        }

        /// <summary>
        /// Disposes the stream in every case. It parses only when the content hash differs from the
        /// last parsed one; _freeAdvertise.md5 starts empty, so the first readable file is always
        /// parsed.
        /// </summary>
        private void UpdateFreeAdvertise(Stream data)
        {
            using (data)
            {
                // Hashing reads the stream to its end, so it is rewound before the data check and
                // parse below.
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] binaryData = md5.ComputeHash(data);
                data.Position = 0;
                string md5Hash = HashBytesToString(binaryData);

                if (md5Hash != _freeAdvertise.md5)
                {
                    // The stream's leading bytes decide whether the binary or the plain reference
                    // reader is used.
                    Reference xmlContent = (BinaryConfigHeader.DataStartsWith(data)) ? ((Reference) new BinaryReference()) : new Reference();
                    try
                    {
                        xmlContent.ParseTablesInRow(data);
                        // The digest is stored only after parsing returns, so a file that fails to
                        // parse is tried again on the next download.
                        _freeAdvertise.md5 = md5Hash;
                        _freeAdvertise.refs = xmlContent.GetAll<FreeAdvertiseRef>();
                        if (_freeAdvertise.refs == null)
                        {
                            // An empty list instead of null lets TestFreeAdvertise iterate
                            // normally.
                            _freeAdvertise.refs = new List<FreeAdvertiseRef>();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse errors are reported and swallowed, and the previous refs stay in
                        // use.
                        Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same hash-gated parse as the free-advertise path, then rebuilds the checkpoint
        /// lists that TryToShowAlert reads.
        /// </summary>
        private void UpdateAlerts(Stream data)
        {
            using (data)
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] binaryData = md5.ComputeHash(data);
                data.Position = 0;
                string md5Hash = HashBytesToString(binaryData);

                if (md5Hash != _alertEvents.md5)
                {
                    Reference xmlContent = (BinaryConfigHeader.DataStartsWith(data)) ? ((Reference) new BinaryReference()) : new Reference();
                    try
                    {
                        xmlContent.ParseTablesInRow(data);
                        _alertEvents.md5 = md5Hash;
                        _alertEvents.alerts = xmlContent.GetAll<MessagingAlertRef>();
                        if (_alertEvents.alerts == null)
                        {
                            _alertEvents.alerts = new List<MessagingAlertRef>();
                        }
                        
                        // Filling _timePoints
                        _timePoints.Clear();

                        foreach(var alert in _alertEvents.alerts)
                        {
                            // Alerts with zero or negative duration get no checkpoint list.
                            TimeSpan timeSpan = (alert.end_date_utc - alert.begin_date_utc);

                            // When start time === end time, we can't split this into parts -> skip this alert
                            if (timeSpan <= TimeSpan.Zero)
                            {
                                continue;
                            }

                            // Parse "shown_time_points" list and split only interesting dates to show
                            // NOTE: If "shown_time_points" will be specified in random order, we should sort it after parse
                            List<int> listTimePoints = new List<int>();
                            if (!String.IsNullOrEmpty(alert.shown_time_points))
                            {
                                string[] timePointsArray = alert.shown_time_points.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                                int singleTimePoint = 0;
                                foreach(var tpItem in timePointsArray)
                                {
                                    if (Int32.TryParse(tpItem, out singleTimePoint)) 
                                    {
                                        listTimePoints.Add(singleTimePoint);
                                    }
                                }
                            }

                            // The full duration in minutes, truncated, becomes the outermost
                            // checkpoint, so an alert can show as soon as it starts. Example:
                            // begin 10:00 and end 12:30 give 150, and with no points given the
                            // list is [150]. With "30,200" the list stays [30, 200], because 200
                            // already exceeds 150.
                            int totalMinutes = (int)timeSpan.TotalMinutes;
                            if (listTimePoints.Count > 0)
                            {
                                // first - second sorts ascending.
                                listTimePoints.Sort((int first, int second) => first - second);
                            }
                            else
                            {
                                listTimePoints.Add(totalMinutes);
                            }

                            int activeEdge = listTimePoints[listTimePoints.Count-1]; 
                            if (activeEdge < totalMinutes)
                            {
                                listTimePoints.Add(totalMinutes);
                            }

                            _timePoints.Add(alert, listTimePoints);
                        }
                    }
                    catch (Exception ex)
                    {
                        Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the download finishes. On success it reopens the cached file and hands the
        /// stream to UpdateAlerts, which disposes it; a failed download keeps the current alerts.
        /// </summary>
        private void OnAlertsDownloadComplete()
        {
            if (_alertDownload.success)
            {
                Stream stream = File.OpenRead(Path.Combine(Application.temporaryCachePath, ALERT_FILE_XML));
                if (stream != null)
                {
                    UpdateAlerts(stream);
                }
            }
        }

        /// <summary>
        /// On success, reopens the cached free-advertise file and passes it to UpdateFreeAdvertise,
        /// which disposes it.
        /// </summary>
        private void OnFreeAdvertiseDownloadComplete()
        {
            if (_freeAdvertiseDownload.success)
            {
                Stream stream = File.OpenRead(Path.Combine(Application.temporaryCachePath, FREE_ADVERTISE_FILE_XML));
                if (stream != null)
                {
                    UpdateFreeAdvertise(stream);
                }
            }
        }

        /// <summary>
        /// Serializes the whole queue in order as "refId-N,message-M,rewardIds-R" records joined by
        /// commas. Messages have their commas replaced when queued and reward ids use ';', so
        /// commas only separate fields. Example: two events give
        /// "refId-0,message-Hi,rewardIds-a;b,refId-1,message-Yo,rewardIds-c". An empty list stores
        /// an empty string.
        /// </summary>
        private void SavePrizesToPrefs(List<RewardingEventRefsSave> data)
        {
            // String format: 
            // "refId-{0},message-{1},rewardIds-{2},refId-{0},message-{1},rewardIds-{2}"
            
            string serializedData = string.Empty;
            for (int i=0; i<data.Count; i++)
            {
                serializedData += "refId-" + data[i].refId + ",message-" + data[i].message + ",rewardIds-" + data[i].rewardIds + (i == data.Count - 1 ? string.Empty : ",");
            }
            PlayerPrefs.SetString(REWARD_EVENTS_FOR_SHOW, serializedData);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the queue with RefUtils.ReadAll. If parsing throws, the stored string is cleared
        /// and an empty list is returned, so an unreadable record is discarded rather than retried.
        /// </summary>
        private List<RewardingEventRefsSave> GetParsedSavedData()
        {
            string rawData = PlayerPrefs.GetString(REWARD_EVENTS_FOR_SHOW, string.Empty);
            List<RewardingEventRefsSave> listData = null;

            try
            {
                listData = RefUtils.ReadAll<RewardingEventRefsSave>(rawData);
            }
            catch(Exception)
            {
                PlayerPrefs.SetString(REWARD_EVENTS_FOR_SHOW, string.Empty);
                PlayerPrefs.Save();

                listData = new List<RewardingEventRefsSave>();
            }

            return listData;
        }

        /// <summary>
        /// Appends one queued event per server reward, keeping at most the first three reward ids,
        /// then saves the whole queue.
        /// </summary>
        private void AddPrizesToDelivery(List<RewardEventBody> givenRewards)
        {
            List<RewardingEventRefsSave> savedData = GetParsedSavedData();

            int refFutureKeyId = 0;
            if (savedData.Count > 0)
            {
                // New ids continue from the last saved refId; e.g. saved ids 4 and 5 give new
                // events 6, 7 and so on, which keeps ids distinct for RemoveRewardingEvent. An
                // empty queue restarts numbering at 0.
                refFutureKeyId = savedData[savedData.Count - 1].refId + 1;
            }
            
            foreach(var rData in givenRewards)
            {
                string rIds = string.Empty;
                int rIdsParsedCount = 0;
                while (rIdsParsedCount < rData.rewardIds.Count && rIdsParsedCount < 3)
                {
                    rIds += (rIdsParsedCount == 0 ? string.Empty : ";") + rData.rewardIds[rIdsParsedCount];
                    rIdsParsedCount++;
                }

                // Commas in the message become periods so the saved string keeps its field
                // separators intact.
                savedData.Add(new RewardingEventRefsSave()
                {
                    refId = refFutureKeyId++,
                    message = (rData.message != null ? rData.message.Replace(',', '.') : string.Empty),
                    rewardIds = rIds
                });
            }

            SavePrizesToPrefs(savedData);
        }
        
        /// <summary>
        /// Clears the in-flight flag, then queues and tries to show any rewards returned; an empty
        /// reply only clears the flag.
        /// </summary>
        private void OnCheckPrizesResponse(Cmd_checkForPrizes.Response response)
        {
            _rewardResponsePending = false;

            if (response.rewards != null && response.rewards.Count > 0)
            {
                AddPrizesToDelivery(response.rewards);

                TryToShowRewards();
            }
        }

        /// <summary>
        /// Skipped during a tutorial, while gameplay is present, or while a request is already in
        /// flight. The flag set here is cleared by the response handler or by Reset.
        /// </summary>
        private void GetPrizes()
        {
            if (Env.play.rules.gameState.TutorialData.InProgress() || GameplayController.Present)
            {
                return;
            }

            if (_rewardResponsePending)
            {
                return;
            }
            _rewardResponsePending = true;

            var parameters = new Cmd_checkForPrizes.Request.Parameters();
            Env.cgs.SendCmd_checkForPrizes(parameters, response => OnCheckPrizesResponse(response));
        }
        #endregion
    }
}
