/*
 * Supplies a fixed ambient color and the lights found active at Awake, each paired with a Value of
 * 0, and reports no global light.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TestLightDataCollector : LightDataCollector
	{
		public Color Ambient;
		private List<LightDistStruct> _lights = new List<LightDistStruct>();

		public override List<LightDistStruct> GetLights()
		{
			return _lights;
		}

		public override Color GetAmbient()
		{
			return Ambient;
		}

		public override Light GetGlobalLight()
		{
			return null;
		}

		void Awake()
		{
			_lights.Clear();
			List<Light> lights = new List<Light>(NGUITools.FindActive<Light>());
			lights.ForEach(l =>
			{
				var key = l;
				// A Value of 0 makes RealLightSetup write w = 0 for each of these lights.
				var value = 0f;
				_lights.Add(new LightDistStruct(key, value));
			});
		}
	}
}
