/*
 * On each enable, waits until the frame ends, then tells the required UIWidget its parent changed;
 * Apply can also be run from the component's context menu.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIWidget))]
public class NGUIInvalidator : MonoBehaviour
{
    private UIWidget _widget;

    void OnEnable()
    {
        StopCoroutine("Invalidate");
        StartCoroutine(Invalidate());
    }

    void Awake()
    {
        _widget = GetComponent<UIWidget>();
    }

    private IEnumerator Invalidate()
    {
        yield return new WaitForEndOfFrame();
        Apply();
    }

    [ContextMenu("Apply")]
    private void Apply()
    {
        _widget.ParentHasChanged();
    }
}
