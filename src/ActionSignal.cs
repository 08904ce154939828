/// <summary>
/// Finishes when FireSignal is called while started; a signal fired earlier is remembered, so the
/// action finishes as soon as it starts.
/// </summary>
public class ActionSignal : GameAction
{
    private bool _finishOnStart;

    #region implemented abstract members of Action

    public override void Start()
    {
        base.Start();
        if (_finishOnStart)
        {
            Finish();
        }
    }

    #endregion

    // ReSharper disable once UnusedMember.Global
    public void FireSignal()
    {
        if (actionState == ActionState.Started)
        {
            Finish();
        }
        else
        {
            _finishOnStart = true;
        }
    }
}
