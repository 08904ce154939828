using UnityEngine;

/// <summary>
/// A slider over a whole number of steps (markedSteps; 0 makes it continuous) that can't go
/// below minValue: the part below shows what is already used up, e.g. today's contribution.
/// </summary>
public class StepMarkSlider : UISlider
{
	public float minValue;
	public int markedSteps;

	/// <summary>
	/// Applies minValue and markedSteps at once, e.g. after both were changed.
	/// </summary>
	public void ForceUpdate()
	{
		numberOfSteps = markedSteps > 0 ? markedSteps + 1 : 0;
		KeepAboveMin();
	}

	private void Update()
	{
		KeepAboveMin();
	}

	private void KeepAboveMin()
	{
		if (value < minValue)
		{
			value = minValue;
		}
	}
}
