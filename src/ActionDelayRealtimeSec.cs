// ReSharper disable once CheckNamespace
using UnityEngine;

public class ActionDelayRealtimeSec : ActionCallUpdate
{
    protected float startTime;
    protected float time;

    public ActionDelayRealtimeSec(float timeSec) : base(null)
    {
        time = timeSec;

        SetActionToCall(OnUpdate);
    }

    #region implemented abstract members of Action

    public override void Start()
    {
        // The start time is set before the loop begins, so every update measures from it.
        startTime = Time.realtimeSinceStartup;
        base.Start();
    }

    # endregion

    protected virtual void OnUpdate()
    {
        // With time 2 and startTime 10, this finishes at the first update where real time reaches
        // 12. A time of zero or less finishes at the first update.
        if (Time.realtimeSinceStartup - startTime >= time)
        {
            Finish();
        }
    }
}
