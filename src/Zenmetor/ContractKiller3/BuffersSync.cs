/*
 * On start, finds a PostProcessManager and, if there is one, attaches this object's Camera to its
 * post-processing.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class BuffersSync : MonoBehaviour
    {
        PostProcessManager _postProcessManager;

        private void Start()
        {
           _postProcessManager = Utils.FindObjectOfType<PostProcessManager>();
           if (_postProcessManager != null)
               _postProcessManager.AttachCameraToPostProcess(GetComponent<Camera>());
        }
    }
}
