using UnityEngine;

/// <summary>
/// Put on a scroll view: ScrollTo springs the view so that the given item comes to the middle of
/// the view (along the directions the view scrolls).
/// </summary>
[RequireComponent(typeof(UIScrollView))]
public class ScrollViewAutoScroll : MonoBehaviour
{
	public float springStrength = 8f;

	private UIScrollView _scrollView;

	public void ScrollTo(Transform target)
	{
		if (target == null)
		{
			return;
		}
		if (_scrollView == null)
		{
			_scrollView = GetComponent<UIScrollView>();
		}
		UIPanel panel = _scrollView != null ? _scrollView.panel : null;
		if (panel == null)
		{
			return;
		}

		Transform panelTransform = panel.cachedTransform;
		Vector4 clip = panel.finalClipRegion;
		Vector3 offset = panelTransform.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
		if (!_scrollView.canMoveHorizontally)
		{
			offset.x = 0f;
		}
		if (!_scrollView.canMoveVertically)
		{
			offset.y = 0f;
		}
		offset.z = 0f;

		SpringPanel.Begin(panel.cachedGameObject, panelTransform.localPosition - offset, springStrength);
	}
}
