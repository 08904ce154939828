using UnityEngine;

/// <summary>
/// Keeps the clip rectangle of the panel on its object on the rectangle of a widget, every frame,
/// so the clipped area follows the widget as it is laid out or animated.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class CustomPanelClipRect : MonoBehaviour
{
	public UIWidget target;

	private UIPanel _panel;

	private void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		if (_panel == null)
		{
			_panel = GetComponent<UIPanel>();
		}
		Transform panelTransform = _panel.cachedTransform;
		Vector3[] corners = target.worldCorners;
		Vector3 bottomLeft = panelTransform.InverseTransformPoint(corners[0]);
		Vector3 topRight = panelTransform.InverseTransformPoint(corners[2]);
		_panel.baseClipRegion = new Vector4(
			(bottomLeft.x + topRight.x) / 2f,
			(bottomLeft.y + topRight.y) / 2f,
			Mathf.Abs(topRight.x - bottomLeft.x),
			Mathf.Abs(topRight.y - bottomLeft.y));
	}
}
