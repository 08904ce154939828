/*
 * Holds one room's fog, ambient and skybox settings and applies them to RenderSettings, either at
 * once or blended over two seconds. Interpolate copies the current fog colour, density, linear
 * range and ambient into a temporary RenderParams on a new GameObject. It switches fog, fog mode
 * and skybox immediately. Update then lerps the blended values from that copy to this component's
 * values and destroys the copy when time runs out. Fog is on only when both Fog and the current
 * quality setting allow it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RenderParams : MonoBehaviour
    {
        private const float _interpolationTime = 2f;

        public bool          Fog            = false;
        public Color         FogColor;
        public FogMode       FogMode;
        public float         FogDensity;
        public float         LinearFogStart;
        public float         LinearFogEnd;
        public Color         AmbientColor;
        public Material      SkyboxMaterial = null;

        private RenderParams _prev          = null;
        private float        _timeLeft      = 0f;

        public void ApplyInstant()
        {
            RenderSettings.fog = IsFogEnabled();
            RenderSettings.fogColor = FogColor;
            RenderSettings.fogMode = FogMode;
            RenderSettings.fogDensity = FogDensity;
            RenderSettings.fogStartDistance = LinearFogStart;
            RenderSettings.fogEndDistance = LinearFogEnd;
            RenderSettings.skybox = SkyboxMaterial;
            RenderSettings.ambientLight = AmbientColor;

            // With no ShadowLight among the children, the global shadow colour and strength vector
            // is set to all ones.
            if (GetComponentInChildren<ShadowLight>() == null)
            {
                Shader.SetGlobalVector("_GlobalShadowColorAndStrength", new Vector4(1f, 1f, 1f, 1f));
            }
        }

        public void Interpolate()
        {
            // The copy starts from whatever RenderSettings holds now, so a blend interrupted by
            // another call continues from the half-blended values.
            _prev = new GameObject().AddComponent<RenderParams>();
            _prev.FogColor = RenderSettings.fogColor;
            _prev.FogDensity = RenderSettings.fogDensity;
            _prev.LinearFogStart = RenderSettings.fogStartDistance;
            _prev.LinearFogEnd = RenderSettings.fogEndDistance;
            _prev.AmbientColor = RenderSettings.ambientLight;

            RenderSettings.fog = IsFogEnabled();
            RenderSettings.fogMode = FogMode;
            RenderSettings.skybox = SkyboxMaterial;

            _timeLeft = _interpolationTime;
        }

        void Update()
        {
            if (_prev != null && _timeLeft > 0f)
            {
                // The clamp keeps _timeLeft, and so k, within 0 to 1 even on long frames.
                _timeLeft = Mathf.Clamp(_timeLeft - Time.deltaTime, 0f, _interpolationTime);

                // k runs from 1 down to 0, so Lerp(target, previous, k) starts at the previous
                // values and ends at this component's. Example: 0.5 s into the 2 s blend,
                // _timeLeft is 1.5 and k is 0.75, three quarters of the way to the previous
                // values.
                var k = _timeLeft / _interpolationTime;

                RenderSettings.fogColor = Color.Lerp(FogColor, _prev.FogColor, k);
                RenderSettings.fogDensity = Mathf.Lerp(FogDensity, _prev.FogDensity, k);

                RenderSettings.fogStartDistance = Mathf.Lerp(LinearFogStart, _prev.LinearFogStart, k);
                RenderSettings.fogEndDistance = Mathf.Lerp(LinearFogEnd, _prev.LinearFogEnd, k);

                RenderSettings.ambientLight = Color.Lerp(AmbientColor, _prev.AmbientColor, k);

                // The last step runs with k at 0, so the final values are applied before the copy
                // is destroyed. After that _timeLeft stays 0 and Update skips the blend.
                if (_timeLeft == 0f)
                {
                    Destroy(_prev.gameObject);
                }
            }
        }

        private bool IsFogEnabled()
        {
            return Env.qualitySettings.Quality.currentQuality.enableFog && Fog;
        }
    }
}
