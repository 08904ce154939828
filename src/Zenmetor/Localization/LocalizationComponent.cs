using UnityEngine;

namespace Zenmetor.Localization
{
	/// <summary>
	/// Put on the root of a screen page: when the locale changes it shows the texts of every label
	/// below it again, inactive ones included, so a page switched off keeps its texts in the
	/// current language.
	/// </summary>
	public class LocalizationComponent : MonoBehaviour
	{
		private void Awake()
		{
			Strings.LocaleChanged += HandleLocaleChanged;
		}

		private void OnDestroy()
		{
			Strings.LocaleChanged -= HandleLocaleChanged;
		}

		private void HandleLocaleChanged(string locale)
		{
			foreach (LabelLocalization label in GetComponentsInChildren<LabelLocalization>(true))
			{
				label.HandleLocaleChanged(locale);
			}
		}
	}
}
