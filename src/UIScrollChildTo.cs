using UnityEngine;

/// <summary>
/// Moves the parent UIScrollView so that the panel's relative scrollTo point lines up
/// with the scroll view's bounds, or springs the scroll view towards a given child.
/// </summary>
public class UIScrollChildTo : MonoBehaviour {

    public float springStrength = 8f;

    /// <summary>
    /// Fraction of the panel along x and y, from its bottom-left corner to its top-right corner;
    /// (0.5, 0.5) is the centre and (0, 1) is the top-left.
    /// </summary>
    public Vector3 scrollTo;

    public float nextPageThreshold;

    public GameObject centeredObject
    {
        get { return mCenteredObject;}
    }

    public SpringPanel.OnFinished onFinished;
    
    UIScrollView mScrollView;
    GameObject mCenteredObject = null;

    void OnValidate()
    {
        // Keeps the threshold non-negative, whatever value is typed in the inspector.
        nextPageThreshold = Mathf.Abs(nextPageThreshold);
    }

    /// <summary>
    /// Center the scroll view on the child.
    /// </summary>

    [ContextMenu("Center")]
    public void Center()
    {
        Center(true);
    }

    public void Center(bool instant)
    {
        // Figure out the difference between the target's bounds and the panel's bounds
        FindScroll();
        if (mScrollView.panel == null) return;

        mCenteredObject = null;
        Transform panelTrans = mScrollView.panel.cachedTransform;
        Bounds b = mScrollView.bounds;
        Vector3 localPoint = GetLocalCenterToPoint();
        // This is the offset from the target point to the bounds centre; moving the panel back by
        // it puts the content centre on that point.
        Vector3 constraintCenter = b.center - localPoint;

        Vector3 constrainedPos = panelTrans.localPosition - constraintCenter;
        // Keeps the scroll view's own depth, so only x and y move.
        constrainedPos.z = mScrollView.gameObject.transform.localPosition.z;

        if (!instant)
        {
            // onFinished fires only on this animated path; the instant move raises no callback.
            SpringPanel sp = SpringPanel.Begin(mScrollView.gameObject, constrainedPos, springStrength);
            sp.onFinished = onFinished;
        }
        else mScrollView.MoveRelative(constrainedPos - mScrollView.transform.localPosition);
    }

    /// <summary>
    /// Center the scroll view on the specified target.
    /// </summary>

    void ScrollToChild(Transform target, Vector3 panelCenter)
    {
        // Figure out the difference between the target's bounds and the panel's center
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.cachedTransform;
            mCenteredObject = target.gameObject;

            Vector3 targetCenter = panelTrans.InverseTransformPoint(target.position);
            Vector3 localPanelCenter = panelTrans.InverseTransformPoint(panelCenter);
            Vector3 offset = targetCenter - localPanelCenter;

            // Locked axes get no offset, so the spring moves only along directions the scroll view
            // allows.
            if (!mScrollView.canMoveHorizontally) offset.x = 0f;
            if (!mScrollView.canMoveVertically) offset.y = 0f;
            offset.z = 0f;

            Vector3 scrollTowards = panelTrans.localPosition - offset;

            SpringPanel sp = SpringPanel.Begin(mScrollView.panel.cachedGameObject, scrollTowards, springStrength);
            sp.onFinished = onFinished;
        }
        else {
            mCenteredObject = null;
        }
    }

    /// <summary>
    /// Returns Local center point to move to, in panel locals
    /// </summary>
    private Vector3 GetLocalCenterToPoint()
    {
        Vector3[] localCorners = mScrollView.panel.localCorners;

        // With corners (-200,-100) and (200,100) and scrollTo (0.25, 0.5), the point is (-100, 0).
        Vector3 localSegment = localCorners[2] - localCorners[0];
        localSegment.Scale(new Vector3(scrollTo.x, scrollTo.y, 1f));
        localSegment = localCorners[0] + localSegment;

        return localSegment;
    }

    /// <summary>
    /// Returns World position to move to
    /// </summary>
    private Vector3 GetScrollToPoint()
    {
        Vector3[] worldCorners = mScrollView.panel.worldCorners;

        Vector3 localSegment = worldCorners[2] - worldCorners[0];
        localSegment.Scale(new Vector3(scrollTo.x, scrollTo.y, 1f));
        localSegment = worldCorners[0] + localSegment;

        return localSegment;
    }

    void FindScroll()
    {
        if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    /// <summary>
    /// Center the scroll view on the specified target.
    /// </summary>

    public void ScrollToChild(Transform target)
    {
        FindScroll();
        if (mScrollView.panel != null)
        {
            ScrollToChild(target, GetScrollToPoint());
        }
    }

    public void Stop()
    {
        if (mScrollView == null || mScrollView.panel == null || mScrollView.panel.cachedGameObject == null) return;

        // This only halts a running spring, and the panel stays where it stopped. Without a
        // spring, nothing happens.
        var panel = mScrollView.panel.cachedGameObject.GetComponent<SpringPanel>();
        if (panel != null) { 
            panel.enabled = false;
        }
    }

}
