/*
 * Drives a float member of another component by reflection: each Apply resolves the member through
 * Bind, then writes the interpolated value to it. Bind caches the lookup by component type and
 * member name, so a change to either starts a fresh lookup.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Animates any float field or property of a component, named by `field` (e.g. a slider's
	/// "value").
	/// </summary>
	public class UIAnimationCustomFieldFloat : UIAnimation
	{
		private const BindingFlags MEMBER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public Component component;
		public string field;
		public float from;
		public float to = 1f;

		private Type _boundType;
		private string _boundName;
		private FieldInfo _fieldInfo;
		private PropertyInfo _propertyInfo;

		protected override void Apply(float value)
		{
			if (component == null || string.IsNullOrEmpty(field))
			{
				return;
			}
			Bind();

			float current = Lerp(from, to, value);
			if (_propertyInfo != null)
			{
				_propertyInfo.SetValue(component, current, null);
			}
			else if (_fieldInfo != null)
			{
				_fieldInfo.SetValue(component, current);
			}
		}

		private void Bind()
		{
			Type type = component.GetType();
			// A failed lookup is cached as well, so the error below is logged once per type and
			// name, and Apply then writes nothing.
			if (type == _boundType && field == _boundName)
			{
				return;
			}
			_boundType = type;
			_boundName = field;
			_propertyInfo = null;
			_fieldInfo = null;

			PropertyInfo property = type.GetProperty(field, MEMBER_FLAGS);
			// A property wins over a field of the same name, and only an exact float type counts,
			// so an int or double member is not matched.
			if (property != null && property.PropertyType == typeof(float) && property.CanWrite)
			{
				_propertyInfo = property;
				return;
			}
			FieldInfo fieldInfo = type.GetField(field, MEMBER_FLAGS);
			if (fieldInfo != null && fieldInfo.FieldType == typeof(float))
			{
				_fieldInfo = fieldInfo;
				return;
			}
			Debug.LogError("UIAnimationCustomFieldFloat: " + type.Name + " has no float field or property " + field);
		}
	}
}
