// Part of the NGUI stand-in: lines its active children up, itemSize apart, along its scroll view's axis.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	/// <summary>
	/// Distance between two neighbouring children.
	/// </summary>
	public int itemSize = 100;

	/// <summary>
	/// Orders the active children by their position along the scroll direction of the UIScrollView
	/// above (horizontal when there is none; sibling order breaks ties) and places the n-th one at
	/// n * itemSize: to the right when horizontal, downwards when vertical.
	/// </summary>
	public void SortBasedOnScrollMovement()
	{
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = scroll == null || scroll.movement != UIScrollView.Movement.Vertical;

		Transform t = transform;
		List<KeyValuePair<int, Transform>> children = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				children.Add(new KeyValuePair<int, Transform>(i, child));
			}
		}
		children.Sort((a, b) =>
		{
			int c = horizontal
				? a.Value.localPosition.x.CompareTo(b.Value.localPosition.x)
				: b.Value.localPosition.y.CompareTo(a.Value.localPosition.y);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});

		for (int i = 0; i < children.Count; ++i)
		{
			Transform child = children[i].Value;
			Vector3 pos = child.localPosition;
			if (horizontal)
			{
				pos.x = i * itemSize;
				pos.y = 0f;
			}
			else
			{
				pos.x = 0f;
				pos.y = -i * itemSize;
			}
			child.localPosition = pos;
		}
	}
}
