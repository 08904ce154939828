/*
 * A first-in, first-out queue of game actions in which only the head runs. Adding to an empty
 * queue starts the new action. When the head raises Complete, NextAction removes it, calls
 * actionCompleted and starts the new head. Removing the head terminates it instead of taking it
 * out of the list.
 */
using System.Collections.Generic;
using System;
using Zenmetor.ContractKiller3;


namespace Zenmetor.ContractKiller3.Game
{
	public class GameActionQueue
	{
		public Action<GameAction> actionCompleted;

		private List<GameAction> _actions=new List<GameAction>();

		public GameActionQueue()
		{
		}
		
		public GameAction currentAction
		{
			get
			{
				return _actions.Count>0 ? _actions[0] : null;
			}
		}
		
		public int count
		{
			get
			{
				return _actions.Count;
			}
		}
		
		public void Add(GameAction action)
		{
			bool needStart = _actions.Count==0;
			_actions.Add(action);
			
			if(needStart)
			{
				StartCurrentAction();
			}
		}
		
		public void Remove(GameAction action)
		{
			if(_actions.Count==0)
			{
				return;
			}

			if(currentAction==action)
			{
				TerminateCurrentAction();
			}
			else
			{
				_actions.Remove(action);
			}
		}

		public void Clear()
		{
			_actions.Clear();
		}

		public void TerminateCurrentAction()
		{
			GameAction action=currentAction;
			if(action==null)
			{
				return;
			}
			
			action.Terminate();
		}
		
		private void NextAction(GameAction prev)
		{
			// Stale completions are ignored: after Clear, an old head that completes finds
			// currentAction null and changes nothing.
			if(prev!=currentAction)
			{
				return;
			}
			
			prev.Complete-= NextAction;
			if(_actions.Count>0)
			{
				_actions.RemoveAt(0);
			}
			
			GameAction next=currentAction;
			if(actionCompleted != null)
			{
				actionCompleted(prev);
			}

			
			// next is read before the callback: if actionCompleted cleared the queue nothing
			// starts, and if the queue was empty and the callback added an action, Add already
			// started it.
			if(next!=null && next==currentAction)
			{
				StartCurrentAction();
			}
		}

		private void StartCurrentAction()
		{
			GameAction action=currentAction;
			currentAction.Complete+= NextAction;
		 	currentAction.Start();
		}
	}
}
