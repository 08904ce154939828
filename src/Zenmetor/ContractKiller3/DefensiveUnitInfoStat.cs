/*
 * Shows one stat row. Init sets the localized stat name from a string id, and SetValue or
 * SetValueRange fill the digits with a single value or with "current -> upgraded".
 */
namespace Zenmetor.ContractKiller3
{
	using Zenmetor.Localization;
	using UnityEngine;

	public class DefensiveUnitInfoStat : MonoBehaviour
	{
		public const int HALF_HEIGHT = 70;
		public LabelLocalization Stat;
		public LabelLocalization Digits;

		public void Init(string nameId)
		{
			Stat.nonLocalizedText = Strings.GetString(nameId);
		}

		public void SetValue(string currentValue)
		{
			Digits.nonLocalizedText = currentValue;
		}
		public void SetValueRange(string currentValue, string upgradedValue)
		{
			Digits.nonLocalizedText = string.Format("{0} -> {1}", currentValue, upgradedValue);
		}
	}
}
