/*
 * Each frame, feeds up to three light positions and colors plus an ambient color from a
 * LightDataCollector into this object's cloned materials. Awake destroys the component when the
 * shader LOD is 100 or less, and otherwise clones the materials whose names contain a listed
 * material's name. Update fills the light slots in order: the global light first if there is one,
 * then the collected lights, and finally black for unused slots. A per-material, per-slot cache
 * skips material calls when a value is unchanged, and _forceUpdate makes the first frame push the
 * ambient color.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class RealLightSetup : MonoBehaviour
	{
		private const bool ENABLE_CACHING = true;

		private const int MAX_LIGHTS_COUNT = 3;

		private class LightParamCache
		{
			public Vector4 position;
			public Color color;
		}

		public List<Material> RealLightsMaterials = new List<Material>();
		public LightDataCollector LightsCollector;

		private List<Material> _clonedMaterials = new List<Material>();

		private bool _forceUpdate;
		private Color _cachedAmbientColor;
		/// <summary>
		/// Indexed by slot and then by material, parallel to _clonedMaterials; each cloned material
		/// adds one cache entry to every slot.
		/// </summary>
		private List<LightParamCache>[] _cachedLightParams;

		/// <summary>
		/// Only the first MAX_LIGHTS_COUNT names are used, because slot indices stay below that
		/// count.
		/// </summary>
		static readonly string[] LIGHT_POS_PARAM_NAMES = { "LightPos1", "LightPos2", "LightPos3", "LightPos4", "LightPos5", "LightPos6", "LightPos7", "LightPos8" };
		static readonly string[] LIGHT_COLOR_PARAM_NAMES = { "LightColor1", "LightColor2", "LightColor3", "LightColor4", "LightColor5", "LightColor6", "LightColor7", "LightColor8" };

		protected virtual void Awake()
		{
			// When Env.qualitySettings is null, the check is skipped and the component is kept.
			if (Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.shadersLod <= 100)
			{
				Destroy(this);
			}
			else
			{
				CloneMaterials();
			}
		}

		protected void CloneMaterials()
		{
			_cachedLightParams = new List<LightParamCache>[MAX_LIGHTS_COUNT];
			for (int i = 0; i < MAX_LIGHTS_COUNT; ++i)
			{
				_cachedLightParams[i] = new List<LightParamCache>();
			}
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			for (int r = 0; r < renderers.Length; ++r)
			{
				for (int rm = 0; rm < renderers[r].sharedMaterials.Length; ++rm)
				{
					if (RealLightsMaterials.Find(mat => mat != null && renderers[r].sharedMaterials[rm].name.Contains(mat.name)))
					{
						_clonedMaterials.Add(renderers[r].materials[rm]);

						for (int l = 0; l < MAX_LIGHTS_COUNT; ++l)
						{
							_cachedLightParams[l].Add(new LightParamCache());
						}
					}
				}
			}
			_forceUpdate = true;
		}

		private void SetupMaterial(int index, ref Vector4 lightPos, Color color)
		{
			for (int i = 0, c = _clonedMaterials.Count; i < c; ++i)
			{
				var mat = _clonedMaterials[i];
				var cachedParams = _cachedLightParams[index][i];

				if (cachedParams.position.x != lightPos.x || cachedParams.position.y != lightPos.y ||
					cachedParams.position.z != lightPos.z || cachedParams.position.w != lightPos.w)
				{
					cachedParams.position = lightPos;
					mat.SetVector(LIGHT_POS_PARAM_NAMES[index], lightPos);
				}
				// Alpha is ignored in the comparison, so a change in alpha alone is not pushed to
				// the material.
				if (cachedParams.color.r != color.r || cachedParams.color.g != color.g || cachedParams.color.b != color.b)
				{
					cachedParams.color = color;
					mat.SetColor(LIGHT_COLOR_PARAM_NAMES[index], color);
				}
			}
		}

		void Update()
		{
			var lights = LightsCollector.GetLights();

			var globalLight = LightsCollector.GetGlobalLight();

			// Nothing is updated when the collector has no lights or the first entry's light is
			// null, even if a global light exists.
			if (lights.Count == 0 || lights[0].Key == null)
			{
				return;
			}

			var ambient = LightsCollector.GetAmbient();

			if (_cachedAmbientColor.r != ambient.r || _cachedAmbientColor.g != ambient.g || _cachedAmbientColor.b != ambient.b || _forceUpdate)
			{
				_cachedAmbientColor = ambient;
				for (int i = 0, c = _clonedMaterials.Count; i < c; ++i)
				{
					_clonedMaterials[i].SetColor("_AmbientColor", ambient);
				}
			}


			int currentLightParamIndex = 0;

			if (globalLight != null)
			{
				Vector4 lightPos;
				var p = globalLight.transform.position;
				lightPos.x = p.x;
				lightPos.y = p.y;
				lightPos.z = p.z;
				lightPos.w = 1.0f;

				SetupMaterial(currentLightParamIndex, ref lightPos, globalLight.color);
				++currentLightParamIndex;
			}

			// Example: a global light with 5 collected lights leaves room for 2 of them, in slots
			// 1 and 2. With fewer than 3 collected lights, all of them are used.
			int lightsCount = lights.Count >= MAX_LIGHTS_COUNT ? MAX_LIGHTS_COUNT - currentLightParamIndex : lights.Count;

			for (int i = 0; i < lightsCount; ++i)
			{

				var s = lights[i];
				var light = s.Key;
				var lightPos = new Vector4();
				var p = s.KeyTransform.position;
				lightPos.x = p.x;
				lightPos.y = p.y;
				lightPos.z = p.z;
				// A non-negative Value gives w = 0, and a negative one gives -Value*3/range
				// clamped to 0..1; for example, Value -2 with range 12 gives 0.5.
				if (s.Value >= 0)
				{
					lightPos.w = 0;
				}
				else
				{
					lightPos.w = (-s.Value * 3 / light.range);
					if (lightPos.w < 0)
					{
						lightPos.w = 0;
					}
					else if (lightPos.w > 1)
					{
						lightPos.w = 1;
					}
				}

				SetupMaterial(currentLightParamIndex, ref lightPos, light.color);
				++currentLightParamIndex;
			}

			// Unused slots get a zero position and black, so lights from earlier frames do not
			// persist in them.
			if (currentLightParamIndex < MAX_LIGHTS_COUNT )	
			{
				Vector4 lightPos;
				lightPos.x = 0;
				lightPos.y = 0;
				lightPos.z = 0;
				lightPos.w = 0;

				for (int i = currentLightParamIndex; i < MAX_LIGHTS_COUNT; ++i)
				{
					SetupMaterial(i, ref lightPos, Color.black);
				}
			}


			_forceUpdate = false;
		}
	}
}
