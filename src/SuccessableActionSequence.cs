/*
 * An action sequence that stops at the first step whose success flag is false. A failed step is
 * recorded in failedAction and reported through failedOnAction, and the sequence then terminates
 * itself, which marks it unsuccessful. ToSuccessableAction wraps the sequence in a
 * SuccessableAction that starts and terminates it and succeeds or fails with it.
 */
using System;

public class SuccessableActionSequence : ActionSequence
{
	public SuccessableAction failedAction;
	public event Action<GameAction> failedOnAction;
	public bool success = true;

	public override void Start()
	{
		base.Start();
	}

	public override void Terminate()
	{
		success = false;

		base.Terminate();
	}

	public SuccessableAction ToSuccessableAction()
	{
		SuccessableAction action = new SuccessableAction();

		action.OnStart += (_) => Start();
		action.OnTerminate += (_) => Terminate();

		failedOnAction += (failedAction) =>
		{
			action.error = string.Format("Failed on action {0}", failedAction);
			action.Fail();
		};

		OnFinish += (_) =>
		{
			action.Success();
		};

		return action;
	}
	
	protected override void NextAction(GameAction prev)
	{
		if (actionState == ActionState.Terminated)
		{
			return;
		}
		
		// Every step must be a SuccessableAction, since its success flag is read right after the
		// cast.
		SuccessableAction successableAction = prev as SuccessableAction;
		if (!successableAction.success)
		{
			success = false;
			failedAction = successableAction;
			// notify client that
			if (failedOnAction != null)
			{
				failedOnAction(prev);
			}

			Terminate();
		}
		else
		{
			base.NextAction(prev);
		}
	}
}
