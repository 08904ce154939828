/// <summary>
/// Retry successable action.
/// Retries the wrapped action on failure and fails once retry count reached
/// </summary>
public class RetrySuccessableAction<TAction> : SuccessableAction where TAction : SuccessableAction
{
	public class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("Actions.RetrySuccessableAction." + typeof(TAction));
		}
	}

	/// <summary>
	/// Counts restarts so far; Reset sets it back to 0, but Start does not.
	/// </summary>
	private int _currentTry;
	private int _retryCount;
	private TAction _action;

	public TAction retryAction
	{
		get
		{
			return _action;
		}
	}

	public RetrySuccessableAction(int retryCount, TAction retryAction)
	{
		_action = retryAction;
		_retryCount = retryCount;
	}

	public override void Reset()
	{
		base.Reset();
		_currentTry = 0;
		_action.Reset();
	}

	public override void Start()
	{
		base.Start();

		_action.succeeded += OnWrappedActionSuccess;
		_action.failed += OnWrappedActionFail;
		_action.Start();
	}

	protected override void Release()
	{
		base.Release();
		_action.succeeded -= OnWrappedActionSuccess;
		_action.failed -= OnWrappedActionFail;
	}

	public override void Terminate()
	{
		base.Terminate();
		_action.Terminate();
	}

	private void OnWrappedActionSuccess(GameAction action)
	{
		Success();
	}

	private void OnWrappedActionFail(GameAction action)
	{
		// Terminating this action terminates the wrapped one, whose SuccessableAction.Terminate
		// may raise failed; this check keeps that from counting as a failed try.
		if (action.actionState == ActionState.Terminated)
		{
			return;
		}

		// With retryCount 2, the first failure makes _currentTry 1 and restarts, the second makes
		// it 2 and restarts, and the third sees 2 >= 2 and fails, so the action runs three times.
		if (_currentTry >= _retryCount)
		{
			Fail();
		}
		else
		{
			_currentTry++;
			_action.Restart();
		}
	}
}
