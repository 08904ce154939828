/*
 * Walks the renderers on root and its active descendants and raises a warning flag when any shared
 * material slot holds null.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class StaticBatchChecker
    {
        public static void Check(GameObject root)
        {
            bool hasWarnings = false;

            var rs = root.GetComponentsInChildren<Renderer>();
            foreach (var r in rs)
            {
                var sharedMaterials = r.sharedMaterials;
                foreach (var m in sharedMaterials)
                {
                    if (m == null)
                    {
                        hasWarnings = true;
                    }
                }
            }

            if (hasWarnings)
            {
            }
        }
    }
}
