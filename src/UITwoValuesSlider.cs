using UnityEngine;

/// <summary>
/// A bar with two fills over each other, e.g. a stat now and after an upgrade: value1 on the
/// first bar, value2 on the second, which shows only while twoValuesEnabled is set.
/// </summary>
public class UITwoValuesSlider : MonoBehaviour
{
	public UIProgressBar firstBar;
	public UIProgressBar secondBar;

	[SerializeField] private float mValue1;
	[SerializeField] private float mValue2;
	[SerializeField] private bool mTwoValuesEnabled = true;

	public float value1
	{
		get { return mValue1; }
		set
		{
			mValue1 = Mathf.Clamp01(value);
			if (firstBar != null)
			{
				firstBar.value = mValue1;
			}
		}
	}

	public float value2
	{
		get { return mValue2; }
		set
		{
			mValue2 = Mathf.Clamp01(value);
			if (secondBar != null)
			{
				secondBar.value = mValue2;
			}
		}
	}

	public bool twoValuesEnabled
	{
		get { return mTwoValuesEnabled; }
		set
		{
			mTwoValuesEnabled = value;
			if (secondBar != null)
			{
				secondBar.gameObject.SetActive(value);
			}
		}
	}
}
