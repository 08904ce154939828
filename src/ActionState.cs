/// <summary>
/// The life of a GameAction, in order: an action has started when its state is Started or later.
/// </summary>
public enum ActionState
{
	NotStarted,
	Started,
	Finished,
	Terminated
}
