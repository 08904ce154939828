using UnityEngine;

/// <summary>
/// Shows a count-down on the label of its object: "MM:SS", or "HH:MM:SS" when Hours is set.
/// </summary>
public class UITimerLabel : MonoBehaviour
{
	/// <summary>
	/// Shows the hours as well; minutes are not wrapped at 60 without it.
	/// </summary>
	public bool Hours;

	private LabelLocalization _label;

	public LabelLocalization Label
	{
		get
		{
			if (_label == null)
			{
				_label = GetComponent<LabelLocalization>();
			}
			return _label;
		}
	}

	public void UpdateTimer(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		string text;
		if (Hours)
		{
			text = string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}
		else
		{
			text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		}
		if (Label != null)
		{
			Label.nonLocalizedText = text;
		}
	}
}
