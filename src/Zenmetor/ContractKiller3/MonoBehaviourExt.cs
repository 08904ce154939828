using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Base class that caches the Transform component so that
    /// derived classes do not look it up on every access.
    /// </summary>
    public class MonoBehaviourExt : MonoBehaviour
    {
        Transform _transform;

        public new Transform transform
        {
            get
            {
                // Looks the component up once; after that the cached reference is used.
                return _transform != null ? _transform : _transform = GetComponent<Transform>();
            }
        }
    }
}
