using UnityEngine;

/// <summary>
/// A count-down shown as "HH:MM:SS" on a label (the label of its object when none is set). Hours
/// are not wrapped at 24: two days read "48:00:00".
/// </summary>
public class UITimer : MonoBehaviour
{
	public LabelLocalization label;

	public void UpdateTimer(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		if (label == null)
		{
			label = GetComponent<LabelLocalization>();
			if (label == null)
			{
				return;
			}
		}
		label.nonLocalizedText = string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}
}
