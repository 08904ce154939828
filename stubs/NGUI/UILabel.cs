// Part of the NGUI stand-in: a widget that shows text (text and style kept, nothing drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";
	[SerializeField] private int mFontSize = 16;

	public bool applyGradient = false;

	public string text
	{
		get { return mText; }
		set
		{
			string newText = value ?? "";
			if (mText != newText)
			{
				mText = newText;
				MarkAsChanged();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			if (mFontSize != value)
			{
				mFontSize = value;
				MarkAsChanged();
			}
		}
	}
}
