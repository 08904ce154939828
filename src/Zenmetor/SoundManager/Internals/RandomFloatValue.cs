/*
 * A float that is either fixed or drawn anew from a range on each GetValue call, plus an attribute
 * carrying the inspector bounds for that range.
 */
using System;
using UnityEngine;

namespace Zenmetor.SoundManager.Internals
{
	public class RandomFloatValueAttribute : PropertyAttribute
	{
		public float minValue;
		public float maxValue;

		public RandomFloatValueAttribute(float min, float max)
		{
			minValue = min;
			maxValue = max;
		}
	}

	[System.Serializable]
	public class RandomFloatValue
	{
		public bool isRandom;
		public float maxValue;
		public float minValue;

		public RandomFloatValue(float defaultValue)
		{
			isRandom = false;
			maxValue = defaultValue;
			minValue = maxValue;
		}

		public float GetValue()
		{
			if(isRandom)
			{
				return UnityEngine.Random.Range(minValue, maxValue);
			}
			else
			{
				// When the value is not random, maxValue holds it; the constructor sets both ends
				// to the default so that switching to random starts with an empty spread.
				return maxValue;
			}
		}
	}
}
