using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A light and a value for it: how far it is from whoever the lights are collected for.
	/// </summary>
	public class LightDistStruct
	{
		public LightDistStruct(Light key, float value)
		{
			Key = key;
			Value = value;
		}

		public Light Key { get; private set; }

		public float Value { get; set; }

		public Transform KeyTransform
		{
			get { return Key != null ? Key.transform : null; }
		}
	}

	/// <summary>
	/// Gathers the lights that light an object (its real-time lighting is the shader's part, set up
	/// by RealLightSetup from these).
	/// </summary>
	public abstract class LightDataCollector : MonoBehaviour
	{
		public abstract List<LightDistStruct> GetLights();

		public abstract Color GetAmbient();

		public abstract Light GetGlobalLight();

		/// <summary>
		/// Measures every light's distance from this object and puts the nearest first; lights that
		/// are gone are dropped.
		/// </summary>
		protected void SortLights()
		{
			List<LightDistStruct> lights = GetLights();
			lights.RemoveAll(l => l.Key == null);
			foreach (LightDistStruct light in lights)
				light.Value = (light.KeyTransform.position - transform.position).magnitude;
			lights.Sort((a, b) => a.Value.CompareTo(b.Value));
		}
	}
}
