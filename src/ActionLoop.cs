 
/// <summary>
/// This action is looping operations of the specified type together
/// </summary>
public class ActionLoop: GameAction
{
	/// <summary>
	/// The child currently running; a fresh one from the creator replaces it on each iteration.
	/// </summary>
	private GameAction _childAction;
	
	private ActionCreator _actionCreator;
	
	private GameAction _waitAction;
	
	public ActionLoop(ActionCreator actionCreator)
	{
		_actionCreator = actionCreator;
	}
	
	
	public override void Start()
	{
		base.Start ();
		// A null argument marks the first run, so the first child starts immediately instead of
		// after a wait.
		Handle_Finish(null);
		
	}
	
	
	void Handle_Terminate (GameAction cmd)
	{
		// A child's termination ends the whole loop through Finish.
		Finish();

	}
	
	void StartAction ()
	{
		_childAction = _actionCreator.CreateAction();
		_childAction.OnTerminate += Handle_Terminate;
		_childAction.OnFinish += Handle_Finish;
		_childAction.Start();
	}
	
	
	void Handle_Finish (GameAction cmd)
	{
		if (cmd == null) {
			StartAction();
		} else {
			// Later iterations start only when the ActionWait1Frame action finishes, not directly
			// from the child's finish handler.
			var nextFrameWait = new ActionWait1Frame ();
			_waitAction = nextFrameWait;
			nextFrameWait.OnFinish += delegate(GameAction obj) {
				_waitAction = null;
				StartAction();
			};	
	        nextFrameWait.Start();
		}
	}
	
	protected override void Release ()
	{
		// Only a child that has started is unhooked and terminated. The pending wait is terminated
		// as well, so it cannot start another child.
		if (_childAction != null && _childAction.actionState >= ActionState.Started)
	    {
			_childAction.OnTerminate -= Handle_Terminate;
			_childAction.OnFinish -= Handle_Finish;
	       	_childAction.Terminate();
	    }
		if (_waitAction != null)
		{
			_waitAction.Terminate();
			_waitAction = null;
		}
		base.Release ();
	}
	
}
