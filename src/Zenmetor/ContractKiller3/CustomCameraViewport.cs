/*
 * Fits targetCamera's viewport rect to the screen area covered by the required UIWidget. OnEnable
 * refreshes the widget's anchors, then either flags one refit for the next LateUpdate or, with
 * updateOnNextFrame, starts a coroutine that refits every frame. Each refit moves the camera to
 * the widget's position and maps the widget's corners into UICamera.mainCamera viewport space.
 */
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIWidget))]
    public class CustomCameraViewport : MonoBehaviour
    {
        public UICamera targetCamera;
        public bool updateOnNextFrame;

        private UIWidget _widget;
        private bool _update;

        private void Awake()
        {
            _widget = GetComponent<UIWidget>();
        }

        private void OnEnable()
        {
            _widget.ResetAnchors();
            _widget.UpdateAnchors();
            _update = true;

            if (updateOnNextFrame)
            {
                StartCoroutine(UpdateViewportCoroutine());
            }
        }

        private IEnumerator UpdateViewportCoroutine()
        {
            // Skips the enabling frame, then refits on 100 consecutive frames.
            yield return null;
            for (var i = 0; i < 100; i++)
            {
                UpdateViewport();
                yield return null;
            }
        }

        private void LateUpdate()
        {
            // With updateOnNextFrame set, the coroutine does the refitting instead, so this path
            // stays idle.
            if (!_update || updateOnNextFrame)
            {
                return;
            }

            UpdateViewport();
        }

        private void UpdateViewport()
        {
            var widget = GetComponent<UIWidget>();
            widget.MarkAsChanged();
            var widgetWorldCorners = widget.worldCorners;

            targetCamera.transform.position = widget.transform.position;

            var cameraRect = GetCameraRect(widgetWorldCorners);

            if (targetCamera.camera.isOrthoGraphic)
            {
                targetCamera.camera.orthographicSize = cameraRect.height;
            }
            targetCamera.camera.rect = cameraRect;

            _update = false;
        }

        private Rect GetCameraRect(Vector3[] widgetWorldCorners)
        {
            var rect = new Rect();
            for (var i = 0; i < widgetWorldCorners.Length; i++)
            {
                widgetWorldCorners[i] = UICamera.mainCamera.camera.WorldToViewportPoint(widgetWorldCorners[i]);
            }
            // NGUI orders worldCorners bottom-left, top-left, top-right, bottom-right, so corners
            // 0 and 2 bound the rect; a widget over the screen's right half yields min (0.5, 0)
            // and max (1, 1).
            rect.min = widgetWorldCorners[0];
            rect.max = widgetWorldCorners[2];

            return rect;
        }
    }
}
