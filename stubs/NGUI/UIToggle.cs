// Part of the NGUI stand-in: an on/off switch; switches of one non-zero group are exclusive.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	private static readonly List<UIToggle> _all = new List<UIToggle>();

	/// <summary>
	/// The toggle whose onChange list is running.
	/// </summary>
	public static UIToggle current;

	/// <summary>
	/// Toggles with the same non-zero group: turning one on turns the others off.
	/// </summary>
	public int group = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
			{
				return;
			}
			mValue = value;
			if (value && group != 0)
			{
				foreach (UIToggle other in _all.ToArray())
				{
					if (other != this && other != null && other.group == group)
					{
						other.value = false;
					}
				}
			}
			UIToggle previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>
	/// The click message (the engine's SendMessage("OnClick")): a tap switches the toggle when it is enabled and its
	/// object active.
	/// </summary>
	void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy)
		{
			value = !value;
		}
	}

	void Awake()
	{
		_all.Add(this);
	}

	void OnDestroy()
	{
		_all.Remove(this);
	}
}
