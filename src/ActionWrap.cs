/// <summary>
/// Runs one wrapped action as a registered child and finishes itself when that child raises
/// OnFinish.
/// </summary>
class ActionWrap : GameAction
{
	private GameAction wrappedAction;

	public ActionWrap(GameAction wrappedAction)
	{
		this.wrappedAction = wrappedAction;
	}

	public override void Start()
	{
		AddChild(wrappedAction);
		wrappedAction.OnFinish += (e) =>
		{
			Finish ();
		};
		wrappedAction.Start();
	}
}
