/*
 * Scales a target UIWidget to fit this widget's size by multiplying the target's local scale.
 * Awake picks a target when none is set, and Overflow, called from outside, moves the target to
 * this widget's world position and then applies the scaling chosen by overflow.
 */
using UnityEngine;using System;

public class UIWidgetOverflow : UIWidget {

	public enum OverflowType
    {
        Shrink,
        ResizeHeight,
        ResizeWidth,
        ResizeRect
    }

    public OverflowType overflow;
    public UIWidget shrinkWidget;

    protected override void Awake()
    {
        base.Awake();
        // With nothing assigned in the inspector, the first UIWidget other than this one found
        // from this object downward, inactive ones included, is used.
        if (shrinkWidget == null)
        {
            FindWidget(gameObject);
        }
    }

    /// <summary>
    /// Overwrites shrinkWidget with the first UIWidget under go, inactive ones included, other than
    /// this one; with a null go or no other widget, the field keeps its value.
    /// </summary>
    public void FindWidget(GameObject go)
    {
        if (go != null)
        {
            var widgets = go.GetComponentsInChildren<UIWidget>(true);
            foreach (var w in widgets)
            {
                if (w != this)
                {
                    shrinkWidget = w;
                    break;
                }
            }
        }
    }

    public void Overflow()
    {
        if (shrinkWidget != null)
        {
            shrinkWidget.transform.position = transform.position;
            Shrink(shrinkWidget);
        }   
    }

    private void Shrink(UIWidget widget)
    {
        // The width ratio goes to x and the height ratio to y, both using the y component of each
        // lossy scale: with equal lossy scales, this widget 200 by 100 and the target 400 by 50, x
        // gets 0.5 and y gets 2.
        float parentHeight = transform.lossyScale.y * width;
        float parentWidth = transform.lossyScale.y * height;
        float widgetHeight = widget.transform.lossyScale.y * widget.width;
        float widgetWidth = widget.transform.lossyScale.y * widget.height;
        float uniformScale = parentHeight / widgetHeight;
        float nonuniformScaleHeight = parentWidth / widgetWidth;

        switch (overflow)
        {
            case OverflowType.Shrink:
                break;
            case OverflowType.ResizeWidth:
                nonuniformScaleHeight = 1;
                break;
            case OverflowType.ResizeHeight:
                uniformScale = 1;
                break;
            case OverflowType.ResizeRect:
                // ResizeRect uses the smaller factor on both axes, 0.5 in that example, so the
                // target keeps its proportions.
                nonuniformScaleHeight = Mathf.Min(uniformScale, nonuniformScaleHeight);
                uniformScale = nonuniformScaleHeight;
                break;
        }

        widget.transform.SetLocalScale(widget.transform.localScale.x * uniformScale, 
                                widget.transform.localScale.y * nonuniformScaleHeight,
                                widget.transform.localScale.z);
    }
}
