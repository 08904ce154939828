using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines up a row of widgets side by side, centred on this object, skipping hidden ones: e.g. an
/// icon and a label whose text just changed.
/// </summary>
public class WidgetsCenterer : MonoBehaviour
{
	public UIWidget[] widgets;
	public float spacing;

	public void Center()
	{
		if (widgets == null)
		{
			return;
		}
		List<UIWidget> shown = new List<UIWidget>();
		float total = 0f;
		foreach (UIWidget widget in widgets)
		{
			if (widget != null && widget.gameObject.activeSelf)
			{
				shown.Add(widget);
				total += widget.width;
			}
		}
		if (shown.Count == 0)
		{
			return;
		}
		total += spacing * (shown.Count - 1);

		float left = -total / 2f;
		foreach (UIWidget widget in shown)
		{
			Transform t = widget.cachedTransform;
			Vector3 position = t.localPosition;
			position.x = left + widget.width * widget.pivotOffset.x;
			t.localPosition = position;
			left += widget.width + spacing;
		}
	}
}
