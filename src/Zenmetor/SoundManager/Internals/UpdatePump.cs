/*
 * Lazily creates one GameObject, kept across scene loads, whose behaviour raises a per-frame event
 * and a level-loaded event. It also gives the sound code a real-time clock that leaves out time
 * the application spent paused. Destroy removes the object and clears the instance, so the next
 * Instance access creates a fresh one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.SoundManager.Internals
{
	public static class UpdatePump
	{
		public static IUpdatePump Instance {
			get {
				if (_instance == null) {
					_object = new GameObject("ZZZ_MessagePump");
					GameObject.DontDestroyOnLoad(_object);
					_instance = _object.AddComponent<UpdatePumpBehaviour>() as IUpdatePump;
				}
				return _instance;
			}
		}

		public static void Destroy()
		{
			GameObject.DestroyImmediate(_object);
			_instance = null;
		}

		private static IUpdatePump _instance;
		private static GameObject _object;
	}
	

	public class UpdatePumpBehaviour : MonoBehaviour, IUpdatePump
	{
		private class EventImplementation: IEvent
		{
			/// <summary>
			/// Adds and removes are queued and applied at the start of the next CallHandlers, so
			/// handlers can hook or unhook during a dispatch without breaking the loop. Each call
			/// also cancels the opposite pending request, so the last call wins. Because handlers
			/// are kept in a set, one added twice runs once.
			/// </summary>
			public void AddHandler (Action handler) {
				_toAdd.Add (handler);
				_toRemove.Remove (handler);
			}

			public void RemoveHandler(Action handler) {
				_toRemove.Add (handler);
				_toAdd.Remove (handler);
			}

			public void CallHandlers() {
				foreach (Action handler in _toAdd) {
					_handlers.Add (handler);
				}
				_toAdd.Clear ();
				foreach (Action handler in _toRemove) {
					_handlers.Remove(handler);
				}
				_toRemove.Clear ();
                
                foreach (Action handler in _handlers) {
					handler();
				}
			}

			private HashSet<Action> _handlers = new HashSet<Action>();
			private HashSet<Action> _toAdd = new HashSet<Action>();
			private HashSet<Action> _toRemove = new HashSet<Action>();
		}

		private EventImplementation _updateEvent = new EventImplementation();
		private EventImplementation _levelLoadedEvent = new EventImplementation();
		private float _timeDifference;

		private float _pauseStartedTime;

		public IEvent updateEvent {
			get {
				return _updateEvent;
			}
		}

		public IEvent levelLoadedEvent {
			get {
				return _levelLoadedEvent;
			}
		}

		//using stable realtimeSinceStartup for everything sound manager related
		public float realGameTime {
			get {
				return Time.realtimeSinceStartup - _timeDifference;
			}
		}

		public void Update() {
			this._updateEvent.CallHandlers ();
		}

		public void OnLevelWasLoaded(int level) {
			this._levelLoadedEvent.CallHandlers ();
		}

		public void OnApplicationPause(bool isPaused)
		{
			if (isPaused) {
				_pauseStartedTime = Time.realtimeSinceStartup;
			} else {
				// Example: pausing at 100 s and resuming at 130 s adds 30, so at real 131 s
				// realGameTime reads 101.
				_timeDifference += Time.realtimeSinceStartup - _pauseStartedTime;
			}
		}
	}
}
