/*
 * Destroys its own game object on Awake when the current quality setting asks for alpha objects to
 * be removed from the level.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AlphaObjectRemover : MonoBehaviour
    {
        public void Awake()
        {
            if (Env.qualitySettings.Quality.currentQuality.removeAlphaObjectsFromLevel)
            {
                // DestroyImmediate removes the object within this call rather than at the end of
                // the frame.
                DestroyImmediate(gameObject);
            }
        }
    }
}
