using System;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	/// <summary>
	/// Inspector attribute for an AnimatedFloat: the names of the curve's two ends and of its
	/// value, and the range of the value.
	/// </summary>
	public class AnimatedFloatAttribute : PropertyAttribute
	{
		public string minName;
		public string maxName;
		public string valueName;
		public float minValue;
		public float maxValue;

		public AnimatedFloatAttribute(string minName, string maxName, string valueName, float minValue, float maxValue)
		{
			this.minName = minName;
			this.maxName = maxName;
			this.valueName = valueName;
			this.minValue = minValue;
			this.maxValue = maxValue;
		}
	}

	/// <summary>
	/// A value that is either constant or follows a curve (e.g. a filter frequency that changes
	/// with the distance to the listener).
	/// </summary>
	[Serializable]
	public class AnimatedFloat
	{
		public bool isConstant;
		public float valueConstant;
		public AnimationCurve valueCurve;

		public AnimatedFloat(float defaultValue)
		{
			isConstant = true;
			valueConstant = defaultValue;
			// The curve starts flat at the same value, so switching to it changes nothing at first.
			valueCurve = AnimationCurve.Linear(0f, defaultValue, 1f, defaultValue);
		}
	}
}
