/// <summary>
/// Key point is to always get Success on complete event.
/// </summary>
public class WaitSuccessableAction : SuccessableAction
{
	private readonly GameAction _action;

	public WaitSuccessableAction(GameAction action)
	{
		_action = action;
	}

	public override void Start()
	{
		base.Start();
		// Subscribes before Start, so a completion raised inside Start is still seen. The wrapped
		// action's own outcome is ignored.
		_action.Complete += OnComplete;
		_action.Start();
	}

	protected override void Release()
	{
		base.Release();
		_action.Complete -= OnComplete;
	}

	public override void Terminate()
	{
		base.Terminate();

		_action.Terminate();
	}

	private void OnComplete(GameAction action)
	{
		// we always succeed :)
		Success();
	}
}
