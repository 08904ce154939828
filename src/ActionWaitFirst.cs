/*
 * Runs a group of child actions side by side and finishes when the first of them finishes. Start
 * subscribes ActionDone to each child's OnFinish and starts the children in list order. The first
 * finish unsubscribes that handler from every child, terminates the children still in the Started
 * state and finishes this action. Pause, Resume and Terminate are passed on to every child.
 */
using System;
using System.Collections.Generic;

public class ActionWaitFirst: GameAction
{
	protected List<GameAction> actions;

	private int actionsDone;

	public ActionWaitFirst()
	{
		this.actions = new List<GameAction>();
	}

	public ActionWaitFirst(GameAction[] actions)
	{
		this.actions = new List<GameAction>(actions);
	}

	/// <summary>
	/// Keeps the caller's list itself, while the array overload copies it, so later changes to that
	/// list change which children run.
	/// </summary>
	public ActionWaitFirst(List<GameAction> actions)
	{
		this.actions = actions;
	}

	public ActionWaitFirst(GameAction action)
	{
		actions = new List<GameAction> {action};
	}

	public ActionWaitFirst(GameAction action1, GameAction action2)
	{
		actions = new List<GameAction> {action1, action2};
	}

	public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3)
	{
		actions = new List<GameAction> { action1, action2, action3 };
	}

	public ActionWaitFirst(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
	{
		actions = new List<GameAction> { action1, action2, action3, action4 };
	}

	public void Add(GameAction action)
	{
		// Children may only be added before Start; any state ordered at or after Started throws.
		if (actionState >= ActionState.Started)
		{
			throw new Exception("Adding new actions to sequences once it started is not supported currenly");
		}

		this.actions.Add(action);
	}

	public override void Start()
	{
		base.Start();

		if (actions.Count == 0)
		{
			Finish();
		}

		foreach (GameAction action in actions)
		{
			action.OnFinish += this.ActionDone;
			action.Start();

			// A child that finished during its Start has already finished this action.
			if (actionState != ActionState.Started)
			{
				break;
			}
		}
	}

	public override void Terminate()
	{
		foreach (GameAction action in actions)
        {
            action.Terminate();
        }

		base.Terminate();
	}

	public override void Pause()
	{
		foreach (GameAction action in actions)
		{
			action.Pause();
		}
	}

	public override void Resume()
	{
		foreach (GameAction action in actions)
		{
			action.Resume();
		}
	}

	private void ActionDone(GameAction action)
	{
		// A child finish that arrives after this action was terminated is ignored, so it cannot
		// call Finish on a terminated action.
		if(actionState == ActionState.Terminated)
		{
			return;
		}

		foreach (GameAction act in actions)
        {
            act.OnFinish -= this.ActionDone;
            if (act != action && act.actionState == ActionState.Started)
            {
                act.Terminate();
            }
        }

        Finish();
    }
}
