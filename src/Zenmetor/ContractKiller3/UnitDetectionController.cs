using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Turns what the units see into news: the first time a unit sees an object of one of the tracked
	/// kinds (the player, a corpse), everyone is told that the unit spotted it.
	/// </summary>
	public class UnitDetectionController : MonoBehaviour, IObjectDetectionController
	{
		readonly List<Type> _objectTypes = new List<Type>();
		readonly HashSet<KeyValuePair<UnityEngine.Object, GameObject>> _detected = new HashSet<KeyValuePair<UnityEngine.Object, GameObject>>();

		public void Init(List<Type> objectsTypes)
		{
			_objectTypes.Clear();
			_objectTypes.AddRange(objectsTypes);
			_detected.Clear();
		}

		public void DetectObject(UnityEngine.Object detector, GameObject detectedObject)
		{
			if (detectedObject == null || !IsTracked(detectedObject))
				return;

			if (!_detected.Add(new KeyValuePair<UnityEngine.Object, GameObject>(detector, detectedObject)))
				return;

			GameMessenger.Get<MessageUnitSpottedObject>().Send(detector, detectedObject);
		}

		bool IsTracked(GameObject obj)
		{
			foreach (Type type in _objectTypes)
			{
				if (obj.GetComponent(type) != null)
					return true;
			}
			return false;
		}
	}
}
