using System;
using System.Collections.Generic;

/// <summary>
/// Small language helpers. InvokeEvent calls a delegate only when something is subscribed, so
/// callers can raise an event or a callback without a null check:
/// onFinish.InvokeEvent() or LangUtils.InvokeEvent(onFinish).
/// </summary>
public static class LangUtils
{
	public static void InvokeEvent(this Action action)
	{
		if (action != null)
			action();
	}

	public static void InvokeEvent<T>(this Action<T> action, T arg)
	{
		if (action != null)
			action(arg);
	}

	public static void InvokeEvent<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
			action(arg1, arg2);
	}

	public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
	{
		if (action != null)
			action(arg1, arg2, arg3);
	}

	public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
	{
		if (action != null)
			action(arg1, arg2, arg3, arg4);
	}

	/// <summary>
	/// The earlier of two dates, e.g. the first end among several price patches.
	/// </summary>
	public static DateTime GetEarliestDateTime(DateTime first, DateTime second)
	{
		return first <= second ? first : second;
	}

	/// <summary>
	/// Adds the items one by one through ICollection.Add, so a collection that hides Add with
	/// `new` (CachedList) gets its base Add, not the hiding one.
	/// </summary>
	public static void AddCollection<T>(ICollection<T> collection, IEnumerable<T> items)
	{
		foreach (T item in items)
			collection.Add(item);
	}
}
