// Part of the engine stand-in (UnityEngine): Object.Instantiate. Copies a GameObject with its children and the
// serialized field values of its components (public and [SerializeField] fields; engine components: all their values);
// references to objects inside the copied hierarchy point to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		sealed class ReferenceComparer : IEqualityComparer<object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if ((object)component != null) go = component.gameObject;
			if ((object)go != null)
			{
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceComparer.Instance);
				GameObject copy = CopyHierarchy(go, null, map);
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				{
					Component src = pair.Key as Component;
					if ((object)src != null) CopyFields(src, pair.Value, map);
				}
				copy.name = go.name + "(Clone)";
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				Activate(copy);
				return (object)component != null ? (Object)map[component] : copy;
			}

			Material material = original as Material;
			if ((object)material != null)
			{
				Material copyMaterial = new Material(material);
				copyMaterial.name = material.name + "(Clone)";
				return copyMaterial;
			}
			Object clone = (Object)CreateUninitialized(original.GetType());
			Dictionary<object, object> objectMap = new Dictionary<object, object>(ReferenceComparer.Instance);
			objectMap[original] = clone;
			CopyFields(original, clone, objectMap);
			clone.name = original.name + "(Clone)";
			ScriptableObject so = clone as ScriptableObject;
			if ((object)so != null) so.OnCreated();
			return clone;
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.SetActiveSilently(source.activeSelf);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.isStatic = source.isStatic;
			Transform t = copy.transform;
			if ((object)parent != null)
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc._gameObject = copy;
				copy._components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform._children)
				CopyHierarchy(child.gameObject, t, map);
			return copy;
		}

		// registers the scripts and sends Awake/OnEnable, parents before children
		static void Activate(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour) EngineHost.OnComponentAdded(c);
			foreach (Transform child in go.transform._children.ToArray())
				Activate(child.gameObject);
		}

		static object CreateUninitialized(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				// base engine classes keep their own state (identity, owner, lifecycle)
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject)) continue;
				bool engineType = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(DeclaredInstance))
				{
					// Readonly fields of script types are still copied here when marked
					// [SerializeField]. Unity's serializer never keeps readonly fields, whatever
					// their attributes.
					if (f.IsInitOnly && !engineType && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!engineType && !IsSerialized(f)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializableType(f.FieldType);
		}

		// what the engine keeps in a saved object: simple values, object references, its own structs,
		// [Serializable] classes and structs, and arrays and lists of those
		static bool IsSerializableType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			// Arrays of arrays and lists of lists pass this recursion, so they are copied. Unity
			// does not serialize jagged arrays or nested lists.
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(type.GetGenericArguments()[0]);
			if (type.Assembly == typeof(Object).Assembly) return type.IsValueType || type == typeof(AnimationCurve);
			if (type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type)) return false;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			// A null field stays null in the copy. For a field of a [Serializable] script class,
			// Unity's serializer gives the copy a new instance instead.
			if (value == null) return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			object done;
			// Because of this lookup, two fields that share one array, list or [Serializable]
			// object still share one copy afterwards, and cycles end here. Unity's serializer
			// gives each field its own copy instead.
			if (map.TryGetValue(value, out done)) return done;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			AnimationCurve curve = value as AnimationCurve;
			if (curve != null)
			{
				AnimationCurve copy = new AnimationCurve(curve.keys);
				copy.preWrapMode = curve.preWrapMode;
				copy.postWrapMode = curve.postWrapMode;
				map[value] = copy;
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				object copy = Activator.CreateInstance(type, value);
				map[value] = copy;
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly)
			{
				object copy = CreateUninitialized(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(DeclaredInstance))
						if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}
	}
}
