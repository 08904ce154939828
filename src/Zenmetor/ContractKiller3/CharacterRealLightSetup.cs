using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CharacterRealLightSetup : RealLightSetup
    {
        protected override void Awake()
        {
            // as we're going to clone materials in any case, we'd better not
            // to assign renderer material before checking graphics level only
        }

        /// <summary>
        /// Must be called explicitly because Awake is suppressed. It clones materials only above
        /// shadersLod 100, the same threshold as the light collector.
        /// </summary>
        public void Init()
        {
            if (Env.qualitySettings.Quality.currentQuality.shadersLod > 100)
            {
                CloneMaterials();
            }
        }
    }
}
