/*
 * Holds the shared loading cycle for the leaderboard pages. Subclasses supply the two server
 * requests, the search and the plate setup. UpdateLeaderBoards can optionally sync first, and then
 * either sends both requests or reuses cached results when the last request is recent and for the
 * same board. _actionsToDo counts the outstanding steps. Each reply calls ActionComplete, and the
 * last one builds the grid, places the player's own row, and scrolls to it. Init must run before
 * anything loads, because an empty _id makes UpdateLeaderBoards return.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenmetor.Gluon;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class LeaderboardsPage : MonoBehaviour
    {
        protected const float SEARCHING_TIMEOUT = 60;

        /// <summary>
        /// Reference key for the minimum number of seconds between fresh requests. The default is
        /// 20 when the key is missing.
        /// </summary>
        const string GET_REQUEST_INTERVAL = "get_leaderboards_entries_request_interval_sec";

        // Components
        public LeaderboardPlate LowPlate;
        public int LowPlateSize;
        public GameObject loadingPlate;
        public GameObject errorPlate;
        public GameObject titleObject;
        public LabelLocalization statusLabel;
        public UIButton SearchButton;
        public UIInput SearchFieldInput;

        /// <summary>
        /// Number of pending steps before the grid is drawn. It is 2 while both requests are in
        /// flight, and UpdateLeaderBoards refuses to start while it is above zero.
        /// </summary>
        protected int _actionsToDo;
        protected List<RankedLeaderboardEntry> _allEntries;
        protected RankedLeaderboardEntry _myEntry;

        protected List<LeaderboardPlate> _plates = new List<LeaderboardPlate>();
        protected string _id;
        protected int _maxEntries;
        protected string _platePrefabPath;

        /// <summary>
        /// Panel bottom anchor when no pinned LowPlate is shown. ShowPlayerLeaderboardEntry raises
        /// it by LowPlateSize, and ResetScrollViewSize restores it.
        /// </summary>
        int _initialScrollViewBottomOffset;

        protected UIScrollView _scrollView;
        protected UIGrid _uiGrid;
        protected Transform _uiGridTr;
        /// <summary>
        /// Transform of the player's own plate. ActionComplete scrolls to it.
        /// </summary>
        protected Transform _scrollTarget;
        /// <summary>
        /// Helper object placed at the top edge of the target plate, created once and reused as the
        /// scroll destination.
        /// </summary>
        protected GameObject _scrollTargetBorder;

        protected ScrollViewAutoScroll _autoScroll;

        /// <summary>
        /// Receives the player's own entry, or null, after each load, whether the entry is fresh or
        /// cached.
        /// </summary>
        Action<RankedLeaderboardEntry> _onLeaderboardPlayerEntryReceived;

        protected string _searchingValue;
        /// <summary>
        /// Board id of the last real request. When it differs from _id, a new request is forced
        /// even inside the throttle window.
        /// </summary>
        private string _lastRequestWasSentForEvent = string.Empty;

        protected float _lastTimeEntryRequestWasSent;

        #region MonoBehaviour

        /// <summary>
        /// Every time the page becomes active it reloads. Before Init, _id is still empty, so this
        /// returns at once.
        /// </summary>
        void OnEnable()
        {
            UpdateLeaderBoards();
        }

        /// <summary>
        /// Destroys all rows when the page is hidden, so the next OnEnable rebuilds from scratch.
        /// </summary>
        void OnDisable()
        {
            ClearPlates();
        }

        void OnDestroy()
        {
            _allEntries = null;
            _myEntry = null;
        }

        #endregion

        #region Public

        /// <summary>
        /// Stores the board id, the row limit and the prefab path used by the requests and
        /// CreateLeaderboardPlate. It also caches the scroll and grid objects; scrollView and
        /// uiGrid must not be null. The search field takes the clan name validator and the clan
        /// name length limit.
        /// </summary>
        public void Init(string id, int maxEntries, string platePrefabPath, UIScrollView scrollView, UIGrid uiGrid, int initialScrollViewBottomOffset, Action<RankedLeaderboardEntry> onLeaderboardPlayerEntryReceived = null)
        {
            _id = id;
            _maxEntries = maxEntries;
            _platePrefabPath = platePrefabPath;

            _initialScrollViewBottomOffset = initialScrollViewBottomOffset;
            _scrollView = scrollView;
            _autoScroll = _scrollView.GetComponent<ScrollViewAutoScroll>();
            _uiGrid = uiGrid;
            _uiGridTr = _uiGrid.transform;

            _onLeaderboardPlayerEntryReceived = onLeaderboardPlayerEntryReceived;

            if (SearchFieldInput != null)
            {
                SearchFieldInput.keyboardType = UIInput.KeyboardType.Default;

                SearchFieldInput.onValidate = UIUtil.InputValidationClanName;
                SearchFieldInput.characterLimit = Env.play.rules.consts.ClanNameLengthMax;
                SearchFieldInput.defaultText = GetDefaultSearchText();
            }

            // Resetting the counter lets the next UpdateLeaderBoards proceed even if a previous
            // load never finished.
            _actionsToDo = 0;
        }

        /// <summary>
        /// Clears the old rows and shows the loading plate. It then either syncs first, when the
        /// subclass asks for it, or goes straight on to OnLeaderboardsUpdated.
        /// </summary>
        public void UpdateLeaderBoards()
        {
            if (string.IsNullOrEmpty(_id) || (_actionsToDo > 0))
            {
                return;
            }

            ClearPlates();

            loadingPlate.SetActive(true);
            errorPlate.SetActive(false);
            _uiGrid.gameObject.SetActive(false);

            if (titleObject != null)
            {
                titleObject.SetActive(false);
            }

            if (NeedSyncWithServerBeforeUpdate())
            {
                Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated);
            }
            else
            {
                OnLeaderboardsUpdated();
            }
        }

        /// <summary>
        /// Subclasses return true to have Env.leaderboards sync before entries are requested.
        /// </summary>
        protected virtual bool NeedSyncWithServerBeforeUpdate()
        {
            return false;
        }

        /// <summary>
        /// Input shorter than the subclass minimum is ignored. Otherwise the value is saved for the
        /// search reply, the field is cleared, and the search is sent.
        /// </summary>
        public void OnSearchTap()
        {
            if (SearchFieldInput.value.Length < GetMinNameLength())
            {
                return;
            }
            _searchingValue = SearchFieldInput.value;
            SearchFieldInput.value = string.Empty;
            Search();
        }

        public void OnSearchInputChanged()
        {
            var active = true;

            // Enables the search button from the clan name minimum length, not from
            // GetMinNameLength.
            if (SearchFieldInput.value.Length < Env.play.rules.consts.ClanNameLengthMin)
            {
                active = false;
            }
            SearchButton.SetEnabled(active);
        }

        #endregion

        #region Callbacks

        void OnLeaderboardsUpdated()
        {
            if (statusLabel != null)
            {
                statusLabel.gameObject.SetActive(false);
            }

            // Skips the load while a previous load still has steps outstanding.
            if (_actionsToDo <= 0)
            {
                var t = Env.realTime.SinceStartup;
                // Sends fresh requests when the throttle interval has passed or the board changed.
                // For example, with a 20-second interval, reopening the same board 10 seconds
                // after the last request reuses the cached entries. The first call always
                // requests, because the last board id starts empty.
                if (t - _lastTimeEntryRequestWasSent > RefUtils.GetFloatOrDefault(Env.play.reference, GET_REQUEST_INTERVAL, 20) || _lastRequestWasSentForEvent != _id)
                {
                    // Request new results
                    _actionsToDo = 2;

                    // Two steps are pending, one per request, and each reply calls ActionComplete
                    // once.
                    loadingPlate.SetActive(true);
                    errorPlate.SetActive(false);

                    GetLeaderboardsEntriesByRank();
                    GetMyLeaderboards();

                    _lastTimeEntryRequestWasSent = t;
                    _lastRequestWasSentForEvent = _id;
                }
                else
                {
                    // The cached path sets one step and completes it immediately, so
                    // ActionComplete redraws from the stored _allEntries and _myEntry.
                    _actionsToDo = 1;
                    loadingPlate.SetActive(false);
                    errorPlate.SetActive(false);

                    if (titleObject != null)
                    {
                        titleObject.SetActive(true);
                    }

                    _onLeaderboardPlayerEntryReceived.InvokeEvent(_myEntry);
                    ActionComplete();
                }
            }
        }

        protected void OnLeaderboardEntriesReceived(GetLeaderboardEntriesByRankRangeMessage message)
        {
            // Unity's overloaded equality reports a destroyed component as null, so a reply that
            // arrives after the page is destroyed is dropped.
            if (this == null)
            {
                return;
            }

            if (message.succeeded)
            {
                // On failure _allEntries becomes null, so ActionComplete draws no list and only
                // the error plate shows.
                _allEntries = message.response.entries;
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);

                if (titleObject != null)
                {
                    titleObject.SetActive(true);
                }
            }
            else
            {
                _allEntries = null;
                loadingPlate.SetActive(false);
                errorPlate.SetActive(true);
            }
            ActionComplete();
        }

        /// <summary>
        /// Keeps the first returned entry as the player's own row, or null when there is none or
        /// the request failed. A failure leaves the loading and error plates as they were.
        /// </summary>
        protected virtual void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            if (this == null)
            {
                return;
            }

            if (message.succeeded)
            {
                if (message.response.entries.Count > 0)
                {
                    _myEntry = message.response.entries[0];
                }
                else
                {
                    _myEntry = null;
                }
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
            }
            else
            {
                _myEntry = null;
            }
            _onLeaderboardPlayerEntryReceived.InvokeEvent(_myEntry);
            ActionComplete();
        }

        #endregion

        #region Private

        /// <summary>
        /// Removes the extra bottom space that a pinned LowPlate had added to the scroll panel.
        /// </summary>
        public void ResetScrollViewSize()
        {
            if (_scrollView != null)
            {
                _scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
                _scrollView.UpdatePosition();
            }
        }

        protected abstract void GetLeaderboardsEntriesByRank();

        protected abstract void GetMyLeaderboards();

        protected abstract string GetDefaultSearchText();

        protected abstract void Search();

        protected abstract int GetMinNameLength();

        /// <summary>
        /// Runs once per finished step. When the count reaches zero and the page is still active,
        /// it draws the list, places the player's row and scrolls to it. A page that is inactive at
        /// that moment draws nothing.
        /// </summary>
        protected virtual void ActionComplete()
        {
            _actionsToDo--;

            if (_actionsToDo <= 0 && gameObject.activeInHierarchy)
            {
                if (_allEntries != null)
                {
                    ShowLeaderboardEntries();
                }

                ResetScrollViewSize();
                if (_myEntry != null)
                {
                    ShowPlayerLeaderboardEntry();
                }
                else if (LowPlate != null)
                {
                    LowPlate.gameObject.SetActive(false);
                }

                if (_scrollTargetBorder == null)
                {
                    // The marker is created once and kept. Later loads only move it.
                    _scrollTargetBorder = new GameObject();
                }

                if (_scrollTarget != null)
                {
                    Utils.PlaceUnder(_scrollTargetBorder, _scrollTarget);
                    // Moves the marker up by half the plate's widget height so the scroll lands on
                    // the plate's top edge. For example, a plate 80 high puts the marker 40 units
                    // above the plate's position.
                    _scrollTargetBorder.transform.localPosition += Vector3.up * (_scrollTarget.GetComponent<UIWidget>().height * 0.5f);
                    _autoScroll.ScrollTo(_scrollTargetBorder.transform);
                }
            }
        }

        /// <summary>
        /// Removes the tracked plates and then every child of the grid, so rows not in _plates are
        /// also cleared.
        /// </summary>
        void ClearPlates()
        {
            foreach (var plate in _plates)
            {
                plate.Remove();
            }
            _plates.Clear();
            if (_uiGridTr != null)
            {
                _uiGridTr.DestroyChildren();
            }
        }

        /// <summary>
        /// Builds one plate per entry in server order, then shows and repositions the grid and
        /// resets the scroll position.
        /// </summary>
        void ShowLeaderboardEntries()
        {
            foreach (var entry in _allEntries)
            {
                var isMine = entry != null && _myEntry != null && entry.ownerId == _myEntry.ownerId;

                // Negative scores are hidden, except the player's own, which is shown as 0. This
                // changes the stored entry itself.
                if (entry.value < 0)
                {
                    if (isMine)
                    {
                        entry.value = 0;
                    }
                    else
                    {
                        continue;
                    }
                }

                CreateLeaderboardPlate(entry, isMine);
            }
            _uiGrid.gameObject.SetActive(true);
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// A player ranked inside the fetched range already has a highlighted row in the list, so
        /// the pinned LowPlate is hidden.
        /// </summary>
        void ShowPlayerLeaderboardEntry()
        {
            var rank = _myEntry.entryValueRank;
            if (rank > _maxEntries)
            {
                // Rank one past the list end is appended as an extra grid row. For example, with
                // 100 entries fetched, rank 101 becomes row 101 and is used as the scroll target.
                if (rank == _maxEntries + 1)
                {
                    _scrollTarget = CreateLeaderboardPlate(_myEntry, true).transform;
                    _uiGrid.Reposition();

                    LowPlate.gameObject.SetActive(false);
                }
                else
                {
                    // Any lower rank is shown in the pinned LowPlate under the list, and the
                    // panel's bottom anchor is raised by LowPlateSize to make room.
                    InitLeaderboardPlate(LowPlate, _myEntry, _scrollView, true);
                    LowPlate.gameObject.SetActive(true);
                    _scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset + LowPlateSize;
                    _scrollView.UpdatePosition();
                }
            }
            else
            {
                LowPlate.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Instantiates the prefab under the grid and initialises it through the subclass. It also
        /// tracks the plate for ClearPlates and makes it the scroll target when it is the player's
        /// own.
        /// </summary>
        protected LeaderboardPlate CreateLeaderboardPlate(RankedLeaderboardEntry entry, bool isMine)
        {
            var plate = UIElement.CreateNGUI<LeaderboardPlate>(_platePrefabPath, _uiGridTr);

            InitLeaderboardPlate(plate, entry, _scrollView, isMine);

            if (isMine)
            {
                _scrollTarget = plate.transform;
            }

            _plates.Add(plate);

            return plate;
        }

        protected abstract void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine);
        #endregion
    }
}
