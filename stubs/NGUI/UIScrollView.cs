// Part of the NGUI stand-in: moves its panel's content under the panel's clip rectangle (no input).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;

	/// <summary>
	/// Kept for the game; the stand-in does not pull the content back after a drag.
	/// </summary>
	public bool restrictWithinPanel = true;

	/// <summary>
	/// The point of the content that ResetPosition lines up with the same point of the panel.
	/// </summary>
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	public Vector3 currentMomentum = Vector3.zero;

	/// <summary>
	/// Called when a press that dragged the content ends.
	/// </summary>
	public OnDragNotification onDragFinished;

	private UIPanel _panel;
	private bool _pressed;
	private bool _dragging;

	public UIPanel panel
	{
		get
		{
			if (_panel == null) _panel = GetComponent<UIPanel>();
			return _panel;
		}
	}

	public bool isDragging { get { return _pressed && _dragging; } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>
	/// Bounds of the content's widgets in the scroll view's own space (the space of the clip rectangle).
	/// </summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	/// <summary>
	/// Moves the content by relative (in the parent's space); the clip rectangle stays where it is.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Lines the content's contentPivot point up with the same point of the clip rectangle, along
	/// the axes the scroll view moves on, and stops any motion.
	/// </summary>
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null)
		{
			return;
		}
		currentMomentum = Vector3.zero;
		DisableSpring();

		Bounds b = bounds;
		Vector3[] corners = p.localCorners;
		Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
		Vector3 delta = Vector3.zero;
		if (canMoveHorizontally)
		{
			delta.x = Mathf.Lerp(corners[0].x, corners[2].x, po.x) - Mathf.Lerp(b.min.x, b.max.x, po.x);
		}
		if (canMoveVertically)
		{
			delta.y = Mathf.Lerp(corners[0].y, corners[2].y, po.y) - Mathf.Lerp(b.min.y, b.max.y, po.y);
		}
		MoveRelative(delta);
	}

	/// <summary>
	/// Scrolls to a fraction of the scrollable range: x 0 shows the content's left edge, 1 its right
	/// edge; y 0 shows the top edge, 1 the bottom edge.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null)
		{
			return;
		}
		DisableSpring();

		Bounds b = bounds;
		Vector3[] corners = p.localCorners;
		float clipWidth = corners[2].x - corners[0].x;
		float clipHeight = corners[2].y - corners[0].y;
		Vector3 delta = Vector3.zero;
		if (canMoveHorizontally)
		{
			float left = Mathf.Lerp(b.min.x, b.max.x - clipWidth, x);
			delta.x = corners[0].x - left;
		}
		if (canMoveVertically)
		{
			float top = Mathf.Lerp(b.max.y, b.min.y + clipHeight, y);
			delta.y = corners[2].y - top;
		}

		transform.localPosition += delta;
		Vector2 co = p.clipOffset;
		co.x -= delta.x;
		co.y -= delta.y;
		p.clipOffset = co;

		if (updateScrollbars)
		{
			UpdateScrollbars(false);
		}
	}

	public void UpdateScrollbars()
	{
		UpdateScrollbars(true);
	}

	/// <summary>
	/// Sets the scroll bars' values to the current scroll fractions (see SetDragAmount). Bounds are
	/// measured anew on every call.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null && verticalScrollBar == null)
		{
			return;
		}
		Vector2 amount = GetDragAmount();
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.value = amount.x;
		}
		if (verticalScrollBar != null)
		{
			verticalScrollBar.value = amount.y;
		}
	}

	/// <summary>
	/// Moves the content to where the scroll bars' values put it.
	/// </summary>
	public void UpdatePosition()
	{
		if (horizontalScrollBar == null && verticalScrollBar == null)
		{
			return;
		}
		Vector2 amount = GetDragAmount();
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : amount.x;
		float y = verticalScrollBar != null ? verticalScrollBar.value : amount.y;
		SetDragAmount(x, y, false);
	}

	/// <summary>
	/// Starts (true) or ends (false) a press on the content. Ending a press that dragged calls
	/// onDragFinished.
	/// </summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			_pressed = true;
			_dragging = false;
			currentMomentum = Vector3.zero;
			DisableSpring();
			return;
		}
		bool dragged = _pressed && _dragging;
		_pressed = false;
		_dragging = false;
		if (dragged && onDragFinished != null)
		{
			onDragFinished();
		}
	}

	/// <summary>
	/// Drags the content by delta while pressed, along the axes it moves on.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!_pressed || !enabled)
		{
			return;
		}
		Vector3 move = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (move != Vector3.zero)
		{
			_dragging = true;
			MoveRelative(move);
		}
	}

	/// <summary>
	/// Stops a SpringPanel moving this scroll view, if there is one.
	/// </summary>
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null)
		{
			sp.enabled = false;
		}
	}

	private Vector2 GetDragAmount()
	{
		UIPanel p = panel;
		if (p == null)
		{
			return Vector2.zero;
		}
		Bounds b = bounds;
		Vector3[] corners = p.localCorners;
		float rangeX = b.size.x - (corners[2].x - corners[0].x);
		float rangeY = b.size.y - (corners[2].y - corners[0].y);
		float x = rangeX > 0f ? (corners[0].x - b.min.x) / rangeX : 0f;
		float y = rangeY > 0f ? (b.max.y - corners[2].y) / rangeY : 0f;
		return new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}
}
