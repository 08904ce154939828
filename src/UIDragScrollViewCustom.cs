using UnityEngine;

/// <summary>
/// Drags its scroll view like UIDragScrollView, and can be told to drop a press it is holding
/// (Reset), e.g. when its screen comes back after the press was cut off.
/// </summary>
public class UIDragScrollViewCustom : UIDragScrollView
{
	private bool _pressed;

	/// <summary>
	/// Ends any press in progress, so the next touch starts a fresh drag.
	/// </summary>
	public void Reset()
	{
		if (_pressed && scrollView != null)
		{
			scrollView.Press(false);
		}
		_pressed = false;
	}

	private void OnPress(bool pressed)
	{
		if (scrollView == null || !enabled)
		{
			return;
		}
		_pressed = pressed;
		scrollView.Press(pressed);
	}

	private void OnDrag(Vector2 delta)
	{
		if (_pressed && scrollView != null && enabled)
		{
			scrollView.Drag(delta);
		}
	}
}
