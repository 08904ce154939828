/*
 * Runs a map plate that stacks one or more missions and shows the one with the lowest order_number
 * as its current mission, with an icon, stack counter, distance badge, key-mission banner and
 * reset timer. AddMission and RemoveMission both go through UpdateState, which picks the current
 * mission, rebuilds the icon only when it changes, and refreshes visibility. The GameObject is
 * active only while it is shown, not hidden, and holds at least one mission. Each LateUpdate
 * places an edge marker that points at the plate when the plate is off-screen, and the timer
 * refreshes when the throttle allows. Awake must run before Clear so the panel defaults it
 * restores are captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Diagnostics;
using Zenmetor.Localization;
using Zenmetor.Localization.Internal;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	/// <summary>
	/// A tree node plate whose Appear, Disappear and Completion entry points play a full
	/// scale-and-fade animation for a single mission, or a counter change when missions are
	/// stacked.
	/// </summary>
	public class MissionNodePlate : TreeNodePlate {
		
		/// <summary>
		/// Holds the animation components currently added to this GameObject; Clear destroys each
		/// of them before emptying the list.
		/// </summary>
		private readonly Zenmetor.UIAnimation.UIAnimationList _animations = new Zenmetor.UIAnimation.UIAnimationList(4);
		
		/// <summary>
		/// Unordered and may hold duplicates; UpdateState picks the current mission by
		/// order_number, not by insertion order.
		/// </summary>
		private readonly List<MissionRef> _missions = new List<MissionRef>();
		
		public UnityEngine.Transform IconContainer;
		
		public UnityEngine.GameObject RecommendedLabel;
		
		public LabelLocalization TimerLabel;
		
		public UnityEngine.Transform StackIcon;
		
		public LabelLocalization StackLabel;
		
		public UnityEngine.Transform DistanceTypeIcon;
		
		public UIWidget DistanceTypeBG;
		
		public UnityEngine.GameObject LongDistanceIcon;
		
		public UnityEngine.GameObject ShortDistanceIcon;
		
		public UnityEngine.GameObject KeyBlock;
		
		public Zenmetor.UIAnimation.UIAnimationAutoPlay KeyBlockAnimations;
		
		public LabelLocalization KeyLabel;
		
		public UnityEngine.Transform KeyIconOffset;
		
		/// <summary>
		/// Created once on the first Init and reused after that; it is parented to the screen
		/// rather than the plate, so OnDestroy removes it explicitly.
		/// </summary>
		private UnityEngine.GameObject _marker;
		
		/// <summary>
		/// Must be set before the marker first turns on, because RecalculatePaddings reads this
		/// widget's position and sides.
		/// </summary>
		private UIWidget _markerRestrictionWidget;
		
		private DoRarely _timerDoRarely = new DoRarely();
		
		/// <summary>
		/// Filled from the collider bounds in Start. PlateIsVisible offsets the position by this
		/// value on both sides, so the tested box is twice the bounds.
		/// </summary>
		private UnityEngine.Vector3 _nodeSize;
		
		/// <summary>
		/// Viewport fractions cut from the bottom and top edges by the restriction widget; the
		/// visibility test and marker clamping use them.
		/// </summary>
		private float _paddingTop;
		
		private float _paddingBottom;
		
		/// <summary>
		/// Kept separate from IsShown: Hide and Show toggle this flag, SetShown toggles IsShown,
		/// and the plate is active only when both allow it.
		/// </summary>
		private bool _isHidden;
		
		private UIPanel _panel;
		
		/// <summary>
		/// Replaced in Awake by the panel's own alpha, depth and scale, and restored by Clear when
		/// the plate is reused.
		/// </summary>
		private float _defaultAlpha = 1.0f;
		
		private int _defaultDepth = 2;
		
		private UnityEngine.Vector3 _defaultScale = UnityEngine.Vector3.one;
		
		/// <summary>
		/// Recorded on every SetState. UpdateIcon sets the panel depth from it, so it stays 0 until
		/// SetState has run.
		/// </summary>
		private int _panelDefaultDepth;
		
		private PVECampaignScreen _campaignScreen;
		
		public bool IsPVP
		{
			get;
			set;
		}
		
		public bool CanBeSelected
		{
			get { return CurrentMission != null; }
		}
		
		public bool IsShown
		{
			get;
			private set;
		}
		
		public bool IsKeyMission
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Instantiates the plate prefab through UIElement, which Init then fills.
		/// </summary>
		public static MissionNodePlate Create()
		{
			return UIElement.Create<MissionNodePlate>("GUI/Menu/Prefabs/MissionNodePlate");
		}

		/// <summary>
		/// Clear runs first so the missions and animations of a previous node do not carry over
		/// into the reused plate.
		/// </summary>
		public override void Init(TreeNodesScreen parent, TreeNodeRef nodeRef)
		{
			Clear();

			base.Init(parent, nodeRef);

			_campaignScreen = parent as PVECampaignScreen;

			RecommendedLabel.SetActive(false);
			KeyBlock.SetActive(false);

			if (_marker == null)
			{
				_marker = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/MissionNodeMarker");
			}

			// Placing the marker under the screen lets it stay where UpdateMarkerPosition puts it,
			// independent of the plate's transform.
			_marker.transform.parent = parent.transform;
			_marker.transform.localScale = Vector3.one;
			_marker.SetActive(false);
			
			// No missions have been added yet, so this leaves CurrentMission null and deactivates
			// the plate.
			UpdateState();
		}

		public override void SetState(TreeNodePlateState state)
		{
			State = state;
			// An active plate is fully opaque and any other state is drawn at 30% alpha.
			_panel.alpha = (State == TreeNodePlateState.Active) ? 1f : 0.3f;
			_panelDefaultDepth = _panel.depth;
		}

		public override void SetSelection(bool selected)
		{
			Selected = selected;

			// Tweens to 1.33 when selected and back to 1 otherwise, the same values currentScale
			// gives the animations.
			TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale).method = UITweener.Method.EaseInOut;

			if (Selection != null)
			{
				Selection.SetActive(Selected);
			}
		}

		public void SetRecommended()
		{
		}

		public void SetMarkerRestrictionWidget(UIWidget widget)
		{
			_markerRestrictionWidget = widget;
		}
		
		/// <summary>
		/// Requires Init to have received a PVECampaignScreen, because _campaignScreen is read here
		/// and in UpdateTimer.
		/// </summary>
		public void SetShown(bool shown)
		{
			var wasShown = IsShown;
			
			IsShown = shown;
			RefreshVisibility();

			// The entry animation plays only on a false-to-true change and is skipped while the
			// campaign screen reorganizes.
			if (IsShown && !wasShown && !_campaignScreen.IsReorganizing)
			{
				PlayShow();
			}

			// Hiding deactivates the plate, which stops LateUpdate, so the marker has to be turned
			// off here or it would stay on screen.
			if (!IsShown)
			{
				UpdateMarker();
			}
		}

		public void AddMission(MissionRef mission)
		{
			_missions.Add(mission);
			
			UpdateState();
		}
		
		public void RemoveMission(MissionRef mission)
		{
			_missions.Remove(mission);
			
			UpdateState();
		}
		
		public bool HasMission(MissionRef mission)
		{
			return _missions.Contains(mission);
		}
		
		public IEnumerable<MissionRef> Missions
		{
			get { return _missions; }
		}

		public MissionRef CurrentMission { get; private set; }
		public ChapterRef Chapter { get; set; }

		/// <summary>
		/// Destroys animation components, restores the panel alpha, depth and scale captured in
		/// Awake, and drops every mission.
		/// </summary>
		public void Clear()
		{
			_isHidden = false;
			_missions.Clear();
			
			foreach (var animation in _animations)
			{
                UnityEngine.Object.Destroy(animation);
			}
			_animations.Clear();

			if (_panel != null)
			{
				_panel.alpha = _defaultAlpha;
				_panel.depth = _defaultDepth;
			}

			transform.localScale = _defaultScale;
		}
		
		public void Hide()
		{
			_isHidden = true;
			RefreshVisibility();
		}
		
		public void Show()
		{
			_isHidden = false;
			RefreshVisibility();
		}

		/// <summary>
		/// With more than one stacked mission the counter animates instead. For example, 3 missions
		/// show "2" and then "3", which treats the new mission as already counted. The map_icon
		/// sound plays on either path.
		/// </summary>
		public void PlayAppear()
		{	
			if (GetMissionsCount() > 1)
			{
				PlayCounterChange(-1, 0);
			}
			else
			{
				PlayAppearFull();
			}
			
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect("map_icon").Play();
		}
		
		private void PlayAppearFull()
		{
			_animations.Clear();
			
			Show();

            _animations.Add(gameObject.AddComponent< UIAnimationScaleAbsolute>().Setup(5f, currentScale, 0f, 0.35f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0f, 1f, 0f, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play());
			
			// The key banner shows only for a shown key mission, and it hides itself when the
			// longest of its animations ends.
			if (IsKeyMission && IsShown)
			{
				KeyBlock.SetActive(true);
				KeyBlockAnimations.collectedAnimations.GetLongest().onFinish = () => KeyBlock.SetActive(false);
				KeyBlockAnimations.Play();
			}
		}
		
		/// <summary>
		/// A stacked plate counts down instead. For example, 3 missions show "3" and then "2", so
		/// this runs before the mission is removed.
		/// </summary>
		public void PlayDisappear()
		{
			if (GetMissionsCount() > 1)
			{
				PlayCounterChange(0, -1);
			}
			else
			{
				PlayDisappearFull();
			}
		}
		
		private void PlayDisappearFull()
		{
			_animations.Clear();
			
			Show();

            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0f, 0.35f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularIn).Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(1f, 0f, 0f, 0.35f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play());
			// When the fade ends, Hide sets _isHidden, which deactivates the plate through
			// RefreshVisibility.
			_animations.GetLongest().SetOnFinish(Hide);
		}
		
		/// <summary>
		/// Follows the same counting rule as PlayDisappear, with a bouncier and slower full
		/// animation.
		/// </summary>
		public void PlayCompletion()
		{	
			if (GetMissionsCount() > 1)
			{
                PlayCounterChange(0, -1);
			}
			else
			{
                PlayCompletionFull();
			}
		}
		
		private void PlayCompletionFull()
		{
			_animations.Clear();
			
			Show();

            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.BounceInOut).Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(1f, 0f, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play());
			_animations.GetLongest().SetOnFinish(Hide);
		}

		/// <summary>
		/// Writes the starting number at once and schedules a swap to the ending number through an
		/// event animation, while a looping bounce scale runs alongside.
		/// </summary>
		private void PlayCounterChange(int deltaFrom, int deltaTo)
		{
			_animations.Clear();

			Show();
			
			// Both strings are built now, so missions added or removed later do not change the
			// numbers this animation shows.
			var textFrom = (GetMissionsCount() + deltaFrom).ToString();
			var textTo = (GetMissionsCount() + deltaTo).ToString();
			
			StackLabel.nonLocalizedText = textFrom;

			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.BounceInOut).SetLoopParameters(true, false).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationEvents>().AddEvent(1f, () => StackLabel.nonLocalizedText = textTo).Setup(0f, 0.3f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play());
		}

		private void PlayShow()
		{
			_animations.Clear();
			
			Show();

            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(5f, currentScale, 0f, 0.35f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut).Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0f, 1f, 0f, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).Play());
		}

		/// <summary>
		/// Always false while the plate is not shown, even if animations are still attached.
		/// </summary>
		public bool IsAnimating()
		{
			return IsShown && (_animations.IsPlaying() || KeyBlockAnimations.IsPlaying());
		}

		public override void OnPlateClicked()
		{
			base.OnPlateClicked();
		}

		public override void OnPlatePress()
		{
			// Press feedback shrinks the plate to 87% of currentScale. It is skipped during
			// animations so two scale drivers do not compete.
			if (!IsAnimating())
			{
				TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale * 0.87f).method = UITweener.Method.EaseInOut;
			}
			
			base.OnPlatePress();
		}

		public override void OnPlateRelease()
		{
			if (!IsAnimating())
			{
				TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale).method = UITweener.Method.EaseInOut;
			}
			
			base.OnPlateRelease();
		}

		/// <summary>
		/// Selected plates are 33% larger; the selection tween, press feedback and every animation
		/// use this value as their resting scale.
		/// </summary>
		private float currentScale
		{
			get { return Selected ? 1.33f : 1f; }
		}

		/// <summary>
		/// Checks whether the plate's box overlaps the viewport after removing the padded bands.
		/// For example, with _paddingBottom 0.1 a plate whose top edge is at viewport y 0.05 counts
		/// as not visible.
		/// </summary>
		private bool PlateIsVisible()
		{
			var bl = Camera.main.WorldToViewportPoint(transform.position - _nodeSize);
			var tr = Camera.main.WorldToViewportPoint(transform.position + _nodeSize);
			return tr.x >= 0f && bl.x <= 1f && tr.y >= _paddingBottom && bl.y <= 1f - _paddingTop;
		}

		/// <summary>
		/// The marker appears only for a shown plate that is off-screen. Paddings are recalculated
		/// only when the marker turns on, not every frame.
		/// </summary>
		private void UpdateMarker()
		{
			if (!IsShown || PlateIsVisible())
			{
				_marker.SetActive(false);
			}
			else
			{
				if (!_marker.activeSelf)
				{
					RecalculatePaddings();
				}
				UpdateMarkerPosition();
				_marker.SetActive(true);
			}
		}

		/// <summary>
		/// Clamps the plate's viewport point into the padded rectangle, converts it back to world
		/// space, and rotates the marker so its up axis points toward the plate.
		/// </summary>
		private void UpdateMarkerPosition()
		{
			var v = Camera.main.WorldToViewportPoint(transform.position);
			v.x = Mathf.Clamp(v.x, 0f, 1f);
			v.y = Mathf.Clamp(v.y, _paddingBottom, 1f - _paddingTop);
			_marker.transform.position = Camera.main.ViewportToWorldPoint(v);
			var dir = (transform.position - _marker.transform.position).normalized;
			_marker.transform.localRotation = Quaternion.FromToRotation(Vector3.up, dir);
		}
		
		/// <summary>
		/// A null type filter or an empty ID list on the icon matches any mission. Every filter
		/// that is set must match.
		/// </summary>
		private static bool IsIconForMission(MissionIconRef icon, MissionRef mission)
		{
			if (icon.mission_type_parsed != null && icon.mission_type_parsed != mission.mission_type)
			{
				return false;
			}
			if (icon.weapon_type_parsed != null && icon.weapon_type_parsed != mission.weapon_required)
			{
				return false;
			}
			if (icon.mission_ids != null && icon.mission_ids.Count > 0 && !icon.mission_ids.Contains(mission.id))
			{
				return false;
			}
			return true;
		}

		public void UpdateIcon()
		{
			// Old icons are cleared even when no mission remains, so an empty plate keeps no stale
			// icon.
			IconContainer.DestroyChildren();
			KeyIconOffset.DestroyChildren();

			var mission = CurrentMission;
			if (mission == null)
			{
				return;
			}
			
			var icons = Env.play.reference.GetAll<MissionIconRef>();
			// The highest priority wins. Because OrderBy is stable, a tie goes to the matching
			// icon that comes last in reference order.
			var iconRef = icons.Where((i) => IsIconForMission(i, mission)).OrderBy((i) => i.priority).LastOrDefault();

			if (iconRef != null)
			{
				var iconPrefab = Utils.LoadAndInstantiate(iconRef.prefab_path);
				
				Utils.PlaceUnder(iconPrefab, IconContainer);

				var icon = iconPrefab.GetComponent<MissionIcon>();
				if (icon != null)
				{
					if (!Env.play.rules.IsMissionRequirementsMet(CurrentMission.id))
					{
						icon.SetUnavailable();
					}
					// Random delays keep the icons of neighbouring plates from animating in step.
					icon.AnimationsDelay += UnityEngine.Random.Range(0f, 2f);

					if (icon.DistanceIconOffset != null)
					{
						// A sniper weapon requirement marks the mission as long distance and any
						// other requirement as short distance.
						var isSniperMission = mission.weapon_required == WeaponType.Sniper;
						
						LongDistanceIcon.SetActive(isSniperMission);
						ShortDistanceIcon.SetActive(!isSniperMission);
						
						DistanceTypeBG.color = icon.DistanceIconBGColor;
						DistanceTypeIcon.transform.localPosition = icon.DistanceIconOffset.localPosition;
						DistanceTypeIcon.gameObject.SetActive(true);
					}
					else
					{
						DistanceTypeIcon.gameObject.SetActive(false);
					}

					if (icon.StackIconOffset != null)
					{
						StackIcon.localPosition = icon.StackIconOffset.localPosition;
					}
                    
					icon.SetWeaponType(mission.weapon_required);

					IsKeyMission = mission.mission_type == MissionType.boss ||
						mission.mission_type == MissionType.story ||
							mission.mission_type == MissionType.endless;

					// && binds tighter than ||, so a key mission is demoted either when asset
					// bundles are in use and the chapter pack is neither UpToDate nor Unloaded, or
					// when the chapter is a promo.
					if (IsKeyMission &&
						(Env.props.UseAssetBundles && mission.chapter_ref.GetStatus() != DLC.AssetBundlePack.Status.UpToDate && mission.chapter_ref.GetStatus() != DLC.AssetBundlePack.Status.Unloaded ||
						mission.chapter_ref.Get_promo()))
					{
						IsKeyMission = false;
					}

					if (IsKeyMission)
					{
						var keyText = string.Empty;
						switch (mission.mission_type)
						{
							case MissionType.boss:
								keyText = Strings.GetString("LID_BOSS_LOCATED");
								break;
							case MissionType.story:
								keyText = Strings.GetString("LID_INTEL_LOCATED");
								break;
							case MissionType.endless:
								keyText = Strings.GetString("LID_UNIQUE_MISSION");
								break;
						}
						UIAnimationPresets.SetTextAndAnimate(KeyLabel, keyText, 0.7f, 0.7f, 0.7f);
						
						var iconPrefabPath = mission.icon_prefab_path_briefing;
						if (!string.IsNullOrEmpty(iconPrefabPath))
						{
							var keyIcon = Utils.LoadAndInstantiate(iconPrefabPath);
							
							Utils.PlaceUnder(keyIcon, KeyIconOffset);
							
							// Includes inactive widgets, so parts enabled later also draw at depth
							// 13.
							Array.ForEach(keyIcon.GetComponentsInChildren<UIWidget>(true), (w) => w.depth = 13);
						}
					}
					
					// Non-key plates sit one depth below the recorded default, so key plates draw
					// above them.
					_panel.depth = IsKeyMission ? _panelDefaultDepth : _panelDefaultDepth - 1;
				}

				// One shared random offset per plate shifts every animation in the icon prefab,
				// including inactive ones, and sets each to lod 1.
				var delayRandom = UnityEngine.Random.Range(0f, 1.5f);
				Array.ForEach(iconPrefab.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>(true), (a) =>
				{
					a.delayBeforeStart += delayRandom;
					a.lod = 1;
				});
			}
		}

		/// <summary>
		/// Endless missions count down to the endless-mode lock end; other missions count down to
		/// their reset time. The label is hidden once that time passes or while the screen
		/// reorganizes.
		/// </summary>
		private void UpdateTimer()
		{
			if (CurrentMission == null)
			{
				return;
			}

			DateTime end;
			
			if (CurrentMission.mission_type == MissionType.endless)
			{
				end = Env.play.rules.GetEndlessModeRules().GetEndlessModeLockEndTime();
				
				// The activeSelf check makes this fire on the first tick after expiry; the label
				// is then hidden below, so the icon is not refreshed again on later ticks.
				if (Env.serverTime.UtcNow >= end && TimerLabel.gameObject.activeSelf)
				{
					var miEndless = IconContainer.GetComponentInChildren<EndlessMissionIcon>();
					if (miEndless != null)
					{
						miEndless.SetIcon();
					}
				}
			}
			else
			{
				end = Env.play.GetTimeWhenMissionResets(CurrentMission);
			}

			if (_campaignScreen.IsReorganizing || Env.serverTime.UtcNow > end)
			{
				TimerLabel.gameObject.SetActive(false);
			}
			else
			{
				TimerLabel.gameObject.SetActive(true);
				var timeLeft = end - Env.serverTime.UtcNow;
				TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
			}
		}
		
		/// <summary>
		/// Picks the mission with the lowest order_number (null when empty). The icon is rebuilt
		/// only when that choice changes, and the counter's parent is shown only for stacks larger
		/// than one.
		/// </summary>
		private void UpdateState()
		{
			var mission = _missions.OrderBy((m) => m.order_number).FirstOrDefault();
			if (CurrentMission != mission)
			{
				CurrentMission = mission;
				UpdateIcon();
			}

			RefreshVisibility();

			if (CurrentMission != null)
			{
				var missionsCount = GetMissionsCount();
				StackLabel.nonLocalizedText = missionsCount.ToString();

				StackLabel.transform.parent.gameObject.SetActive(missionsCount > 1);
			}
		}

		private int GetMissionsCount()
		{
			return _missions.Count;
		}
		
		private void RefreshVisibility()
		{
			gameObject.SetActive(IsShown && !_isHidden && GetMissionsCount() > 0);
		}
		
		/// <summary>
		/// Converts the restriction widget's bottom and top sides (indices 3 and 1) into viewport
		/// fractions around the centre. For example, with height 640, relativeY 0, bottom at -280
		/// and top at 300, this gives bottom 0.0625 and top 0.03125.
		/// </summary>
		private void RecalculatePaddings()
		{
			var relativeY = _markerRestrictionWidget.transform.localPosition.y;
			var restrictionSides = _markerRestrictionWidget.GetSides(_markerRestrictionWidget.transform);
			
			var height = Utils.GetHeight();

			_paddingBottom = 0.5f + (relativeY + restrictionSides[3].y) / height;
			_paddingTop = 0.5f - (relativeY + restrictionSides[1].y) / height;
		}

		/// <summary>
		/// Captures the prefab's scale and panel alpha and depth so Clear can restore them after
		/// animations change them.
		/// </summary>
		private void Awake()
		{
			_panel = GetComponent<UIPanel>();
			_defaultScale = transform.localScale;

			if (_panel != null)
			{
				_defaultAlpha = _panel.alpha;
				_defaultDepth = _panel.depth;
			}
		}
		
		private void Start()
		{
			// Read in Start, not Awake, using the collider's world bounds.
			_nodeSize = collider.bounds.size;
		}

		/// <summary>
		/// The marker is updated every frame, but the timer only when the throttle allows.
		/// </summary>
		private void LateUpdate()
		{
			UpdateMarker();
			
			if (_timerDoRarely.DoEvery(1))
			{
				UpdateTimer();
			}
		}

		/// <summary>
		/// The marker lives under the screen, so it would outlive the plate unless it is destroyed
		/// here.
		/// </summary>
		private void OnDestroy()
		{
            UnityEngine.Object.DestroyImmediate(_marker);
		}
	}
}
