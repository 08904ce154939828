// Part of the NGUI stand-in: a drop-down list of strings; keeps the items and the chosen one (no pop-up).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	[SerializeField] private string mSelectedItem;

	/// <summary>
	/// The chosen item.
	/// </summary>
	public string value
	{
		get { return mSelectedItem; }
		set { mSelectedItem = value; }
	}

	/// <summary>
	/// Closes the pop-up; nothing pops up here.
	/// </summary>
	public void Close() { }
}
