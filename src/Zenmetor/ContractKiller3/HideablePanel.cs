/*
 * Slides a widget off the screen edge chosen by position, and back, and deactivates it once it is
 * hidden. Each Show or Hide animates from the current local position to the default position, or
 * to the default shifted by the widget's height or width. Start records the default position and
 * clears all four anchors so anchoring cannot move the panel against the animation. Init snaps
 * straight to the requested state without animating. If Init runs before Start, Start replays it
 * once the default position is known.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using Zenmetor;
	using Zenmetor.UIAnimation;
	using UnityEngine;

	[RequireComponent(typeof(UIWidget))]
	public class HideablePanel : MonoBehaviour
	{
		public float animationDuration = 1.0f;

		public enum Position
		{
			Top, Bottom, Left, Right
		};

		public Position position;
		public event Action animationStarted;
		public event Action animationEnded;

		UIWidget _widget;
		UIAnimationMoveAbsolute _move;
		bool _show;
		bool _inited;
		bool _started;
		bool _resetPosOnStart = false;

		Transform _tr;

		Vector3 _defaultPos;

		public bool isComletelyHidden
		{
			get { return !gameObject.activeSelf; }
		}

		public bool isShown
		{
			get { return _show; }
		}

		public bool isAnimating
		{
			get { return _move.isPlaying; }
		}

		public void Init(bool showPanel)
		{
			InitComponents();
			_show = showPanel;

			UpdateState();

			_move.Stop();
			_move.SetLastFrame();
			OnAnimationComplete();

			// Before Start, _defaultPos is still zero, so the snap above may use the wrong
			// position; this flag makes Start redo it.
			_resetPosOnStart |= !_started;
		}

		public void Show(bool value)
		{
			if (value)
				Show();
			else
				Hide();
		}

		public void Show()
		{
			if(_show) return;

			_show = true;

			NGUITools.SetActive(gameObject, true);
			UIUtil.ImmediatelyCreateDrawCalls(gameObject, false);

			UpdateState();
		}

		public void Hide()
		{
			if(!_show) return;

			_show = false;

			UpdateState();
		}

		void Awake()
		{
			InitComponents();
		}

		void Start()
		{
			_defaultPos = _tr.localPosition;
			_widget.leftAnchor.target = null;
			_widget.rightAnchor.target = null;
			_widget.topAnchor.target = null;
			_widget.bottomAnchor.target = null;

			_started = true;
			if (_resetPosOnStart)
			{
				// Start flips _show, snaps to the opposite end, and then calls Show with the
				// original flag. Show and Hide ignore a request that matches _show, so the flip is
				// what lets this call animate into the requested state.
				var showFlag = _show;
				_show = !_show;
				UpdateState();
				_move.Stop();
				_move.SetLastFrame();
				Show(showFlag);
			}
		}

		void OnAnimationComplete()
		{
			// Runs at the end of each move, so a finished hide leaves the object inactive, which
			// is what isComletelyHidden reports.
			NGUITools.SetActive(gameObject, _show);
			UIUtil.ImmediatelyCreateDrawCalls(gameObject, false);
			animationEnded.InvokeEvent();
		}

		void InitComponents()
		{
			if (_inited)
				return;

			_widget = GetComponent<UIWidget>();
			_move = NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject);
			_move.onAfterStart += () => animationStarted.InvokeEvent();
			_move.onComplete += OnAnimationComplete;
			_tr = transform;

			_inited = true;
		}

		protected virtual void SetNewPos(Vector3 pos)
		{
			_move.Setup((Vector2)_tr.localPosition, (Vector2)pos, 0, animationDuration, Interpolators.EasingType.CircularOut)
				.ForcePlay();
		}

		void UpdateState()
		{
			if (_show)
				SetNewPos(_defaultPos);
			else
			{
				// Offsets: Top moves by +height, Bottom by -height, Right by +width and Left by
				// -width, one full widget size past the default position.
				Vector3 offset;
				if (_isVertical)
					offset =
						position == Position.Top ?
						new Vector3(0, _widget.height) :
						new Vector3(0, -_widget.height);
				else
					offset =
						position == Position.Right ?
						new Vector3(_widget.width, 0) :
						new Vector3(-_widget.width, 0);
				SetNewPos(_defaultPos + offset);
			}
		}

		bool _isVertical
		{
			get
			{
				return position == Position.Top || position == Position.Bottom;
			}
		}
	}

}
