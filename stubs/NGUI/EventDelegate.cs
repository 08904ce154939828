// Part of the NGUI stand-in: a callback that NGUI components keep in lists (onClick, onChange, onFinished). A prefab
// keeps one as its target component and method name: {"_target": "#", "_methodName": "OnOK"}, and the object that it
// passes to a method of one parameter, if any ("_parameter": "#Page").
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	private Callback _callback;
	[SerializeField] private MonoBehaviour _target;
	[SerializeField] private string _methodName;
	[SerializeField] private GameObject _parameter;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	/// <summary>
	/// Calls the parameterless method of that name on the target (public or not) when executed.
	/// </summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		_target = target;
		_methodName = methodName;
	}

	public MonoBehaviour target { get { return _callback != null ? _callback.Target as MonoBehaviour : _target; } }

	public string methodName { get { return _callback != null ? _callback.Method.Name : _methodName; } }

	public bool isValid
	{
		get { return _callback != null || (_target != null && !string.IsNullOrEmpty(_methodName)); }
	}

	/// <summary>
	/// Runs the callback; false when there is nothing to call.
	/// </summary>
	public bool Execute()
	{
		if (_callback != null)
		{
			_callback();
			return true;
		}
		if (_target == null || string.IsNullOrEmpty(_methodName))
		{
			return false;
		}
		// a saved delegate names the script it calls; a prefab's "#path" names only the object, so where the target
		// lacks the method it is the first of the object's scripts that has it
		List<MonoBehaviour> scripts = new List<MonoBehaviour> { _target };
		scripts.AddRange(_target.GetComponents<MonoBehaviour>());
		System.Type[] parameterTypes = _parameter != null ? new[] { typeof(GameObject) } : System.Type.EmptyTypes;
		foreach (MonoBehaviour script in scripts)
		{
			MethodInfo method = script.GetType().GetMethod(_methodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
			if (method != null)
			{
				method.Invoke(script, _parameter != null ? new object[] { _parameter } : null);
				return true;
			}
		}
		Debug.LogError("EventDelegate: no method " + _methodName + "() on " + _target.name);
		return false;
	}

	/// <summary>
	/// Runs every delegate of the list in order. The list may change while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
			}
			if (i < list.Count && list[i] == del)
			{
				++i;
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del._callback == callback)
			{
				return del;
			}
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev))
		{
			list.Add(ev);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i]._callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
