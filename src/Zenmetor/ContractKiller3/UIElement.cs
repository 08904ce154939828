using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of every piece of menu UI made from a prefab: screens, side panels and plates. Create
	/// instantiates the prefab at a Resources path (or takes a cached instance of it) and activates
	/// it; Remove deactivates it and either destroys it or, when IsCached, hands it to the manager
	/// for the next Create of the same path. A missing prefab gives null.
	/// </summary>
	public class UIElement : MonoBehaviour
	{
		private Transform _cachedTransform;
		private string _resourcePath;
		private bool _active;
		private bool _cachingDisabled;
		private List<UIElement> _attachedElements;

		/// <summary>
		/// Keeps the cached instances; it lives as long as the application.
		/// </summary>
		public static UIElementManager manager
		{
			get { return UIElementManager.instance; }
		}

		public Transform cachedTransform
		{
			get
			{
				if (_cachedTransform == null)
				{
					_cachedTransform = transform;
				}
				return _cachedTransform;
			}
		}

		/// <summary>
		/// Creates the element of the prefab at path, at the root of the scene.
		/// </summary>
		public static T Create<T>(string path) where T : UIElement
		{
			return Create<T>(path, null);
		}

		/// <summary>
		/// Creates the element of the prefab at path under parent, in the parent's layer, so the NGUI
		/// camera that draws parent draws it too.
		/// </summary>
		public static T CreateNGUI<T>(string path, Transform parent) where T : UIElement
		{
			return Create<T>(path, parent);
		}

		/// <summary>
		/// Creates the element of a prefab held by the caller under parent; such an element is never
		/// cached.
		/// </summary>
		public static T CreateNGUI<T>(GameObject prefab, Transform parent) where T : UIElement
		{
			if (prefab == null)
			{
				return null;
			}
			return Place<T>(ElementOf(Utils.Instantiate(prefab), prefab.name), parent);
		}

		private static T Create<T>(string path, Transform parent) where T : UIElement
		{
			UIElement element = manager.TakeFromCache(path);
			if (element == null)
			{
				GameObject go = Utils.LoadAndInstantiate(path);
				if (go == null)
				{
					return null;
				}

				element = ElementOf(go, path);
				if (element == null)
				{
					return null;
				}
				element._resourcePath = path;
			}
			return Place<T>(element, parent);
		}

		private static UIElement ElementOf(GameObject go, string source)
		{
			UIElement element = go.GetComponent<UIElement>();
			if (element == null)
			{
				Debug.LogWarning("UIElement.Create: the prefab '" + source + "' has no UIElement");
				Object.Destroy(go);
			}
			return element;
		}

		private static T Place<T>(UIElement element, Transform parent) where T : UIElement
		{
			if (element == null)
			{
				return null;
			}

			if (parent != null)
			{
				element.gameObject.PlaceUnderAndApplyLayer(parent);
			}
			else
			{
				element.cachedTransform.parent = null;
			}

			element.Activate();

			T result = element as T;
			if (result == null)
			{
				Debug.LogWarning("UIElement.Create: the prefab '" + element.name + "' holds no " + typeof(T).Name);
			}
			return result;
		}

		/// <summary>
		/// Makes a tap on the element's first collider call its method callbackName (to show a
		/// hint); the widget of that collider, or null (HintForUIElement.AddHintHelper).
		/// </summary>
		protected UIWidget AddHintHelper(string callbackName)
		{
			return HintForUIElement.AddHintHelper(this, callbackName);
		}

		/// <summary>
		/// A cached element is kept, inactive, after Remove and reused by the next Create of its
		/// prefab.
		/// </summary>
		public virtual bool IsCached()
		{
			return false;
		}

		public bool IsActive()
		{
			return _active && gameObject.activeSelf;
		}

		/// <summary>
		/// Between activation (Create) and Remove.
		/// </summary>
		protected bool isActivated
		{
			get { return _active; }
		}

		/// <summary>
		/// The element is removed together with this one (e.g. a screen's side panel).
		/// </summary>
		public void AttachElement(UIElement element)
		{
			if (element == null)
			{
				return;
			}
			if (_attachedElements == null)
			{
				_attachedElements = new List<UIElement>();
			}
			if (!_attachedElements.Contains(element))
			{
				_attachedElements.Add(element);
			}
		}

		/// <summary>
		/// Deactivates the element (and the elements attached to it); then the manager keeps it when
		/// it IsCached, otherwise it is destroyed.
		/// </summary>
		public virtual void Remove()
		{
			RemoveAttachedElements();

			if (_active)
			{
				_active = false;
				OnDeactivate();
			}

			if (IsCached() && !_cachingDisabled && !string.IsNullOrEmpty(_resourcePath))
			{
				manager.PutToCache(_resourcePath, this);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Makes Remove destroy this element even though IsCached says it is kept (e.g. a screen
		/// left for a fight).
		/// </summary>
		protected void DisableCaching()
		{
			_cachingDisabled = true;
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		private void Activate()
		{
			gameObject.SetActive(true);
			_active = true;
			OnActivate();
		}

		private void RemoveAttachedElements()
		{
			if (_attachedElements == null)
			{
				return;
			}

			// Copied first: removing an element may attach or remove others.
			List<UIElement> attached = new List<UIElement>(_attachedElements);
			_attachedElements.Clear();
			foreach (UIElement element in attached)
			{
				// Elements already destroyed (e.g. a side panel that removed itself) are skipped.
				if (element != null && element._active)
				{
					element.Remove();
				}
			}
		}
	}
}
