/*
 * Turns this object toward the main camera every frame, using world up, so it faces the viewer.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialBillboard : MonoBehaviour
    {
        private Transform _transform;
        private Transform _cameraTransform;

        private void Start()
        {
            _transform = gameObject.transform;
            // Camera.main is read once here; a later change of main camera is not followed.
            _cameraTransform = Camera.main.transform;
        }

        private void OnDestroy()
        {
            _transform = null;
            _cameraTransform = null;
        }

        private void LateUpdate()
        {
            _transform.LookAt(_cameraTransform, Vector3.up);
        }
    }
}
