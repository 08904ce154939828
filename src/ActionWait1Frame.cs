/*
 * Finishes the action at its first update in a frame later than the one it started in.
 */
using UnityEngine;

public class ActionWait1Frame : ActionCallUpdate
{
    private int _startFrame;

    public ActionWait1Frame() : base(null)
    {
        SetActionToCall(OnUpdate);
    }

    #region implemented abstract members of Action

    public override void Start()
    {
        _startFrame = Time.frameCount;
        base.Start();
    }

    #endregion

    private void OnUpdate()
    {
        // The frame is recorded in Start, so an update in that same frame does not finish.
        if (_startFrame != Time.frameCount)
        {
            Finish();
        }
    }
}
