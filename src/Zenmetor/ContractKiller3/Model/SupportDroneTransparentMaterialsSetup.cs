/*
 * Initializes the sibling TransparencyController on Start; RequireComponent makes sure that
 * component is there for GetComponent to find.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    [RequireComponent( typeof( TransparencyController ) )]
    public class SupportDroneTransparentMaterialsSetup : MonoBehaviour
    {
        public void Start()
        {
            TransparencyController tc = GetComponent<TransparencyController>();
            tc.Init();
        }
    }
}
