/*
 * Waits until the server's UTC time is past a given moment, then finishes and invokes the supplied
 * callback from its OnFinish handler; OnUpdate makes the check each time the ActionCallUpdate base
 * calls it.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3.Game
{
	public class WaitForServerTimeAction:ActionCallUpdate
	{
		private readonly DateTime _fireTime;

		public WaitForServerTimeAction(DateTime fireTime, Action callAction):base(null)
		{
			_fireTime = fireTime;
			SetActionToCall(OnUpdate);
			OnFinish += delegate(GameAction action)
			{
				LangUtils.InvokeEvent(callAction);
			};
		}

		private void OnUpdate()
		{
			if(Env.serverTime.UtcNow > _fireTime)
			{
				Finish();
			}
		}
	}
}
