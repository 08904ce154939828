// Part of the NGUI stand-in: a button; a click runs its onClick list while UIButton.current is set.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>
	/// The button whose onClick list is running.
	/// </summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool _isEnabled = true;

	/// <summary>
	/// Whether the button takes clicks: false while the component is disabled. With a collider on
	/// the object, the collider's enabled flag is the setting; setting isEnabled sets it.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : _isEnabled;
		}
		set
		{
			_isEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	/// <summary>
	/// The click message (the engine's SendMessage("OnClick") or a direct call): runs onClick when the
	/// button is enabled and its object active.
	/// </summary>
	public void OnClick()
	{
		if (!isEnabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}
