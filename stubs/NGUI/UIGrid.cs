// Part of the NGUI stand-in: places its active children on a grid of fixed-size cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	/// <summary>
	/// Horizontal fills rows (left to right, then down); Vertical fills columns (top to bottom, then right).
	/// </summary>
	public Arrangement arrangement = Arrangement.Horizontal;

	public Sorting sorting = Sorting.None;

	/// <summary>
	/// Where the block of cells sits relative to the grid's origin; TopLeft puts the first cell on it.
	/// </summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

	/// <summary>
	/// Cells per row (or per column when Vertical); 0 puts every cell on one line.
	/// </summary>
	public int maxPerLine = 0;

	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Set to have the grid call Reposition on its next Update.
	/// </summary>
	public bool repositionNow = false;

	/// <summary>
	/// The active children in the order they are laid out in.
	/// </summary>
	public BetterList<Transform> GetChildList()
	{
		Transform t = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}

		if (sorting == Sorting.Alphabetic)
		{
			StableSort(children, (a, b) => string.CompareOrdinal(a.name, b.name));
		}
		else if (sorting == Sorting.Horizontal)
		{
			StableSort(children, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		}
		else if (sorting == Sorting.Vertical)
		{
			StableSort(children, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		}

		BetterList<Transform> list = new BetterList<Transform>();
		foreach (Transform child in children)
		{
			list.Add(child);
		}
		return list;
	}

	/// <summary>
	/// Puts every active child on its cell: the n-th child goes to column n % maxPerLine and row
	/// n / maxPerLine (swapped when Vertical), cells cellWidth apart to the right and cellHeight
	/// apart downwards. Inactive children are skipped and keep their place. Children keep their z.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		BetterList<Transform> list = GetChildList();

		int lines = 0;
		int perLine = 0;
		for (int i = 0; i < list.size; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			perLine = System.Math.Max(perLine, along);
			lines = System.Math.Max(lines, across);
		}
		int lastColumn = arrangement == Arrangement.Horizontal ? perLine : lines;
		int lastRow = arrangement == Arrangement.Horizontal ? lines : perLine;

		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		float shiftX = Mathf.Lerp(0f, lastColumn * cellWidth, po.x);
		float shiftY = Mathf.Lerp(-lastRow * cellHeight, 0f, po.y);

		for (int i = 0; i < list.size; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int column = arrangement == Arrangement.Horizontal ? along : across;
			int row = arrangement == Arrangement.Horizontal ? across : along;

			Transform child = list[i];
			Vector3 pos = child.localPosition;
			pos.x = column * cellWidth - shiftX;
			pos.y = -row * cellHeight - shiftY;
			child.localPosition = pos;
		}
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}

	private static void StableSort(List<Transform> list, System.Comparison<Transform> compare)
	{
		// List.Sort is not stable; equal keys keep their sibling order here.
		List<KeyValuePair<int, Transform>> indexed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; ++i)
		{
			indexed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		}
		indexed.Sort((a, b) =>
		{
			int c = compare(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		for (int i = 0; i < list.Count; ++i)
		{
			list[i] = indexed[i].Value;
		}
	}
}
