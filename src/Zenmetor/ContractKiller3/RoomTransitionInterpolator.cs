/*
 * Fades out a previous room's lights after a room change by shrinking their range to zero over
 * TRANSITION_LENGTH seconds. Interpolate creates a new GameObject with this component and calls
 * Init. Init records the lights named "Global" or containing "Real", together with their original
 * ranges. A door-closed message decides whether the object is later destroyed or only deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RoomTransitionInterpolator : MonoBehaviour, Message.ISubscriber, MessageDoorClosed.ISubscriber
	{
		private const float TRANSITION_LENGTH = 1.0f;

		private Room _prevRoom;
		private float _timeToFinishTransition;
		private Dictionary<Light, float> _lightsDitionary;
		private bool _doorClosed;

		


		public void Init(Room prev, Room current)
		{
			_prevRoom = prev;
			_timeToFinishTransition = TRANSITION_LENGTH;
			CollectLights();
		}

		public static void Interpolate(Room prev, Room current)
		{
			// Awake runs inside AddComponent on the new active object, so the door-closed
			// subscription exists before Init.
			var go = new GameObject().AddComponent<RoomTransitionInterpolator>();
			go.Init(prev, current);
		}

		void Update()
		{
			_timeToFinishTransition -= Time.deltaTime;
			// t runs from 1 down to 0. For example, 0.25 s into the fade t is 0.75, and a light
			// with range 8 gets range 6.
			float t = _timeToFinishTransition / TRANSITION_LENGTH;
			// After the fade the object is deactivated, or destroyed if a door has closed. The lights
			// keep their last range until OnDestroy restores it.
			if (t < 0)
			{
				if (_doorClosed)
				{
					Destroy(gameObject);
					return;
				}
				gameObject.SetActive(false);
				return;
			}

			t = Mathf.Clamp01(t);

			foreach (var kvp in _lightsDitionary)
			{
				kvp.Key.range = Mathf.Lerp(0, kvp.Value, t);
			}
		}

		private void CollectLights()
		{
			Light[] lights = _prevRoom.GetComponentsInChildren<Light>(true);
			_lightsDitionary = new Dictionary<Light, float>();
			for (int i = 0; i < lights.Length; i++)
			{
				// Lights are matched by name only: a name of exactly "Global", or any name
				// containing "Real".
				if (lights[i].name == "Global" || lights[i].name.Contains("Real"))
				{
					_lightsDitionary.Add(lights[i], lights[i].range);
				}
			}
		}

		void Awake()
		{
			GameMessenger.Get<MessageDoorClosed>().Subscribe(this);
		}

		public void OnDoorClosed(Room room)
		{
			// Unsubscribing first means only the first door-closed message is handled.
			GameMessenger.UnsubscribeFromAll(this);
			_doorClosed = true;
			// Destroys the object now if the fade has already ended, otherwise when the fade ends.
			if (_timeToFinishTransition / TRANSITION_LENGTH < 0)
			{
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
            foreach (var kvp in _lightsDitionary)
            {
                if (kvp.Key != null)
                {
                    kvp.Key.range = kvp.Value;
                }
            }
            _lightsDitionary.Clear();
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
