/*
 * Runs a delegate synchronously inside Start and succeeds at once; on an exception it logs the
 * exception as handled to Crittercism and fails, and a null delegate simply succeeds.
 */
using Zenmetor.Crittercism;
using System;

public class SuccessableCallAction : SuccessableAction
{
	protected Action _action;

	public SuccessableCallAction(Action action)
	{
		this._action = action;
	}
	
	public override void Start()
	{
		base.Start();
		try
		{
			if(_action != null)
			{
				_action();
			}
			
			Success();
		}
		catch(Exception e)
		{
			Crittercism.LogHandledException(e);
			Fail();
		}
	}
}
