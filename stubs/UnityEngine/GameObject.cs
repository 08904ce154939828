// Part of the engine stand-in (UnityEngine): a named object holding components, placed in a hierarchy by its Transform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		readonly Transform _transform;
		bool _activeSelf = true;
		internal bool _destroying;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			EngineHost.Register(this);
		}

		// a prefab's object: an asset, outside the scene, whose scripts don't run (Prefab.cs)
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components == null) return;
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return _tag; }
			// Any string is taken, and null or empty becomes "Untagged", unlike Unity, which
			// rejects a tag that is not defined in the project.
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			return _tag == tag;
		}

		public bool isStatic { get; set; }

		#region Activation

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf) return false;
				Transform parent = _transform._parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf/activeInHierarchy or SetActive")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_destroyed || _activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive) EngineHost.PropagateActivation(this, isActive);
		}

		internal void SetActiveSilently(bool value)
		{
			_activeSelf = value;
		}

		#endregion

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException("componentType");
			if (_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
			{
				Debug.LogError("AddComponent: '" + componentType.Name + "' is not a component type that can be added.");
				return null;
			}
			if (componentType == typeof(Transform)) return _transform;
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("AddComponent: " + componentType.Name + " allows only one per GameObject.");
				return null;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(require.m_Type0);
				AddRequired(require.m_Type1);
				AddRequired(require.m_Type2);
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			CreateSerializedFields(component, 0);
			component._gameObject = this;
			_components.Add(component);
			EngineHost.OnComponentAdded(component);
			return component;
		}

		// As the engine's serializer does, a new component's serialized fields of serializable classes, lists and arrays
		// hold empty values rather than null (to the serializer's depth limit).
		internal static void CreateSerializedFields(object target, int depth)
		{
			if (depth > 7) return;
			for (Type type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
			{
				foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized || field.GetValue(target) != null) continue;
					if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
					Type fieldType = field.FieldType;
					if (fieldType.IsArray)
					{
						field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
					}
					else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					{
						field.SetValue(target, Activator.CreateInstance(fieldType));
					}
					else if (fieldType.IsClass && !fieldType.IsAbstract && !fieldType.IsGenericType && fieldType.IsSerializable && !typeof(Object).IsAssignableFrom(fieldType)
						&& !typeof(Delegate).IsAssignableFrom(fieldType) && fieldType != typeof(string) && fieldType.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(fieldType);
						CreateSerializedFields(value, depth + 1);
						field.SetValue(target, value);
					}
				}
			}
		}

		void AddRequired(Type type)
		{
			if (type == null || GetComponent(type) != null) return;
			if (type.IsAbstract || type.IsInterface) return;
			AddComponent(type);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			CollectComponents(type, result);
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in _transform._children)
			{
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), false));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren<T>(false, results);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				t.gameObject.CollectComponents(type, result);
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return Cast<T>(GetComponentsInParent(typeof(T), false));
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInParent(typeof(T), includeInactive));
		}

		internal void CollectComponents(Type type, List<Component> result)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) result.Add(c);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy) return;
			CollectComponents(type, result);
			foreach (Transform child in _transform._children.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, result);
		}

		static T[] Cast<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
			return result;
		}

		#endregion

		#region Shortcuts

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		#endregion

		#region Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb._destroyed) continue;
				if (MessageTable.Send(mb, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			// The options argument is ignored, so a message with no receiver never logs an error,
			// unlike Unity, where RequireReceiver (also the default of the one-argument overload)
			// logs one.
			for (Transform t = _transform; (object)t != null; t = t._parent)
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.DontRequireReceiver);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			// Every level is sent with DontRequireReceiver, so a broadcast with no receiver never
			// logs an error, unlike Unity, which logs one under RequireReceiver (its default for
			// these overloads).
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in _transform._children.ToArray())
				child.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		#endregion

		#region Statics

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineHost.LiveGameObjects())
				{
					if ((object)go._transform._parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform t = go._transform.Find(path.Substring(slash + 1));
					if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just finds nothing here, while Unity throws for it.
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go._tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go._tag == tag && go.activeInHierarchy) result.Add(go);
			return result.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				// Cube, Plane and Quad all get a BoxCollider here, while in Unity Plane and Quad
				// get a MeshCollider.
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}

		#endregion

		internal override void DestroyNow()
		{
			EngineHost.DestroyGameObject(this);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
