// Part of the NGUI stand-in: runs its onClick list when its object is clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>
	/// The trigger whose list is running.
	/// </summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// The click message (the engine's SendMessage("OnClick") or a direct call).
	/// </summary>
	public void OnClick()
	{
		UIEventTrigger previous = current;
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
