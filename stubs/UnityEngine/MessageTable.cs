// Part of the engine stand-in (UnityEngine): finds the scripts' engine messages (Awake, Update...) by name, cached per type, and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class MessageTable
	{
		const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Dictionary<Type, MessageTable> _tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<string, MethodInfo> _named = new Dictionary<string, MethodInfo>();

		internal MethodInfo Awake;
		internal MethodInfo OnEnable;
		internal MethodInfo Start;
		internal MethodInfo Update;
		internal MethodInfo LateUpdate;
		internal MethodInfo OnDisable;
		internal MethodInfo OnDestroy;
		internal MethodInfo OnApplicationPause;
		internal MethodInfo OnApplicationQuit;
		internal MethodInfo OnLevelWasLoaded;

		internal static MessageTable For(Type type)
		{
			lock (_tables)
			{
				MessageTable table;
				if (!_tables.TryGetValue(type, out table))
				{
					table = new MessageTable();
					table.Awake = Find(type, "Awake", Type.EmptyTypes);
					table.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
					table.Start = Find(type, "Start", Type.EmptyTypes);
					table.Update = Find(type, "Update", Type.EmptyTypes);
					table.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
					table.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
					table.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
					table.OnApplicationPause = Find(type, "OnApplicationPause", new[] { typeof(bool) });
					table.OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
					table.OnLevelWasLoaded = Find(type, "OnLevelWasLoaded", new[] { typeof(int) });
					_tables[type] = table;
				}
				return table;
			}
		}

		// The most derived declaration, private ones in base classes included; engine classes are not searched.
		static MethodInfo Find(Type type, string name, Type[] parameters)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, DeclaredInstance, null, parameters, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
			}
			return null;
		}

		// a method for SendMessage/Invoke/StartCoroutine(string): no parameter, or one parameter that takes the value
		static MethodInfo FindNamed(Type type, string name, object value)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + (value == null ? "-" : value.GetType().FullName);
			lock (_named)
			{
				MethodInfo found;
				if (_named.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
					{
						if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 0 && found == null) found = m;
						else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
						{
							found = m;
							if (value != null) break;
						}
					}
				}
				_named[key] = found;
				return found;
			}
		}

		internal static object Call(object target, MethodInfo method, params object[] args)
		{
			if (method == null) return null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		static object[] Args(MethodInfo method, object value)
		{
			return method.GetParameters().Length == 0 ? new object[0] : new[] { value };
		}

		internal static bool Send(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo m = FindNamed(target.GetType(), methodName, value);
			if (m == null) return false;
			Call(target, m, Args(m, value));
			return true;
		}

		internal static bool HasMethod(MonoBehaviour target, string methodName)
		{
			return FindNamed(target.GetType(), methodName, null) != null;
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo m = FindNamed(target.GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Call(target, m, Args(m, value)) as IEnumerator;
		}
	}
}
