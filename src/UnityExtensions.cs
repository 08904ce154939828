/*
 * Static extension helpers: chainable Transform setters that rebuild a position, local position or
 * scale with one component replaced, plus child and transform resets, a shader keyword adder,
 * random picking from collections, enum cycling and a Zip. The GetRandom overloads all end up in
 * the IList version, and Zip checks its arguments before handing off to a separate iterator
 * method.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public static class UnityExtensions
{
    public static Transform SetPosition(this Transform t, float x, float y, float z)
    {
        t.position = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Vector3 is a struct, so the position is read, rebuilt and assigned back whole; the transform
    /// is returned so calls chain, e.g. t.SetX(1).SetY(2).
    /// </summary>
    public static Transform SetX(this Transform t, float x)
    {
        var pos = t.position;
        t.position = new Vector3(x, pos.y, pos.z);
        return t;
    }

    public static Transform SetY(this Transform t, float y)
    {
        var pos = t.position;
        t.position = new Vector3(pos.x, y, pos.z);
        return t;
    }

    public static Transform SetZ(this Transform t, float z)
    {
        var pos = t.position;
        t.position = new Vector3(pos.x, pos.y, z);
        return t;
    }

    public static Transform SetLocalPosition(this Transform t, float x, float y, float z)
    {
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Same pattern as SetX, but relative to the parent through localPosition.
    /// </summary>
    public static Transform SetLocalX(this Transform t, float x)
    {
        var pos = t.localPosition;
        t.localPosition = new Vector3(x, pos.y, pos.z);
        return t;
    }

    public static Transform SetLocalY(this Transform t, float y)
    {
        var pos = t.localPosition;
        t.localPosition = new Vector3(pos.x, y, pos.z);
        return t;
    }

    public static Transform SetLocalZ(this Transform t, float z)
    {
        var pos = t.localPosition;
        t.localPosition = new Vector3(pos.x, pos.y, z);
        return t;
    }

    public static Transform SetLocalScale(this Transform t, float x, float y, float z)
    {
        t.localScale = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Uniform scale: SetLocalScale(2) gives (2, 2, 2).
    /// </summary>
    public static Transform SetLocalScale(this Transform t, float xyz)
    {
        t.localScale = new Vector3(xyz, xyz, xyz);
        return t;
    }

    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0)
        {
            var child = t.GetChild(0);
            // Deactivating hides the child at once, before its destruction takes effect.
            child.gameObject.SetActive(false);
            // Destroy only takes effect at the end of the frame, so detaching here is what lowers
            // childCount; without it GetChild(0) would keep returning the same child and the loop
            // would never end.
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Puts the transform at its parent's origin with unit scale and no rotation.
    /// </summary>
    public static void Reset(this Transform t)
    {
        t.localPosition = UnityEngine.Vector3.zero;
        t.localScale = UnityEngine.Vector3.one;
        t.localRotation = UnityEngine.Quaternion.identity;
    }

    public static void EnableKeyword(this Material m, string keyword)
    {
        // Copying into a HashSet keeps a keyword that is already enabled from being listed twice.
        var set = new HashSet<string>(m.shaderKeywords);
        set.Add(keyword);
        m.shaderKeywords = set.ToArray();
    }


    public static T GetRandom<T>(this IEnumerable<T> en)
    {
        return GetRandom(en.ToArray());
    }

    /// <summary>
    /// Lets callers pick among loose arguments, e.g. GetRandom(a, b, c); the IEnumerable overload
    /// also lands here, since its array matches this parameter exactly.
    /// </summary>
    public static T GetRandom<T>(params T[] array)
    {
        return GetRandom((IList<T>)array);
    }

    public static T GetRandom<T>(this List<T> list)
    {
        return GetRandom((IList<T>)list);
    }

    public static T GetRandom<T>(this IList<T> list)
    {
        // An empty list yields default(T), e.g. null for reference types, instead of throwing.
        if (list.Count == 0)
            return default(T);
        // The integer Random.Range excludes its upper bound, so for Count 3 r is 0, 1 or 2.
        int r = UnityEngine.Random.Range(0, list.Count);
        return list[r];
    }

    public static T Next<T>(this T e) where T : struct, IConvertible
    {
        var arr = (T[])Enum.GetValues(e.GetType());
        // IndexOf gives -1 for a value the enum does not define, so that case maps to the first
        // value.
        var index = Array.IndexOf(arr, e);
        // Wraps around: with three values, index 2 gives (2 + 1) % 3 = 0, the first value.
        var nextIndex = (index + 1) % arr.Length;
        return arr[nextIndex];
    }

    /// <summary>
    /// Replacement for System.Linq.Zip. Arguments are checked right away; the pairs are
    /// produced lazily and stop at the end of the shorter sequence.
    /// </summary>
    public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second,
                                                                     Func<TFirst, TSecond, TResult> resultSelector)
    {
        if (first == null)
            throw new ArgumentNullException("first");
        if (second == null)
            throw new ArgumentNullException("second");
        if (resultSelector == null)
            throw new ArgumentNullException("resultSelector");
        return CreateZipIterator(first, second, resultSelector);
    }

    private static IEnumerable<TResult> CreateZipIterator<TFirst, TSecond, TResult>(IEnumerable<TFirst> first,
                                                                                    IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> selector)
    {
        using (IEnumerator<TFirst> enumerator1 = first.GetEnumerator())
        {
            using (IEnumerator<TSecond> enumerator2 = second.GetEnumerator())
            {
                // Short-circuit: once the first sequence ends the second is not advanced; the
                // using blocks dispose both enumerators when iteration finishes or the caller
                // stops early.
                while (enumerator1.MoveNext() && enumerator2.MoveNext())
                    yield return selector(enumerator1.Current, enumerator2.Current);
            }
        }
    }
}
