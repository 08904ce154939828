/*
 * Runs the single-player campaign map screen. It builds one mission plate for each chapter
 * location, animates the map changes since the last completed mission, and opens a side panel for
 * the chosen mission. On activation it populates the plates and records which missions must appear
 * or disappear. It then runs a coroutine that blocks input, plays the completion, disappear and
 * appear animations in turn, and picks a plate to select. At the end it restores control and fires
 * queued popups and any deferred init action. Selecting a plate selects its chapter and focuses
 * the plate, which starts a per-frame spring scroll in LateUpdate. Map scrolling is on only when
 * no object in a set of disablers objects to it and control is allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Weapon upgrade, body skin and item equip messages are subscribed in OnActivate and dropped
    /// in OnDeactivate, so they only reach an active screen.
    /// </summary>
    public class PVECampaignScreen : TreeNodesScreen, Message.ISubscriber,
        MessageWeaponUpgradeBought.ISubscriber, MessageBodySkinAdded.ISubscriber, MessageItemEquipped.ISubscriber
    {
        public float Speed = 10.0f;

        /// <summary>
        /// Active whenever the map cannot be controlled; ToggleMapCanBeControlled sets it to the
        /// inverse of the control flag.
        /// </summary>
        public GameObject Blocker;
        public CampaignMap CampaignMap;
        public CampaignSelection CampaignSelection;
        public ChapterSelectionPanel ChapterSelectionPanel;
        public ChapterInfoOverlayPlate ChapterInfoOverlayPlate;
        public IntelPlate IntelPlate;
        /// <summary>
        /// Handed to every newly created plate through SetMarkerRestrictionWidget.
        /// </summary>
        public UIWidget ArrowRestrictionZone;

        /// <summary>
        /// Turned on while the intel plate animates after a completion and while a key mission
        /// plate plays its appear animation.
        /// </summary>
        public GameObject Highlighter;     
        /// <summary>
        /// Shown in place of the map while the chapter info overlay is active, hidden otherwise.
        /// </summary>
        public GameObject DefaultBackground;

        /// <summary>
        /// Static, so it survives deactivation. When it is true at the end of reorganization, the
        /// side panel for the selected plate is reopened. ShowSidePanel sets it and
        /// HideCurrentSidePanel clears it.
        /// </summary>
        public static bool LastTimeSidePanelWasShown = false;

        /// <summary>
        /// Static id of the last selected mission, read once at the start of reorganization to
        /// restore the selection on the next activation.
        /// </summary>
        private static string _lastSelectedMissionId = null;

        /// <summary>
        /// Stays false until the reorganization coroutine finishes; gates plate clicks, the play
        /// button, map presses and the map scroll vote.
        /// </summary>
        private bool _canBeControlled = false;

        /// <summary>
        /// Set only when activation finds a fresh completion whose map changes were not yet shown.
        /// While set, CreatePlate compares current and previous mission visibility.
        /// </summary>
        private string _lastCompletedMissiondID;
        /// <summary>
        /// Completed missions without the newest one, passed to IntelPlate.Init when a chapter is
        /// shown.
        /// </summary>
        private List<CompletedMissionData> _completedMissionsExceptLast;

        /// <summary>
        /// Set in CreatePlate when the last completed mission is met; cleared after its completion
        /// animation plays.
        /// </summary>
        private MissionRef _lastCompletedMission = null;
        private ChapterRef _selectedChapter = null;
        /// <summary>
        /// The chapter chosen at the start of reorganization, used to pick the recommended plate to
        /// select.
        /// </summary>
        private ChapterRef _currentChapter = null;

        /// <summary>
        /// Set by OnChapterSelected and consumed in the next Update, so CheckSelection runs one
        /// frame after a chapter change.
        /// </summary>
        private bool _chapterChangedCheckSelection = false;

        /// <summary>
        /// Static map from chapter to the plate last selected in it, used by CheckSelection to
        /// restore a chapter's selection.
        /// </summary>
        private static Dictionary<ChapterRef, MissionNodePlate> _lastSelectedPlateInChapter = new Dictionary<ChapterRef, MissionNodePlate>();
        private MissionNodePlate _selectedPlate = null;
        private MissionNodePlate _focusedPlate = null;
        public float AutoScrollDamping = 5.0f;
        /// <summary>
        /// Offset added to the focused plate's position: (0, -80, 0) without a side panel, or half
        /// the panel's width to the left with one.
        /// </summary>
        private Vector3 _autoScrollFocusShift = new Vector3();
        private bool _autoScroll = false;
        /// <summary>
        /// When true, auto-scroll also disables manual map scrolling, and a map press does not
        /// cancel it.
        /// </summary>
        private bool _autoScrollBlocksScroll = false;

        /// <summary>
        /// Every non-hidden mission, rebuilt in OnActivate and returned by GetRefs as the plate
        /// sources.
        /// </summary>
        private List<MissionRef> _allMissions = null;
        /// <summary>
        /// Filled by CreatePlate during Populate and played in order by the reorganization
        /// coroutine.
        /// </summary>
        private List<MissionRef> _missionsToHide = new List<MissionRef>();
        private List<MissionRef> _missionsToShow = new List<MissionRef>();

        /// <summary>
        /// Mission requested through SelectMissionAfterReorganization; it overrides the normal
        /// selection and forces the side panel open.
        /// </summary>
        private MissionRef _selectAfterReaorganization = null;

        private CampaignScreenSidePanel _currentSidePanel = null;
        /// <summary>
        /// Objects currently voting to disable scrolling; the screen itself and each open side
        /// panel are used as keys.
        /// </summary>
        private HashSet<UnityEngine.Object> _mapScrollDisablers = new HashSet<UnityEngine.Object>();
        public bool HasSidePanel { get { return _currentSidePanel != null; } }

        /// <summary>
        /// True while MapReorganizationCoroutine runs; Init and OnWeaponUpgradeBought check it.
        /// </summary>
        public bool IsReorganizing
        {
            get;
            private set;
        }

        /// <summary>
        /// Init action deferred until reorganization ends; only the latest one is kept.
        /// </summary>
        Action<PVECampaignScreen> _delayedInitAction = null;

        /// <summary>
        /// Runs the action at once, or stores it while reorganizing. Two calls during one
        /// reorganization leave only the second to run.
        /// </summary>
        public void Init(Action<PVECampaignScreen> delayedInitAction)
        {
            if (IsReorganizing)
            {
                _delayedInitAction = delayedInitAction;
            }
            else
            {
                LangUtils.InvokeEvent(delayedInitAction, this);
            }
        }

        private void Start()
        {
            // Subscribed in Start, so it happens once per component rather than on each
            // activation.
            this.CampaignMap.OnPress += this.OnMapPress;
        }

        private void Update()
        {
            // Runs here rather than inside OnChapterSelected, so the selection is checked on the
            // frame after the chapter change.
            if (_chapterChangedCheckSelection)
            {
                CheckSelection();
                _chapterChangedCheckSelection = false;
            }

            // A global request to close the side panel; it is handled once here and then reset.
            if (Env.isSidePanel)
            {
                HideCurrentSidePanel();
                Env.isSidePanel = false;
            }
        }

        //////////////////////////////////////////////////////////
        // base classes implementations
        //////////////////////////////////////////////////////////
#region TreeNodesScreen

        public override string TopPanelTitle { get { return "LID_CAMPAIGN_SCREEN_TITLE"; } }
        public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Campaign; } }
        public override Action Play { get { return this.OnPlayButton; } }


        /// <summary>
        /// The screen is kept alive between visits, which is why the static fields and Start-time
        /// subscription persist.
        /// </summary>
        public override bool IsCached()
        {
            return true;
        }

        /// <summary>
        /// Order matters. The plate map is emptied before Populate so AddPlate starts clean. The
        /// last completed id is set before Populate because CreatePlate reads it. The chapter panel
        /// is initialised before the coroutine, which selects a chapter on its first step.
        /// </summary>
        protected override void OnActivate()
        {
            this.CampaignMap.OnActivate();
            this.CampaignSelection.SetTarget(null);
            this.ToggleHighlighter(false);

            this._platesMap.Clear();

            this._allMissions = Env.play.reference.GetAll<MissionRef>().FindAll(m => !m.hidden);

            // Map changes are shown once per completion; setting MapChangesShowed makes the next
            // activation skip the animations.
            if (Env.staticData.LastMissionCompleted && !Env.staticData.MapChangesShowed)
            {
                _lastCompletedMissiondID = Env.play.GetLastCompletedMissionId();
                _completedMissionsExceptLast = Env.play.rules.gameState.PlayerData.CompletedMissions_02.ToList();
                // Drops the newest entry; for example, five completed missions leave four here.
                _completedMissionsExceptLast.RemoveAt(_completedMissionsExceptLast.Count - 1);
                Env.staticData.MapChangesShowed = true;
            }
            else
            {
                _lastCompletedMissiondID = null;
            }

            Populate();

            this.ChapterSelectionPanel.Init(this.OnChapterSelected);

            Vector2 mapSize;
            // The clip region's z and w components give the width and height passed to the map.
            Vector4 scrollClipRegion = ScrollView.panel.baseClipRegion;
            mapSize = new Vector2(scrollClipRegion.z, ScrollView.panel.baseClipRegion.w);

            CampaignMap.Init(mapSize);

            StartCoroutine(MapReorganizationCoroutine());

            GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
            GameMessenger.Get<MessageBodySkinAdded>().Subscribe(this);
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
        }

        /// <summary>
        /// Clears per-activation state. The static dictionary, the static mission id and
        /// LastTimeSidePanelWasShown are kept, and the plate map is cleared in OnActivate instead.
        /// </summary>
        protected override void OnDeactivate()
        {
            this.CampaignMap.OnDeactivate();

            this._missionsToHide.Clear();
            this._missionsToShow.Clear();

            this._mapScrollDisablers.Clear();

            this._lastCompletedMission = null;
            this._selectedChapter = null;
            this._currentChapter = null;
            this._selectedPlate = null;
            this._focusedPlate = null;
            this._autoScroll = false;
            this._autoScrollBlocksScroll = false;
            this._currentSidePanel = null;

            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Without a selected chapter this returns "PVECampaignScreen". Otherwise it returns
        /// "PVEregion" plus the episode id plus the side panel's type name with the namespace and
        /// base name removed; an episode 3 timer panel gives "PVEregion3Timer". It feeds the
        /// navigation analytics calls.
        /// </summary>
        public override string GetScreenName()
        {
            return _selectedChapter == null ? "PVECampaignScreen" : "PVEregion" + (_selectedChapter == null ? _currentChapter.episode_id : _selectedChapter.episode_id) + ((_currentSidePanel != null) ? _currentSidePanel.GetType().ToString().Replace("Zenmetor.ContractKiller3.CampaignScreenSidePanel", string.Empty) : string.Empty);
        }

        protected void SetSelection(MissionNodePlate plate)
        {
            SetSelection(plate, true);
        }

        /// <summary>
        /// The plate's chapter is selected first, then the selector target (hidden when
        /// showSelector is false) and a scroll-blocking focus are set. The selector drops to
        /// compact mode before the base selection runs.
        /// </summary>
        protected void SetSelection(MissionNodePlate plate, bool showSelector)
        {
            SelectChapterWithPlate(plate);
            this.CampaignSelection.SetTarget(showSelector ? plate : null);
            this.SetFocusedPlate(plate, true);

            this.CampaignSelection.ToggleFullMode(false);

            base.SetSelection(plate);
        }

        /// <summary>
        /// Left empty, so a base refresh of plate states changes nothing here.
        /// </summary>
        protected override void UpdatePlates()
        {
        }

        /// <summary>
        /// Clicks are ignored while reorganizing, on the plate whose panel is already open, and on
        /// non-selectable or locked plates. The cast holds because every plate comes from
        /// CreateMissionPlate.
        /// </summary>
        public override void OnPlateClicked(TreeNodePlate plate)
        {
            if (!this._canBeControlled)
            {
                return;
            }

            if (_currentSidePanel != null && plate == _selectedPlate)
            {
                return;
            }

            if (!(plate as MissionNodePlate).CanBeSelected)
            {
                return;
            }

            if (plate.State == TreeNodePlateState.LOCKED)
            {
                return;
            }

            base.OnPlateClicked(plate);

            ShowSidePanelForSelectedPlate();
        }

        public override void OnPlatePressed(TreeNodePlate plate, bool pressed)
        {
            base.OnPlatePressed(plate, pressed);
            // A pressed plate shrinks the selector to 85% of its size; release restores full size.
            this.CampaignSelection.SetTargetScale(pressed ? 0.85f : 1.0f);
        }

        protected override List<TreeNodeRef> GetRefs()
        {
            return _allMissions.Cast<TreeNodeRef>().ToList();
        }

        /// <summary>
        /// Always false; plate state is not taken from these base lookups, and CreatePlate sets
        /// plates AVAILABLE.
        /// </summary>
        protected override bool IsRefEarned(string id)
        {
            return false;
        }

        protected override bool IsRefLocked(string id)
        {
            return false;
        }

        /// <summary>
        /// Saves the selected mission id in the static field for the next activation, and records
        /// the plate as the chapter's last choice.
        /// </summary>
        protected override void OnSelectionChanged(TreeNodePlate selectedPlate)
        {
            this._selectedPlate = selectedPlate as MissionNodePlate;

            if (_selectedPlate != null && _selectedPlate.CurrentMission != null)
            {
                _lastSelectedMissionId = _selectedPlate.CurrentMission.id;
            }

            if (_selectedChapter != null && _selectedPlate != null)
            {
                _lastSelectedPlateInChapter[_selectedChapter] = _selectedPlate;
            }
        }

#endregion

#region screen stuff

        /// <summary>
        /// Ignored while blocked or while the chapter overlay shows. The first press opens the side
        /// panel; a later press forwards to it.
        /// </summary>
        public void OnPlayButton()
        {
            if (!this._canBeControlled)
            {
                return;
            }

            if (this.ChapterInfoOverlayPlate.IsActive())
            {
                return;
            }

            if (this._currentSidePanel == null)
            {
                this.ShowSidePanelForSelectedPlate();
            }
            else
            {
                _currentSidePanel.OnPlayButton();
            }
        }

        /// <summary>
        /// Only x and y of the location are used, so z is zero.
        /// </summary>
        protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef)
        {
            MissionRef mRef = nodeRef as MissionRef;
            return new Vector2(mRef.location_ref.x, mRef.location_ref.y);
        }

        /// <summary>
        /// MCC_Init and MCC_Release bracket the base pass because CreatePlate calls
        /// MCC_IsMissionShown once per mission.
        /// </summary>
        protected override void Populate()
        {
            Env.play.MCC_Init();
            base.Populate();
            Env.play.MCC_Release();
        }

        /// <summary>
        /// Chapter to location to plate. Missions that share a location in a chapter share one
        /// plate.
        /// </summary>
        private Dictionary<ChapterRef, Dictionary<LocationRef, MissionNodePlate>> _platesMap = new Dictionary<ChapterRef, Dictionary<LocationRef, MissionNodePlate>>();

        /// <summary>
        /// Compares the mission's visibility now with its visibility before the last completion;
        /// when there was no fresh completion the two are equal. A mission hidden in both states
        /// gets no plate. Returns the plate only on first creation, so a shared plate is handed
        /// back once.
        /// </summary>
        protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
        {
            MissionRef currentMissionRef = nodeRef as MissionRef;

            bool isCurrentMissionShown = Env.play.MCC_IsMissionShown(currentMissionRef, false);
            bool isCurrentMissionShownInPreviousState = String.IsNullOrEmpty(_lastCompletedMissiondID)
                ? isCurrentMissionShown
                : Env.play.MCC_IsMissionShown(currentMissionRef, true);

            if (!isCurrentMissionShown)
            {
                if (!isCurrentMissionShownInPreviousState)
                {
                    return null;
                }
            }

            bool justCreated = false;

            MissionNodePlate plate = GetPlate(currentMissionRef);

            if (plate == null)
            {
                plate = this.CreateMissionPlate();

                plate.SetMarkerRestrictionWidget(this.ArrowRestrictionZone);
                plate.Chapter = currentMissionRef.chapter_ref;
                plate.SetState(TreeNodePlateState.AVAILABLE);
                plate.transform.localPosition = this.GetNodeCoords(currentMissionRef);

                AddPlate(currentMissionRef.chapter_ref, currentMissionRef.location_ref, plate);

                justCreated = true;

            }

            // Newly visible: queued for the coroutine, which adds the mission and plays the appear
            // animation, so the plate stays without it until then.
            if (!isCurrentMissionShownInPreviousState && isCurrentMissionShown)
            {
                _missionsToShow.Add(currentMissionRef);

            }
            else if (nodeRef.id == _lastCompletedMissiondID)
            {
                _lastCompletedMission = currentMissionRef;

                plate.AddMission(currentMissionRef);

            }
            else if (isCurrentMissionShownInPreviousState && isCurrentMissionShown == false)
            {
                _missionsToHide.Add(currentMissionRef);
                plate.AddMission(currentMissionRef);
            }
            else
            {
                plate.AddMission(currentMissionRef);
            }

            // One PVP mission marks the whole plate as PVP, and opening it switches to the PVP
            // landing screen.
            if (currentMissionRef.mission_type == MissionType.pvp)
            {
                plate.IsPVP = true;
            }

            return justCreated ? plate : null;
        }

        /// <summary>
        /// The new plate is parented under the nodes root, initialised with this screen, and added
        /// to _plates so icon refreshes and fallback selection see it.
        /// </summary>
        private MissionNodePlate CreateMissionPlate()
        {
            var plate = MissionNodePlate.Create();
            Utils.PlaceUnder(plate.gameObject, this.NodesParent);
            plate.Init(this, null);
            this._plates.Add(plate);
            return plate;
        }

        protected override void DestroyPlate(TreeNodePlate plate)
        {
            plate.Remove();
        }

        /// <summary>
        /// Equipping one of the endless-mode unlock skins rebuilds the side panel for the selected
        /// plate.
        /// </summary>
        public void OnItemEquipped(string itemId)
        {
            if (Env.play.rules.GetEndlessModeRules().consts.unlockSkins.Contains(itemId))
            {
                this.ShowSidePanelForSelectedPlate();
            }
        }

        /// <summary>
        /// Only when the open panel is the endless-mode one waiting for an item; rebuilding it lets
        /// ShowEndlessModePanel pick a new type.
        /// </summary>
        public void OnBodySkinAdded(string itemId)
        {
            if (String.IsNullOrEmpty(itemId) || !Env.play.rules.GetEndlessModeRules().consts.unlockSkins.Contains(itemId))
            {
                return;
            }

            CampaignScreenSidePanelEndlessMode panel = this._currentSidePanel as CampaignScreenSidePanelEndlessMode;
            if (panel == null)
            {
                return;
            }

            if (panel.type != CampaignScreenSidePanelEndlessMode.Type.NEED_ITEM)
            {
                return;
            }
            
            this.ShowSidePanelForSelectedPlate();
        }

        /// <summary>
        /// Re-initialises the overlay, intel plate and map only on a real chapter change. Plate
        /// visibility is reapplied on every call, and only the selected chapter's plates show, none
        /// while the overlay is active.
        /// </summary>
        private void OnChapterSelected(ChapterRef selectedChapter)
        {
            bool isNewChapter = this._selectedChapter != selectedChapter;
            this._selectedChapter = selectedChapter;

            if (isNewChapter)
            {
                // Refresh is passed as a callback; it clears the stored chapter so this method
                // runs the new-chapter path again.
                this.ChapterInfoOverlayPlate.Init(this._selectedChapter, this.Refresh);
                if (this.ChapterInfoOverlayPlate.IsActive() == true)
                {
                    this.IntelPlate.Hide();
                    this.CampaignSelection.SetTarget(null);
                    this._selectedPlate = null;
                    if (ScreensManager.Instance != null)
                    {
                        ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
                    }
                    DefaultBackground.gameObject.SetActive(true);
                    this.CampaignMap.DestroyMap();
                }
                else
                {
                    this.IntelPlate.Init(this._selectedChapter, _lastCompletedMission, _completedMissionsExceptLast);
                    if (ScreensManager.Instance != null)
                    {
                        ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
                    }
                    DefaultBackground.gameObject.SetActive(false);
                    this.CampaignMap.OnChapterSelected(selectedChapter);
                }

                bool analytics = _selectedChapter != null;
                if (analytics)
                {
                    Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
                }
            }

            bool overlayPlateIsActive = ChapterInfoOverlayPlate.IsActive();

            foreach (var chapter in _platesMap.Keys)
            {
                bool chapterIsCurrent = chapter == selectedChapter && overlayPlateIsActive == false;
                foreach (var plate in _platesMap[chapter].Values)
                {
                    plate.SetShown(chapterIsCurrent);
                }
            }

            this._chapterChangedCheckSelection = !overlayPlateIsActive;
        }

        /// <summary>
        /// A press cancels an auto-scroll that does not block scrolling; a release closes the side
        /// panel.
        /// </summary>
        void OnMapPress(bool press)
        {
            if (!this._canBeControlled)
            {
                return;
            }

            if (press && this._autoScroll && !this._autoScrollBlocksScroll)
            {
                this.ToggleAutoScroll(false);
            }

            if (!press)
            {
                HideCurrentSidePanel();
            }
        }

        /// <summary>
        /// Skipped during reorganization. Otherwise it closes the side panel and refreshes every
        /// plate's icon.
        /// </summary>
        public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upgrade)
        {
            if (isActivated && !IsReorganizing)
            {
                HideCurrentSidePanel();
                _plates.ForEach(
                    p =>
                    {
                        (p as MissionNodePlate).UpdateIcon();
                    }
                );
            }
        }

        /// <summary>
        /// Sequence: pick the chapter, speed up damping, block input, play the completion, then
        /// each hide, then each show, select a plate, wait for scrolling and the panel to settle,
        /// then restore control and fire popups.
        /// </summary>
        private IEnumerator MapReorganizationCoroutine()
        {
            IsReorganizing = true;

            // Copied first because the selections made below overwrite the static id through
            // OnSelectionChanged.
            var lastSelectedMissionId = _lastSelectedMissionId;

            // Uses the last completed mission's chapter when there is one, else the first visible
            // chapter not yet completed.
            _currentChapter = (_lastCompletedMission == null || _lastCompletedMission.chapter_ref == null)
                ? GetCurrentChapter()
                : _lastCompletedMission.chapter_ref;

            ChapterSelectionPanel.Select(_currentChapter);

            float selectionDampingBefore = this.CampaignSelection.Damping;
            float autoScrollDampingBefore = this.AutoScrollDamping;

            // Raised by 60% for the reorganization, for example 5 becomes 8, and restored at the
            // end.
            this.CampaignSelection.Damping *= 1.6f;
            this.AutoScrollDamping *= 1.6f;

            this.ToggleMapCanBeControlled(false);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            if (_lastCompletedMission != null)
            {
                MissionNodePlate plate = GetPlate(_lastCompletedMission);
                // Selecting without the selector starts an auto-scroll toward the plate; the loop
                // waits until it arrives.
                SetSelection(plate, false);
                while (this._autoScroll)
                    yield return new WaitForEndOfFrame();

                plate.PlayCompletion();

                IntelPlate.TryPlayAnimation(plate);

                // The highlighter is used only when the intel plate actually started an animation.
                var showHighlight = IntelPlate.IsAnimating();
                if (showHighlight)
                {
                    this.ToggleHighlighter(true);
                }

                while (plate.IsAnimating() || IntelPlate.IsAnimating())
                    yield return new WaitForEndOfFrame();

                if (showHighlight)
                {
                    this.ToggleHighlighter(false);
                }

                plate.RemoveMission(_lastCompletedMission);
                _lastCompletedMission = null;
            }

            yield return new WaitForEndOfFrame();

            // Each hidden mission's plate is selected and its chapter shown. The loop waits for
            // the scroll unless the plate is not shown, then plays the disappear animation and
            // removes the mission.
            foreach (MissionRef mission in _missionsToHide)
            {
                MissionNodePlate plate = GetPlate(mission);
                SetSelection(plate, false);
                SelectChapter(mission.chapter_ref);

                while (this._autoScroll && plate.IsShown)
                    yield return new WaitForEndOfFrame();

                plate.PlayDisappear();

                while (plate.IsAnimating())
                    yield return new WaitForEndOfFrame();

                plate.RemoveMission(mission);
            }

            yield return new WaitForEndOfFrame();

            // The mission is added to its plate just before the appear animation, since
            // CreatePlate left it off.
            foreach (MissionRef mission in _missionsToShow)
            {
                MissionNodePlate plate = GetPlate(mission);
                SetSelection(plate, false);
                SelectChapter(mission.chapter_ref);

                while (this._autoScroll && plate.IsShown)
                    yield return new WaitForEndOfFrame();

                plate.AddMission(mission);
                plate.PlayAppear();

                if (plate.IsKeyMission)
                {
                    ToggleHighlighter(true);
                }

                while (plate.IsAnimating())
                    yield return new WaitForEndOfFrame();

                if (plate.IsKeyMission)
                {
                    ToggleHighlighter(false);
                }
            }

            yield return new WaitForEndOfFrame();


            MissionNodePlate plateToSelect = null;

            // An explicit request wins, and setting the flag makes the side panel open below.
            if (_selectAfterReaorganization != null)
            {
                LastTimeSidePanelWasShown = true;
                plateToSelect = GetPlate(_selectAfterReaorganization);
                _selectAfterReaorganization = null;
            }
            else
            {
                MissionNodePlate recommendedPlateInCurrentChapter = null;

                // Every chapter's recommended plate is marked, and the current chapter's plate is
                // remembered as a fallback.
                foreach (var chapter in _platesMap.Keys)
                {
                    MissionNodePlate recommendedPlate = FindRecommendedMissionPlate(chapter);

                    if (recommendedPlate != null)
                    {
                        recommendedPlate.SetRecommended();

                        if (chapter == _currentChapter)
                        {
                            recommendedPlateInCurrentChapter = recommendedPlate;
                        }
                    }
                }


                // Fallback order: the last selected mission; the current chapter's recommended
                // plate if there is none or a fresh completion occurred; then the first unlocked
                // plate in creation order.
                plateToSelect = GetPlate(lastSelectedMissionId);

                if (plateToSelect == null || !string.IsNullOrEmpty(_lastCompletedMissiondID))
                {
                    plateToSelect = recommendedPlateInCurrentChapter;
                }

                if (plateToSelect == null || plateToSelect.State == TreeNodePlateState.LOCKED)
                {
                    plateToSelect = _plates.Find(p => p.State != TreeNodePlateState.LOCKED) as MissionNodePlate;
                }
            }

            SetSelection(plateToSelect);

            if (LastTimeSidePanelWasShown)
            {
                ShowSidePanelForSelectedPlate();
            }

            // Waits until the selector reaches its target and auto-scroll ends, then until any
            // side panel finishes animating.
            while (!CampaignSelection.IsTargetSelected || _autoScroll)
                yield return new WaitForEndOfFrame();

            while(_currentSidePanel != null && _currentSidePanel.IsAnimating())
                yield return new WaitForEndOfFrame();

            this.ToggleMapCanBeControlled(true);

            this.CampaignSelection.Damping = selectionDampingBefore;
            this.AutoScrollDamping = autoScrollDampingBefore;

            // These popups are tried while IsReorganizing is still true, so Init calls made during
            // them are deferred; the next group runs after the flag clears.
            Env.clan.TryToShowClanSeasonStart();
            Env.clan.TryToShowClanWarTrophiesReward();
            Env.rateMe.TryToShow();
            Env.play.TryToShowOneTimeOffer();
            Env.offers.TryShowLimitedTimeOfferPopup();
            Env.play.TryToShowCVAOffer();
            Env.play.TryToShowPVPEventRewardDialogs();
            Env.play.TryToShowClanWarsRewardDialog();
            Env.notifications.TryShowEnableAnyNotificationsPopup();
            Env.play.TryToShowStoryDialog(Env.play.GetLastCompletedMissionId(), StoryDialogPlacement.AfterMission);

            IsReorganizing = false;

            Env.events.TryShowNewVIPEventPopup();
            Env.play.TryToShowPresentationEarlyUnlockPopup();
            Env.play.TryToShowSDExplanationDialog();
            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            // Cleared before invoking, so the stored action runs once.
            var delayedInitAction = _delayedInitAction;
            _delayedInitAction = null;
            LangUtils.InvokeEvent(delayedInitAction, this);
        }

        /// <summary>
        /// A null or empty id gives null without a reference lookup.
        /// </summary>
        private MissionNodePlate GetPlate(string missionId)
        {
            return !string.IsNullOrEmpty(missionId) ? this.GetPlate(Env.play.reference.Get<MissionRef>(missionId)) : null;
        }

        /// <summary>
        /// Returns null when the chapter or location has no plate.
        /// </summary>
        private MissionNodePlate GetPlate(MissionRef mission)
        {
            MissionNodePlate plate = null;

            Dictionary<LocationRef, MissionNodePlate> plates;
            if (this._platesMap.TryGetValue(mission.chapter_ref, out plates))
            {
                plates.TryGetValue(mission.location_ref, out plate);
            }

            return plate;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated location within a chapter; CreatePlate checks
        /// GetPlate first, so each location gets one plate.
        /// </summary>
        private void AddPlate(ChapterRef chapter, LocationRef location, MissionNodePlate plate)
        {
            Dictionary<LocationRef, MissionNodePlate> plates;
            if (!this._platesMap.TryGetValue(chapter, out plates))
            {
                plates = new Dictionary<LocationRef, MissionNodePlate>();
                this._platesMap.Add(chapter, plates);
            }

            plates.Add(location, plate);
        }

        /// <summary>
        /// The stored chapter is nulled so OnChapterSelected sees the same chapter as new and
        /// re-initialises everything.
        /// </summary>
        private void Refresh()
        {
            ChapterSelectionPanel.Refresh();
            ChapterRef selectedChapter = _selectedChapter;
            this._selectedChapter = null;
            OnChapterSelected(selectedChapter);
        }

        void ToggleHighlighter(bool highlighterEnabled)
        {
            Highlighter.SetActive(highlighterEnabled);  
        }

        /// <summary>
        /// One switch drives the control flag, the input blocker and the screen's own scroll vote.
        /// </summary>
        void ToggleMapCanBeControlled(bool toggle)
        {
            this._canBeControlled = toggle;
            this.Blocker.gameObject.SetActive(!toggle);
            this.ToggleMapScroll(toggle);
        }

        private void ToggleMapScroll(bool scrollEnabled)
        {
            this.ToggleMapScroll(scrollEnabled, this);
        }

        /// <summary>
        /// Scrolling is on only when no commander objects and control is allowed. If the screen and
        /// a side panel both disable it, enabling it for the panel alone keeps it off. Nothing is
        /// touched unless the effective state changes. On enabling, momentum is zeroed, a press and
        /// release are sent to the scroll view, and the spring is turned off.
        /// </summary>
        public void ToggleMapScroll(bool scrollEnabled, UnityEngine.Object commander)
        {
            bool wasEnabled = ScrollView.enabled;

            if (scrollEnabled)
            {
                this._mapScrollDisablers.Remove(commander);
            }
            else
            {
                this._mapScrollDisablers.Add(commander);
            }

            bool map_scroll_enabled = this._mapScrollDisablers.Count == 0 && this._canBeControlled;
            if (wasEnabled == map_scroll_enabled)
            {
                return;
            }

            ScrollView.enabled = map_scroll_enabled;
            ScrollView.currentMomentum = Vector3.zero;

            if (map_scroll_enabled)
            {
                ScrollView.Press(true);
                ScrollView.Press(false);
            }

            ScrollView.DisableSpring();
        }

        /// <summary>
        /// Picks the plate whose current mission has the lowest order number and skips orders of
        /// -1. On a tie the first plate found is kept.
        /// </summary>
        private MissionNodePlate FindRecommendedMissionPlate(ChapterRef chapter)
        {
            MissionNodePlate recommendedMissionPlate = null;

            foreach (var plate in _platesMap[chapter].Values)
            {
                MissionRef mission = plate.CurrentMission;

                if (mission == null) continue;

                int order = GetPlateMissionOrder(plate);

                if (order == -1)
                {
                    continue;
                }

                if (recommendedMissionPlate == null || order < GetPlateMissionOrder(recommendedMissionPlate))
                {
                    recommendedMissionPlate = plate;
                }
            }

            return recommendedMissionPlate;
        }

        /// <summary>
        /// Visible chapters are sorted by order. The first one not completed is returned; when all
        /// are completed, the last one.
        /// </summary>
        private ChapterRef GetCurrentChapter()
        {
            var visibleChapters = Env.play.reference.GetAll<ChapterRef>().
                OrderBy(c => c.order).
                Where(c => !c.Get_hidden());
            return visibleChapters.FirstOrDefault(c => !Env.play.IsChapterCompleted(c)) ?? visibleChapters.Last();
        }

        private int GetPlateMissionOrder(MissionNodePlate plate)
        {
            return plate.CurrentMission.order_number;
        }

        /// <summary>
        /// A null plate selects a null chapter.
        /// </summary>
        private void SelectChapterWithPlate(TreeNodePlate plate)
        {
            MissionRef mission = plate != null ? (plate as MissionNodePlate).CurrentMission : null;
            SelectChapter(mission == null ? null : mission.chapter_ref);
        }

        /// <summary>
        /// Runs only when the selection is outside the selected chapter. The remembered plate wins
        /// if it is shown and selectable. Otherwise the first shown, selectable plate in dictionary
        /// order is used. SetSelection is called only if the choice differs.
        /// </summary>
        private void CheckSelection()
        {
            if (_selectedPlate == null || _selectedPlate.Chapter != _selectedChapter)
            {
                MissionNodePlate lastSelectedPlateForChapter;
                _lastSelectedPlateInChapter.TryGetValue(this._selectedChapter, out lastSelectedPlateForChapter);

                Dictionary<LocationRef, MissionNodePlate> platesInChapter;
                _platesMap.TryGetValue(this._selectedChapter, out platesInChapter);

                MissionNodePlate plateToSelect = null;
                if (platesInChapter != null)
                {
                    foreach (var plate in platesInChapter.Values)
                    {
                        if (!plate.IsShown || !plate.CanBeSelected)
                        {
                            continue;
                        }

                        if (lastSelectedPlateForChapter == plate || plateToSelect == null)
                        {
                            plateToSelect = plate;
                        }
                    }
                }

                if (_selectedPlate != plateToSelect)
                {
                    SetSelection(plateToSelect);
                }
            }
        }

        /// <summary>
        /// Runs after Update, so each frame's scroll step uses the positions settled that frame.
        /// </summary>
        private void LateUpdate()
        {
            if (this._autoScroll)
            {
                this.AutoScrollToFocusedMission();
            }
        }

        private void ToggleAutoScroll(bool scrollEnabled)
        {
            this.ToggleAutoScroll(scrollEnabled, true);
        }

        /// <summary>
        /// blockMapScroll is stored only when enabling; disabling always hands the screen's scroll
        /// vote back.
        /// </summary>
        private void ToggleAutoScroll(bool scrollEnabled, bool blockMapScroll)
        {
            this._autoScroll = scrollEnabled;
            if (scrollEnabled)
            {
                this._autoScrollBlocksScroll = blockMapScroll;
            }

            if (this._autoScroll)
            {
                this.ToggleMapScroll(!this._autoScrollBlocksScroll);
            }
            else
            {
                this.ToggleMapScroll(true);
            }
            
        }

        public void SelectMissionAfterReorganization(MissionRef mRef)
        {
            _selectAfterReaorganization = mRef;
        }

        /// <summary>
        /// The focus shift is computed from the panel state at call time, so focusing before or
        /// after opening a panel gives different offsets.
        /// </summary>
        public void SetFocusedPlate(MissionNodePlate plate, bool blockScroll)
        {
            this._focusedPlate = plate;
            this.ToggleAutoScroll(true, blockScroll);
            _autoScrollFocusShift = _currentSidePanel == null ? new Vector3(0f, -80f, 0f) : new Vector3(-_currentSidePanel.GetSize().x / 2f, 0f, 0f);
        }

        public void SelectChapter(ChapterRef chapter)
        {
            this.SelectChapter(chapter, false);
        }

        public void SelectChapter(ChapterRef chapter, bool needHideSidePanel)
        {
            if (needHideSidePanel)
            {
                this.HideCurrentSidePanel();
            }
            this.ChapterSelectionPanel.Select(chapter);
        }

        /// <summary>
        /// The target is the plate's negated position plus the shift, clamped to half the
        /// bounds-minus-view size and scaled by MapSpeed. For example, a bounds width of 2000, a
        /// view of 1000 and a speed of 1 allow x in ±500. The current offset is subtracted and one
        /// spring step is taken. Scrolling stops once under 0.5 units remain.
        /// </summary>
        private void AutoScrollToFocusedMission()
        {
            if (this._focusedPlate == null)
            {
                this.ToggleAutoScroll(false);
                return;
            }

            Vector3 scrollTargetPosition = -this._focusedPlate.transform.localPosition + this._autoScrollFocusShift;
            // The first BoxCollider under the scroll view, inactive ones included, is taken as the
            // scroll bounds.
            var scrollBounds = ScrollView.GetComponentsInChildren<BoxCollider>(true)[0];
            var panel = ScrollView.GetComponent<UIPanel>();
            var xRestriction = (scrollBounds.size.x - panel.GetViewSize().x) * 0.5f * this.CampaignMap.MapSpeed;
            var topYRestriction = ((scrollBounds.size.y - panel.GetViewSize().y) * 0.5f - panel.topAnchor.relative) * this.CampaignMap.MapSpeed;
            var bottomYRestriction = ((scrollBounds.size.y - panel.GetViewSize().y) * 0.5f - panel.bottomAnchor.relative) * this.CampaignMap.MapSpeed;

            scrollTargetPosition.x = Mathf.Clamp(scrollTargetPosition.x, -xRestriction, xRestriction);
            scrollTargetPosition.y = Mathf.Clamp(scrollTargetPosition.y, -topYRestriction, bottomYRestriction);

            var mapObjectLocalPosition = ScrollView.transform.localPosition;

            scrollTargetPosition -= mapObjectLocalPosition * this.CampaignMap.MapSpeed;

            var scrollLength = scrollTargetPosition.magnitude;

            scrollTargetPosition = NGUIMath.SpringLerp(Vector3.zero, scrollTargetPosition, this.AutoScrollDamping, RealTime.deltaTime);
            ScrollView.MoveRelative(scrollTargetPosition);

            if (scrollLength < 0.5f)
            {
                this.ToggleAutoScroll(false);
            }
        }

        /// <summary>
        /// Does nothing while the overlay shows or when nothing is selected. A PVP plate leaves for
        /// the PVP landing screen; any other plate opens its panel, focuses it with scrolling
        /// blocked and resets the map scale.
        /// </summary>
        public void ShowSidePanelForSelectedPlate()
        {
            if (this.ChapterInfoOverlayPlate.IsActive())
            {
                return;
            }

            if (_selectedPlate != null)
            {
                MissionRef mission = _selectedPlate.CurrentMission;
                Debug.Log("Mission:" + mission.id);
                
                if (_selectedPlate.IsPVP)
                {
                    ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
                    return;
                }
                else
                {
                    ShowSidePanelForMission(mission);
                    this.CampaignSelection.SetTarget(_selectedPlate);
                    this.SetFocusedPlate(_selectedPlate, true);
                    this.CampaignSelection.ToggleFullMode(true);
                    CampaignMap.ResetScale();
                }
            }
        }

        private void ShowSidePanelForMission(MissionRef mission)
        {
            this.ShowSidePanelForMission(mission, false);
        }

        /// <summary>
        /// Priority: endless mode, then unmet requirements, then a timer lock, then the briefing.
        /// The cheat flag reaches only the briefing.
        /// </summary>
        public void ShowSidePanelForMission(MissionRef mission, bool cheat)
        {
            if (mission.mission_type == MissionType.endless)
            {
                this.ShowEndlessModePanel(mission);
            }
            else if (!Env.play.rules.IsMissionRequirementsMet(mission.id))
            {
                this.ShowLockedPanel(mission);
            }
            else if (Env.play.rules.IsMissionLockedByTimer(mission.id, Env.serverTime.UtcNow))
            {
                this.ShowTimerPanel(mission);
            }
            else
            {
                this.ShowBriefingPanel(mission, cheat);
            }
        }

        private void ShowTimerPanel(MissionRef mission)
        {
            this.ShowSidePanel<CampaignScreenSidePanelTimer>(mission, () =>
            {
                return CampaignScreenSidePanelTimer.Create(this);
            });
        }

        private void ShowBriefingPanel(MissionRef mission, bool cheat)
        {
            this.ShowSidePanel<CampaignScreenSidePanel>(mission, cheat, () =>
            {
                return CampaignScreenSidePanelBriefing.Create(this);
            });
        }

        /// <summary>
        /// Starts at READY_TO_PLAY. If the mode is not available now, it is OPEN_SOON when the
        /// player owns an unlock skin and NEED_ITEM otherwise. If it is available but cannot be
        /// played now, it is WAIT_FOR_COOLDOWN.
        /// </summary>
        private void ShowEndlessModePanel(MissionRef mission)
        {
            CampaignScreenSidePanelEndlessMode.Type type = CampaignScreenSidePanelEndlessMode.Type.READY_TO_PLAY;

            if (!Env.play.rules.GetEndlessModeRules().IsModeAvailable(Env.serverTime.UtcNow))
            {
                type = Env.play.rules.gameState.Inventory.HasAnyOfBodySkins(Env.play.rules.GetEndlessModeRules().consts.unlockSkins)
                    ? CampaignScreenSidePanelEndlessMode.Type.OPEN_SOON
                    : CampaignScreenSidePanelEndlessMode.Type.NEED_ITEM;
            }
            else if (!Env.play.rules.GetEndlessModeRules().CanPlayNow(Env.serverTime.UtcNow))
            {
                type = CampaignScreenSidePanelEndlessMode.Type.WAIT_FOR_COOLDOWN;
            }

            this.ShowSidePanel<CampaignScreenSidePanelEndlessMode>(mission, () =>
            {
                return CampaignScreenSidePanelEndlessMode.Create(this, type);
            });
        }

        private void ShowLockedPanel(MissionRef mission)
        {
            this.ShowSidePanel<CampaignScreenSidePanelWeaponLock>(mission, () =>
            {
                return CampaignScreenSidePanelWeaponLock.Create(this);
            });
        }

        private T ShowSidePanel<T>(MissionRef mission, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
        {
            return this.ShowSidePanel<T>(mission, false, creationAction);
        }

        /// <summary>
        /// Replacing an open panel delays the new one's show by 0.4 seconds and drops the old
        /// panel's scroll vote. The chapter and intel plates are hidden, the back action is set to
        /// close the panel, and the new panel registers its own scroll vote before Init and Show.
        /// </summary>
        private T ShowSidePanel<T>(MissionRef mission, bool cheat, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
        {
            var correctionDelay = (this._currentSidePanel != null) ? 0.4f : 0.0f;

            if (this._currentSidePanel != null)
            {
                this._currentSidePanel.Hide();
                this.ToggleMapScroll(true, this._currentSidePanel);
                this._currentSidePanel = null;
                Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
            }
            this.ChapterSelectionPanel.Hide();
            this.IntelPlate.Hide();

            if (ScreensManager.Instance != null)
            {
                ScreensManager.Instance.TopBoard.SetBackAction(this.HideCurrentSidePanel);
            }
            var uiElement = creationAction() as T;
            this._currentSidePanel = uiElement;
            this.ToggleMapScroll(false, this._currentSidePanel);
            uiElement.Init(mission, cheat);
            uiElement.Show(correctionDelay);
            LastTimeSidePanelWasShown = true;
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Send(_currentSidePanel);
            Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
            return uiElement;
        }

        /// <summary>
        /// Always clears the back action and the flag. With a panel open, it also restores the
        /// chapter and intel plates, removes the panel's scroll vote, sends the hidden message and
        /// refocuses the selected plate without blocking manual scrolling.
        /// </summary>
        public void HideCurrentSidePanel()
        {
            if (ScreensManager.Instance != null)
            {
                ScreensManager.Instance.TopBoard.SetBackAction(null);
            }

            if (this._currentSidePanel != null)
            {
                this.ChapterSelectionPanel.Show();
                this.IntelPlate.Show();
                this.ToggleMapScroll(true, this._currentSidePanel);
                this._currentSidePanel.Hide();
                this._currentSidePanel = null;
                GameMessenger.Get<MessageBriefingSidePanelHided>().Send();

                if (this._selectedPlate != null)
                {
                    this.CampaignSelection.SetTarget(this._selectedPlate);
                    this.SetFocusedPlate(this._selectedPlate, false);
                    this.CampaignSelection.ToggleFullMode(false);
                }

                Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
            }
            LastTimeSidePanelWasShown = false;
        }
#endregion
    }
}
