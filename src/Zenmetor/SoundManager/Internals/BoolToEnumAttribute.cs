/*
 * Inspector attribute holding the labels shown for a bool field's true and false states plus an
 * optional displayed name; both constructors take the true label first, and the two-argument one
 * leaves the name null.
 */
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class BoolToEnumAttribute : PropertyAttribute
	{
		public string falseValue;
		public string trueValue;
		public string displayedName;

		public BoolToEnumAttribute(string trueValue, string falseValue) : this(trueValue, falseValue, null)
		{
		}

		public BoolToEnumAttribute(string trueValue, string falseValue, string displayedName)
		{
			this.falseValue = falseValue;
			this.trueValue = trueValue;
			this.displayedName = displayedName;
		}
	}
}
