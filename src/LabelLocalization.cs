using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

/// <summary>
/// Shows a text on the UILabel of its object: the text of the string id set on the prefab, in the
/// current locale, or a text set by code through nonLocalizedText, which then wins. While enabled
/// it follows Strings.Locale, so a locale change shows the new language at once.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class LabelLocalization : MonoBehaviour
{
	/// <summary>
	/// The text by its id in the string tables, e.g. "LID_OK". An empty id keeps the label's own
	/// text.
	/// </summary>
	public LocalizedText localizedText = new LocalizedText();

	public FontProvider fontProvider;

	private UILabel _label;
	private string _nonLocalizedText;
	private string _currentText;

	public UILabel label
	{
		get
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
			}
			return _label;
		}
	}

	/// <summary>
	/// A text shown as it is, not looked up; null goes back to the localized text of the id.
	/// </summary>
	public string nonLocalizedText
	{
		get { return _nonLocalizedText; }
		set
		{
			_nonLocalizedText = value;
			ShowText();
		}
	}

	/// <summary>
	/// The text the label shows now: the set text, or the id's text in the current locale.
	/// </summary>
	public string currentText
	{
		get
		{
			if (_currentText != null)
			{
				return _currentText;
			}
			return label != null ? label.text : string.Empty;
		}
	}

	/// <summary>
	/// Counts the label's number to the value, each step written through format.
	/// </summary>
	public UIAnimationCountText SetCountAndAnimate(float value, Func<float, string> format)
	{
		return UIAnimationPresets.SetCountAndAnimate(this, value, format);
	}

	/// <summary>
	/// Shows the text again for the current locale (and font provider). Code calls it with an
	/// empty locale after changing fontProvider or creating labels from a prefab.
	/// </summary>
	public void HandleLocaleChanged(string locale)
	{
		ShowText();
	}

	private void OnEnable()
	{
		Strings.LocaleChanged += HandleLocaleChanged;
		ShowText();
	}

	private void OnDisable()
	{
		Strings.LocaleChanged -= HandleLocaleChanged;
	}

	private void ShowText()
	{
		string text;
		if (_nonLocalizedText != null)
		{
			text = _nonLocalizedText;
		}
		else if (localizedText != null && !string.IsNullOrEmpty(localizedText.Id))
		{
			text = Strings.GetString(localizedText.Id);
		}
		else
		{
			return;
		}

		_currentText = text;
		if (label != null)
		{
			label.text = text;
		}
	}
}
