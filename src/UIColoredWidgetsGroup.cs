using UnityEngine;

/// <summary>
/// Colours a group of widgets at once: the listed ones, or without a list every widget on the
/// object and below it.
/// </summary>
public class UIColoredWidgetsGroup : MonoBehaviour
{
	public UIWidget[] widgets;

	/// <summary>
	/// Gives each widget the colour, keeping the widget's own alpha.
	/// </summary>
	public void SetColor(Color color)
	{
		UIWidget[] targets = widgets != null && widgets.Length > 0 ? widgets : GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget widget in targets)
		{
			if (widget != null)
			{
				widget.color = new Color(color.r, color.g, color.b, widget.color.a);
			}
		}
	}
}
