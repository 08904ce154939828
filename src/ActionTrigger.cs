/// <summary>
/// Polls the predicate through the inherited update loop and finishes the first time it returns
/// true.
/// </summary>
public class ActionTrigger : ActionCallUpdate
{
    private readonly System.Func<bool> predicate;

	public ActionTrigger (System.Func<bool> predicate) : base (null)
    {
        this.predicate = predicate;

        SetActionToCall(Check);
	}

    void Check()
    {
        if (predicate())
        {
            Finish();
        }
    }
}
