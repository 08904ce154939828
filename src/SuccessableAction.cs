/*
 * A game action that ends with an outcome: Success and Fail set the public success flag, raise
 * succeeded or failed, then call Finish, so handlers already see the flag.
 */
using System;

public class SuccessableAction:GameAction
{
	public event Action<SuccessableAction> failed;
	public event Action<SuccessableAction> succeeded;

	public bool success;
	public string error;

	public SuccessableAction()
	{
	}

	public virtual void Fail()
	{
		success = false;
		if (failed != null)
		{
			failed(this);
		}

		Finish();
	}

	public virtual void Success()
	{
		success = true;
		if (succeeded != null)
		{
			succeeded(this);
		}

		Finish();
	}

	public override void Terminate()
	{
		base.Terminate();

		// success starts false, so terminating an action that never succeeded raises failed.
		Action<SuccessableAction> action = success ? succeeded : failed;

		if (action != null)
		{
			action(this);
		}
	}
}
