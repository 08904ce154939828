/*
 * Builds a horizontal strip with one selection plate per visible chapter, sorted by chapter order,
 * and slides the strip on and off screen. Awake creates the plates and registers each one with a
 * TabControl. The TabControl's selection event reaches the private Select, which passes the chosen
 * chapter to the callback stored by Init and scrolls to it. Show and Hide animate between the
 * position captured in Awake and a point 200 units above it, and keep the TabControl's enabled
 * state in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;
using EasingType = Zenmetor.UIAnimation.Interpolators.EasingType;

namespace Zenmetor.ContractKiller3
{
	public class ChapterSelectionPanel : MonoBehaviour
	{
		public UIScrollView ScrollView;
		public UIGrid Grid;
		public UIScrollBar ScrollBar;
		public GameObject LeftArrow;
		public GameObject RightArrow;

		private readonly List<ChapterSelectionPlate> _plates = new List<ChapterSelectionPlate>();
		private Action<ChapterRef> _onSelectionChanged;
		/// <summary>
		/// Guards Show and Hide so that repeated calls do not restart the slide animation.
		/// </summary>
		private bool _isShown;
		/// <summary>
		/// Resting local position, captured in Awake before any animation moves the panel.
		/// </summary>
		private Vector3 _localPos;
		private TabButton _selectedButton;
		private TabControl _tabControl;
		private ScrollViewAutoScroll _autoScroll;

		/// <summary>
		/// Selects the plate for the given chapter through the TabControl, which in turn raises the
		/// selection event. If no plate matches, nothing is selected.
		/// </summary>
		public void Select(ChapterRef chapter)
		{
			foreach (var plate in _plates)
			{
				if(plate.Chapter == chapter)
				{
					_tabControl.SelectItem(plate.gameObject.GetComponent<TabButton>(), true, true);
					break;
				}
			}
		}

		public void Refresh()
		{
			_plates.ForEach(p => p.Refresh());
		}

		/// <summary>
		/// Stores the selection callback, refreshes every plate and slides the panel in after half
		/// a second.
		/// </summary>
		public void Init(Action<ChapterRef> onSelectionChanged)
		{
			_onSelectionChanged = onSelectionChanged;
			_plates.ForEach(p => p.Refresh());
			Show(0.5f);
		}

		public void Show()
	    {
	        Show(0.0f);
	    }

	    public void Show(float delay)
	    {
	        if (_isShown) return;
		    
			gameObject.SetActive(true);
            NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject).Setup(offScreenPos, _localPos, delay, 0.5f, EasingType.CircularOut).ForcePlay();
	        _isShown = true;
            _tabControl.IsEnabled = true;
	    }

		public void Hide()
		{
			if(!_isShown) return;
			// The panel is deactivated only when the slide-out animation finishes, so it stays
			// visible while moving.
			NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject).Setup(_localPos, offScreenPos, 0.0f, 0.5f, EasingType.Linear).ForcePlay(() => gameObject.SetActive(false));
			_isShown = false;
			_tabControl.IsEnabled = false;
		}

        private Vector3 offScreenPos
        {
            get { return _localPos + new Vector3(0.0f, 200.0f, 0.0f); }
        }

		private void Awake()
		{
			_localPos = transform.localPosition;

            var rect = ScrollView.GetComponent<UIPanel>();
            var clipRegion = rect.baseClipRegion;
            // Widens the clip region to the full value returned by Utils.GetWidth().
            clipRegion.z = Utils.GetWidth();
            rect.baseClipRegion = clipRegion;

            var gridTransform = Grid.transform;
            var pos = gridTransform.localPosition;
            // Example: a width of 1280 and a cell width of 400 give x = -440. If cells are centred
            // on their positions, the first cell's left edge then lies at -640, the left edge of
            // the clip region.
            pos.x = (Grid.cellWidth - Utils.GetWidth()) / 2.0f;
            gridTransform.localPosition = pos;

			_tabControl = Grid.GetComponent<TabControl>();
			_tabControl.OnSelected += Select;

			var chapters = Env.play.reference.GetAll<ChapterRef>().OrderBy(c => c.order);
			foreach (var chapter in chapters)
			{
				// Hidden chapters get no plate, so they cannot be selected or passed to
				// Select(ChapterRef).
				if(chapter.Get_hidden())
				{
					continue;
				}
				var plateGo = Utils.LoadAndInstantiate(ChapterSelectionPlate.PREFAB_PATH);
				Utils.PlaceUnderAndApplyLayer(plateGo, gridTransform);
				var plate = plateGo.GetComponent<ChapterSelectionPlate>();
				_plates.Add(plate);
				plate.Init(chapter);
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				var button = plateGo.GetComponent<TabButton>();
				_tabControl.AddButton(button);
			}

			Grid.Reposition();
			ScrollView.ResetPosition();

			_autoScroll = ScrollView.GetComponent<ScrollViewAutoScroll>();
		}

		public void OnScrolled()
		{
		    // A scrollbar value of 0 means the strip is at its left end and 1 at its right end, so
		    // each arrow hides at its own end.
		    LeftArrow.SetActive(ScrollBar.value > 0);
		    RightArrow.SetActive(ScrollBar.value < 1);
		}

		private void Select(TabButton button)
		{
			// Selection is ignored on the PVE campaign screen while the tutorial forbids chapter
			// selection.
			if (ScreensManager.Instance != null && ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen && !TutorialProps.CanUseChapterSelection)
				return;
				
			var chapter = button != null ? button.gameObject.GetComponent<ChapterSelectionPlate>().Chapter : null;
			_onSelectionChanged.InvokeEvent(chapter);

            _autoScroll.ScrollTo(button.transform);

			ScrollView.UpdateScrollbars(true);
		}
	}
}
