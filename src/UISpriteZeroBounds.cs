using UnityEngine;

/// <summary>
/// http://forum.unity3d.com/threads/31091-Solved-NGUI-(2-0-0)-UISprite-shrink-issue
/// plus
/// http://forum.unity3d.com/threads/31091-Solved-NGUI-(2-0-0)-UISprite-shrink-issue?p=1593047#post1593047
/// However, UIView still recalculates localBoundsForScrollView as bounds.min.x + left, because mRT, which is used in localBoundsForScrollView and worldCorners
/// plus
/// http://www.tasharen.com/forum/index.php?topic=1869.msg8695#msg8695
/// </summary>
public class UISpriteZeroBounds : UISprite 
{
    public UIRect customBounds;
    public override Vector3[] worldCorners
    {
        get
        {
            var trans = cachedTransform;
            var pos = trans.parent.TransformPoint(Vector3.zero);
            // All four corners collapse to the parent's origin, so this sprite adds no area to
            // bounds built from world corners.
            return new Vector3[] { pos, pos, pos, pos };
        }
    }
}
