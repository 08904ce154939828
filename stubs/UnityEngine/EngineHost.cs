// Part of the engine stand-in (UnityEngine): not an engine type. The frame loop and the object registry that
// the engine itself would run; the host program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		sealed class InvokeEntry
		{
			internal MonoBehaviour Target;
			internal string Method;
			internal float Due;
			internal float Repeat;
		}

		sealed class PendingDestroy
		{
			internal Object Target;
			internal float Due;
		}

		static readonly List<GameObject> _gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
		static bool _inEndOfFrame;
		static string _pendingLevelName;
		static int _pendingLevelIndex;
		static bool _levelPending;

		static string _resourcesPath;
		static string _persistentDataPath;

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>How many exceptions the game's scripts have thrown (each is logged, and the frame goes on).</summary>
		public static int ExceptionCount { get; internal set; }

		/// <summary>The folder Resources.Load reads from (default: "Resources" beside the binaries).</summary>
		public static string ResourcesPath
		{
			get { return _resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { _resourcesPath = value; }
		}

		/// <summary>Application.persistentDataPath (default: $GAME_DATA_PATH, else "game-data" in the temp folder).</summary>
		public static string PersistentDataPath
		{
			get
			{
				if (_persistentDataPath != null) return _persistentDataPath;
				string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				return !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "game-data");
			}
			set
			{
				_persistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		#region Frame

		/// <summary>Runs one frame: pending Starts, Update, due invokes and coroutines, LateUpdate,
		/// end-of-frame routines, deferred destroys; then advances Time.</summary>
		public static void RunFrame()
		{
			// This loop calls no FixedUpdate or OnGUI and steps no physics, unlike Unity, whose
			// frame also sends those messages; scripts that rely on them get no calls here.
			RunPendingStarts();

			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!mb._started || !mb.isActiveAndEnabled) continue;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.Update != null) MessageTable.Call(mb, table.Update);
			}

			RunInvokes();
			ResumeCoroutines(false);

			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!mb._started || !mb.isActiveAndEnabled) continue;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.LateUpdate != null) MessageTable.Call(mb, table.LateUpdate);
			}

			_inEndOfFrame = true;
			try
			{
				ResumeCoroutines(true);
			}
			finally
			{
				_inEndOfFrame = false;
			}

			RunDestroys();
			if (_levelPending) LoadPendingLevel();
			Time.Advance();
		}

		static void RunPendingStarts()
		{
			// a Start may add objects whose Start must also run before the first Update
			bool ran = true;
			while (ran)
			{
				ran = false;
				foreach (MonoBehaviour mb in _behaviours.ToArray())
				{
					if (mb._started || !mb._awoken || !mb.isActiveAndEnabled) continue;
					mb._started = true;
					ran = true;
					MessageTable table = MessageTable.For(mb.GetType());
					if (table.Start == null) continue;
					IEnumerator routine = MessageTable.Call(mb, table.Start) as IEnumerator;
					if (routine != null && !mb._destroyed) StartCoroutine(mb, routine, null);
				}
			}
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in _invokes.ToArray())
			{
				if (!_invokes.Contains(entry)) continue;
				if (entry.Target._destroyed)
				{
					_invokes.Remove(entry);
					continue;
				}
				if (Time.time + 1E-4f < entry.Due) continue;
				if (entry.Repeat > 0f) entry.Due += entry.Repeat;
				else _invokes.Remove(entry);
				if (!MessageTable.Send(entry.Target, entry.Method, null))
					Debug.LogError("Trying to Invoke method: " + entry.Target.GetType().Name + "." + entry.Method + " couldn't be called.");
			}
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy pending in _destroys.ToArray())
			{
				if (Time.time + 1E-4f < pending.Due) continue;
				_destroys.Remove(pending);
				if (!pending.Target._destroyed) pending.Target.DestroyNow();
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_destroys.Add(new PendingDestroy { Target = obj, Due = Time.time + Math.Max(0f, delay) });
		}

		#endregion

		#region Application events

		/// <summary>Sends OnApplicationPause(paused) to every live script.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._destroyed || !mb._awoken) continue;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.OnApplicationPause != null) MessageTable.Call(mb, table.OnApplicationPause, paused);
			}
		}

		/// <summary>Sends OnApplicationQuit to every live script.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._destroyed || !mb._awoken) continue;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.OnApplicationQuit != null) MessageTable.Call(mb, table.OnApplicationQuit);
			}
		}

		internal static void RequestLevel(string name, int index, bool additive)
		{
			if (additive)
			{
				Application.SetLoadedLevel(name, index);
				return;
			}
			_pendingLevelName = name;
			_pendingLevelIndex = index;
			_levelPending = true;
		}

		// the scenes themselves don't exist here: loading one destroys what isn't kept, as the engine does
		static void LoadPendingLevel()
		{
			_levelPending = false;
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (go._destroyed || go._dontDestroyOnLoad || (object)go.transform._parent != null) continue;
				go.DestroyNow();
			}
			Application.SetLoadedLevel(_pendingLevelName, _pendingLevelIndex);
			Time.OnLevelLoaded();
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._destroyed || !mb._awoken) continue;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.OnLevelWasLoaded != null) MessageTable.Call(mb, table.OnLevelWasLoaded, _pendingLevelIndex);
			}
		}

		/// <summary>Destroys every object and resets time and all static state of the stand-in.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed && (object)go.transform._parent == null) go.DestroyNow();
			}
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed) go.DestroyNow();
			}
			foreach (ScriptableObject so in _scriptableObjects.ToArray()) so.DestroyNow();
			_gameObjects.Clear();
			_behaviours.Clear();
			_scriptableObjects.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_inEndOfFrame = false;
			_levelPending = false;
			_pendingLevelName = null;
			QuitRequested = false;
			ExceptionCount = 0;
			_resourcesPath = null;
			_persistentDataPath = null;
			Time.ResetState();
			Application.ResetState();
			PlayerPrefs.Unload();
			Resources.ResetState();
			Random.ResetState();
			Screen.ResetState();
			QualitySettings.ResetState();
			RenderSettings.ResetState();
			Shader.ResetState();
			Social.ResetState();
		}

		#endregion

		#region Registry

		internal static void Register(GameObject go)
		{
			_gameObjects.Add(go);
		}

		internal static void Register(ScriptableObject so)
		{
			_scriptableObjects.Add(so);
		}

		internal static void Unregister(ScriptableObject so)
		{
			_scriptableObjects.Remove(so);
		}

		internal static GameObject[] LiveGameObjects()
		{
			return _gameObjects.ToArray();
		}

		internal static IEnumerable<Object> FindLiveObjects(Type type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (ScriptableObject so in _scriptableObjects.ToArray())
					if (!so._destroyed && type.IsInstanceOfType(so)) yield return so;
				if (type != typeof(Object)) yield break;
			}
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		#endregion

		#region Lifecycle

		internal static void OnComponentAdded(Component component)
		{
			MonoBehaviour mb = component as MonoBehaviour;
			if ((object)mb == null) return;
			_behaviours.Add(mb);
			if (mb.gameObject.activeInHierarchy) Awaken(mb);
		}

		// Awake, then OnEnable when enabled
		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb._awoken && !mb._destroyed)
			{
				mb._awoken = true;
				MessageTable table = MessageTable.For(mb.GetType());
				if (table.Awake != null) MessageTable.Call(mb, table.Awake);
			}
			if (mb._enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) CallOnEnable(mb);
		}

		static void CallOnEnable(MonoBehaviour mb)
		{
			if (mb._enableSent) return;
			mb._enableSent = true;
			MessageTable table = MessageTable.For(mb.GetType());
			if (table.OnEnable != null) MessageTable.Call(mb, table.OnEnable);
		}

		static void CallOnDisable(MonoBehaviour mb)
		{
			if (!mb._enableSent) return;
			mb._enableSent = false;
			MessageTable table = MessageTable.For(mb.GetType());
			if (table.OnDisable != null) MessageTable.Call(mb, table.OnDisable);
		}

		internal static void OnEnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour mb = behaviour as MonoBehaviour;
			if ((object)mb == null || mb._destroyed || (object)mb.gameObject == null) return;
			if (!mb.gameObject.activeInHierarchy) return;
			if (mb._enabled) Awaken(mb);
			else CallOnDisable(mb);
		}

		internal static void PropagateActivation(GameObject go, bool active)
		{
			if (go._destroyed) return;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb._destroyed) continue;
				if (active)
				{
					if (go.activeInHierarchy) Awaken(mb);
				}
				else
				{
					CallOnDisable(mb);
					StopAllCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child.gameObject.activeSelf) PropagateActivation(child.gameObject, active);
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed || go._destroying) return;
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (GameObject g in all) g._destroying = true;
			if (go.activeInHierarchy)
			{
				foreach (GameObject g in all)
					foreach (Component c in g._components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && !mb._destroyed) CallOnDisable(mb);
					}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb._destroyed) continue;
					StopAllCoroutines(mb);
					CancelInvoke(mb, null);
					if (mb._awoken)
					{
						MessageTable table = MessageTable.For(mb.GetType());
						if (table.OnDestroy != null) MessageTable.Call(mb, table.OnDestroy);
					}
				}
			}
			Transform parent = go.transform._parent;
			if ((object)parent != null) parent._children.Remove(go.transform);
			go.transform._parent = null;
			foreach (GameObject g in all)
			{
				foreach (Component c in g._components)
				{
					c._destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null) _behaviours.Remove(mb);
				}
				g._destroyed = true;
				_gameObjects.Remove(g);
			}
		}

		static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform._children.ToArray())
				CollectHierarchy(child.gameObject, all);
		}

		internal static void DestroyComponent(Component component)
		{
			if (component._destroyed) return;
			if (component is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			MonoBehaviour mb = component as MonoBehaviour;
			if ((object)mb != null)
			{
				CallOnDisable(mb);
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
				if (mb._awoken)
				{
					MessageTable table = MessageTable.For(mb.GetType());
					if (table.OnDestroy != null) MessageTable.Call(mb, table.OnDestroy);
				}
				_behaviours.Remove(mb);
			}
			if ((object)component.gameObject != null) component.gameObject._components.Remove(component);
			component._destroyed = true;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner._destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		// runs the routine up to its next yield and records what it waits for
		static void Step(Coroutine co)
		{
			while (!co._done)
			{
				co._wait = Coroutine.WaitKind.None;
				co._waitingOn = null;
				bool more;
				try
				{
					more = co._routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (co._done) return;
				if (!more)
				{
					Finish(co);
					return;
				}
				object current = co._routine.Current;
				if (current == null)
				{
					co._wait = Coroutine.WaitKind.NextFrame;
					co._resumeFrame = Time.frameCount + 1;
					return;
				}
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
				{
					co._wait = Coroutine.WaitKind.Seconds;
					co._resumeFrame = Time.frameCount + 1;
					co._resumeTime = Time.time + seconds._seconds;
					return;
				}
				if (current is WaitForEndOfFrame)
				{
					co._wait = Coroutine.WaitKind.EndOfFrame;
					co._resumeFrame = _inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
					return;
				}
				Coroutine other = current as Coroutine;
				if (other != null)
				{
					if (other._done) continue;
					co._wait = Coroutine.WaitKind.Routine;
					co._waitingOn = other;
					return;
				}
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					Coroutine child = new Coroutine(co._owner, nested, null);
					child._parent = co;
					_coroutines.Add(child);
					Step(child);
					if (child._done || co._done) continue;
					co._wait = Coroutine.WaitKind.Routine;
					co._waitingOn = child;
					return;
				}
				// any other value waits one frame
				co._wait = Coroutine.WaitKind.NextFrame;
				co._resumeFrame = Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co._done = true;
			_coroutines.Remove(co);
			foreach (Coroutine waiter in _coroutines.ToArray())
			{
				if (waiter._done || waiter._wait != Coroutine.WaitKind.Routine || waiter._waitingOn != co) continue;
				Step(waiter);
			}
		}

		static void Kill(Coroutine co)
		{
			if (co._done) return;
			co._done = true;
			_coroutines.Remove(co);
			// a routine's nested routines end with it
			foreach (Coroutine child in _coroutines.ToArray())
				if (child._parent == co) Kill(child);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done) continue;
				if (co._owner._destroyed)
				{
					Kill(co);
					continue;
				}
				bool due;
				switch (co._wait)
				{
					case Coroutine.WaitKind.NextFrame:
						due = !endOfFrame && Time.frameCount >= co._resumeFrame;
						break;
					case Coroutine.WaitKind.Seconds:
						due = !endOfFrame && Time.frameCount >= co._resumeFrame && Time.time + 1E-4f >= co._resumeTime;
						break;
					case Coroutine.WaitKind.EndOfFrame:
						due = endOfFrame && Time.frameCount >= co._resumeFrame;
						break;
					default:
						due = false;
						break;
				}
				if (due) Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done || (object)co._owner != owner) continue;
				bool match;
				if (coroutine != null) match = co == coroutine;
				else if (routine != null) match = co._routine == routine;
				else match = co._methodName == methodName || (co._parent == null && IteratorMethodName(co._routine) == methodName);
				if (match) Kill(co);
			}
		}

		// "<Name>d__3" -> "Name": the method a compiler-made iterator comes from
		static string IteratorMethodName(IEnumerator routine)
		{
			string typeName = routine.GetType().Name;
			if (typeName.Length < 2 || typeName[0] != '<') return null;
			int end = typeName.IndexOf('>');
			return end > 1 ? typeName.Substring(1, end - 1) : null;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in _coroutines.ToArray())
				if (!co._done && co._owner == (object)owner) Kill(co);
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour target, string methodName, float delay, float repeatRate)
		{
			_invokes.Add(new InvokeEntry { Target = target, Method = methodName, Due = Time.time + delay, Repeat = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName)
		{
			_invokes.RemoveAll(e => e.Target == (object)target && (methodName == null || e.Method == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour target, string methodName)
		{
			return _invokes.Exists(e => e.Target == (object)target && (methodName == null || e.Method == methodName));
		}

		#endregion
	}
}
