// Part of the NGUI stand-in: helpers on game objects (components, layers, activation, depth).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// The component of type T on go, added when there is none.
	/// </summary>
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>
	/// The first component of type T on go or on one of its parents; null when there is none.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	/// <summary>
	/// Every active and enabled component of type T in the loaded objects.
	/// </summary>
	public static T[] FindActive<T>() where T : Component
	{
		List<T> active = new List<T>();
		foreach (T comp in Object.FindObjectsOfType<T>())
		{
			Behaviour behaviour = comp as Behaviour;
			if (comp.gameObject.activeInHierarchy && (behaviour == null || behaviour.enabled))
			{
				active.Add(comp);
			}
		}
		return active.ToArray();
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	/// <summary>
	/// Puts go and everything under it on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		SetChildLayer(go.transform, layer);
	}

	/// <summary>
	/// Puts everything under t (not t itself) on the layer.
	/// </summary>
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	/// <summary>
	/// Adds adjustment to the depth of every panel and widget on go and under it, inactive ones included.
	/// </summary>
	public static void AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null)
		{
			return;
		}
		foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true))
		{
			panel.depth += adjustment;
		}
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
		{
			widget.depth += adjustment;
		}
	}
}
