using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Small script to load an external prefab and place it under this object.
    /// </summary>
    public class LoadExternalPrefab : MonoBehaviour
    {
        /// <summary>
        /// Path of the prefab we will load
        /// </summary>
        public string pathToPrefab;

        private void Awake()
        {
            // Nothing is placed when loading returns null.
            GameObject Obj = Utils.LoadAndInstantiate(pathToPrefab);
            if (Obj != null)
                Utils.PlaceUnder(Obj, this.transform);
        }
    }
}
