using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps the removed UIElements that are cached, inactive and parented under its own object, by
	/// the prefab path they were made from. The object lives across scene loads, in a layer that no
	/// camera draws.
	/// </summary>
	public class UIElementManager : MonoBehaviour
	{
		private const string OBJECT_NAME = "UIElementManager";
		private const string HIDDEN_LAYER = "Invisible";

		private static UIElementManager _instance;

		private readonly Dictionary<string, Stack<UIElement>> _cache = new Dictionary<string, Stack<UIElement>>();

		public static UIElementManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject(OBJECT_NAME);
					go.layer = LayerMask.NameToLayer(HIDDEN_LAYER);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<UIElementManager>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Destroys every cached element; with unloadAssets the assets no longer used are released
		/// too.
		/// </summary>
		public void ClearCache(bool unloadAssets)
		{
			foreach (Stack<UIElement> elements in _cache.Values)
			{
				foreach (UIElement element in elements)
				{
					if (element != null)
					{
						Destroy(element.gameObject);
					}
				}
			}
			_cache.Clear();

			if (unloadAssets)
			{
				Resources.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// A cached element of the prefab at path, or null when there is none.
		/// </summary>
		public UIElement TakeFromCache(string path)
		{
			Stack<UIElement> elements;
			if (string.IsNullOrEmpty(path) || !_cache.TryGetValue(path, out elements))
			{
				return null;
			}

			while (elements.Count > 0)
			{
				UIElement element = elements.Pop();
				// An element destroyed with its scene or by hand is dropped.
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		public void PutToCache(string path, UIElement element)
		{
			Stack<UIElement> elements;
			if (!_cache.TryGetValue(path, out elements))
			{
				elements = new Stack<UIElement>();
				_cache.Add(path, elements);
			}

			element.gameObject.SetActive(false);
			element.gameObject.PlaceUnder(transform);
			elements.Push(element);
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
