// Part of the NGUI stand-in: a drop-down list of strings; keeps the items and the chosen one (no pop-up), and runs its
// onChange list when another one is chosen.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mSelectedItem;

	/// <summary>
	/// The chosen item.
	/// </summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem != value)
			{
				mSelectedItem = value;
				EventDelegate.Execute(onChange);
			}
		}
	}

	/// <summary>
	/// Closes the pop-up; nothing pops up here.
	/// </summary>
	public void Close() { }
}
