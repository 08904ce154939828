/// <summary>
/// Runs the given delegate once on Start, skipping it when null, then finishes the action
/// immediately.
/// </summary>
public class ActionCall : GameAction
{
    private readonly System.Action _toCall;

    public ActionCall(System.Action toCall)
    {
        _toCall = toCall;
    }

    public override void Start()
    {
        base.Start();
        if (_toCall != null)
        {
            _toCall();
        }
        Finish();
    }
}
