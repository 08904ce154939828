// Part of the NGUI stand-in: a value from 0 to 1 with an onChange list (no drawing of the bar).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar whose onChange list is running.
	/// </summary>
	public static UIProgressBar current;

	/// <summary>
	/// The widget that shows the filled part.
	/// </summary>
	public UIWidget foregroundWidget;

	/// <summary>
	/// 0 or 1 for a continuous value; with 2 or more the value snaps to that many evenly spaced steps.
	/// </summary>
	public int numberOfSteps = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Snap(mValue);
			}
			return mValue;
		}
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			float after = this.value;
			if (before != after)
			{
				UIProgressBar previous = current;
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
	}

	private float Snap(float v)
	{
		float steps = numberOfSteps - 1;
		return Mathf.Round(v * steps) / steps;
	}
}
