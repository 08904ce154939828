using System;
using UnityEngine;

/// <summary>
/// A step of the online service's connect sequence (Services.ZenmetorOn): logs the player in through Env.gluon and
/// finishes with the result, calling onSuccess or onFail, or onTimeout when no answer comes in time. An answer
/// that comes after the step has ended (timed out or terminated) is ignored.
/// </summary>
public class Authentication : ActionCallUpdate
{
	private const float TIMEOUT_SEC = 30f;

	private readonly Action _onSuccess;
	private readonly Action _onFail;
	private readonly Action _onTimeout;
	private float _startTime;

	public Authentication(Action onSuccess, Action onFail, Action onTimeout) : base(null)
	{
		_onSuccess = onSuccess;
		_onFail = onFail;
		_onTimeout = onTimeout;

		SetActionToCall(CheckTimeout);
	}

	public override void Start()
	{
		_startTime = Time.realtimeSinceStartup;
		base.Start();
		Env.gluon.AttemptAuthentication(OnAuthenticationResult, TIMEOUT_SEC);
	}

	private void OnAuthenticationResult(bool success)
	{
		if (actionState != ActionState.Started)
		{
			return;
		}
		Finish();
		(success ? _onSuccess : _onFail).InvokeEvent();
	}

	private void CheckTimeout()
	{
		if (Time.realtimeSinceStartup - _startTime >= TIMEOUT_SEC)
		{
			Finish();
			_onTimeout.InvokeEvent();
		}
	}
}
