/// <summary>
/// Makes a new action each time it is asked, for actions that repeat (ActionLoop).
/// </summary>
public abstract class ActionCreator
{
	public abstract GameAction CreateAction();
}
