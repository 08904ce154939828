/*
 * Lets a pinch gesture scale zoomTarget inside the UIScrollView on the same object while the point
 * under the panel centre stays put. Start wires the gesture callbacks, and Update enables the
 * gesture only while the scroll view is being dragged or a pinch is already running. During a
 * pinch the scroll view and any SpringPanel are switched off so they do not move the content at
 * the same time. Each gesture value change clamps the new scale and then shifts the scroll view by
 * however far the centre point drifted.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PinchGesture))]
[RequireComponent(typeof(UIScrollView))]
public class UIScrollPinchZoom : MonoBehaviour
{
    public GameObject zoomTarget;
    /// <summary>
    /// x is the smallest and y the largest scale allowed on the target's x and y axes.
    /// </summary>
    public Vector2    zoomMinMaxConstraints;
    /// <summary>
    /// Multiplier on each gesture delta before it is added to the scale.
    /// </summary>
    public float      sensivity = 0.5f;

    private Transform _targetTr;
    private Transform _scrollTr;
    private UIScrollView _scroll;
    private PinchGesture _gesture;

    public event Action<Vector3> zoomChanged;

    void Start()
    {
        _scroll = GetComponent<UIScrollView>();
        _scrollTr = _scroll.transform;
        _gesture = GetComponent<PinchGesture>();
        _gesture.enabled = false;       // disallow pinch gesture by default (only when dragging)
        _gesture.valueChanged = AdjustZoomByDelta;
        // Stopping the spring and releasing the press stops an ongoing spring or drag from moving
        // the content while the pinch scales it.
        _gesture.started = () =>
        {
            var spring = _scroll.panel.gameObject.GetComponent<SpringPanel>();
            if (spring != null)
            {
                spring.enabled = false;
            }

            _scroll.enabled = false;
            _scroll.Press(false);
        };
        _gesture.stopped = () =>
        {
            _scroll.enabled = true;
            _scroll.Press(false);
        };

        _targetTr = zoomTarget.transform;
    }

    void Update()
    {
        var dragging = _scroll.isDragging;
        if (dragging)
        {
            _gesture.enabled = true;
        }
        else
        {
            // Once dragging stops, the gesture stays enabled only while a pinch is in progress.
            _gesture.enabled = _gesture.isStarted;
        }
    }

    /// <summary>
    /// Called by the gesture with a scale delta, e.g. delta 0.2 at sensivity 0.5 adds 0.1 to the x
    /// and y scale before clamping.
    /// </summary>
    private void AdjustZoomByDelta(float delta)
    {
        var scale = _targetTr.localScale;
        delta *= sensivity;
        scale += new Vector3(delta, delta, 0);
        // set min and max constraints
        scale.x = Mathf.Clamp(scale.x, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);
        scale.y = Mathf.Clamp(scale.y, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);
        scale.z = Mathf.Clamp(scale.x, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);

        // zoom around the centre of the panel
        var topLeft = _scroll.panel.worldCorners[1];
        var bottomRight = _scroll.panel.worldCorners[3];
        var centre = topLeft + (bottomRight - topLeft) * 0.5f;

        // The centre is taken into the target's local space before scaling, and the same local
        // point is mapped back out afterwards. For example, if the centre is 10 units from the
        // target pivot and the scale doubles, the point moves to 20 units, so the scroll view
        // moves back by 10.
        var posBefore = _targetTr.InverseTransformPoint(centre);
        // Compared before assigning, so a delta that is fully absorbed by the clamp raises no
        // zoomChanged.
        bool scaleChanged = scale != _targetTr.localScale;
        _targetTr.localScale = scale;
        var posAfter = _targetTr.TransformPoint(posBefore);

        var offset = _scrollTr.parent.InverseTransformPoint(posAfter) - _scrollTr.parent.InverseTransformPoint(centre);
        _scroll.MoveRelative(offset * -1);

        if (scaleChanged)
        {
            LangUtils.InvokeEvent(zoomChanged, scale);
        }
    }
}
