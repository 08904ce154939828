using System;
using System.Collections.Generic;

/// <summary>
/// A step of game flow that runs over time: it is started, and it ends once, either by finishing
/// (the subclass calls Finish when its work is done) or by being terminated from outside.
/// Actions do not poll: those that wait on something per frame run a coroutine (ActionCallUpdate),
/// the others finish from callbacks. Composite actions (ActionSequence, ActionAny...) start their
/// children and listen to their events.
/// </summary>
public abstract class GameAction
{
	/// <summary>
	/// Raised at the end of Start.
	/// </summary>
	public event Action<GameAction> OnStart;

	/// <summary>
	/// Raised when the action finishes by itself.
	/// </summary>
	public event Action<GameAction> OnFinish;

	/// <summary>
	/// Raised when the action is terminated.
	/// </summary>
	public event Action<GameAction> OnTerminate;

	/// <summary>
	/// Raised after OnFinish and after OnTerminate: the action is over, either way.
	/// </summary>
	public event Action<GameAction> Complete;

	private List<GameAction> _children;

	public ActionState actionState { get; private set; }

	public virtual void Start()
	{
		actionState = ActionState.Started;
		if (OnStart != null)
		{
			OnStart(this);
		}
	}

	/// <summary>
	/// Ends the action: Release, then OnFinish and Complete. An action that has already finished or
	/// been terminated does not finish again.
	/// </summary>
	protected virtual void Finish()
	{
		if (actionState == ActionState.Finished || actionState == ActionState.Terminated)
		{
			return;
		}
		actionState = ActionState.Finished;
		Release();
		if (OnFinish != null)
		{
			OnFinish(this);
		}
		if (Complete != null)
		{
			Complete(this);
		}
	}

	/// <summary>
	/// Stops the action whatever its state: running children added with AddChild are terminated,
	/// then Release, OnTerminate and Complete.
	/// </summary>
	public virtual void Terminate()
	{
		actionState = ActionState.Terminated;
		if (_children != null)
		{
			foreach (GameAction child in _children)
			{
				child.TerminateIfRunning();
			}
		}
		Release();
		if (OnTerminate != null)
		{
			OnTerminate(this);
		}
		if (Complete != null)
		{
			Complete(this);
		}
	}

	public void TerminateIfRunning()
	{
		if (actionState == ActionState.Started)
		{
			Terminate();
		}
	}

	/// <summary>
	/// Pauses the children added with AddChild.
	/// </summary>
	public virtual void Pause()
	{
		if (_children != null)
		{
			foreach (GameAction child in _children)
			{
				child.Pause();
			}
		}
	}

	public virtual void Resume()
	{
		if (_children != null)
		{
			foreach (GameAction child in _children)
			{
				child.Resume();
			}
		}
	}

	/// <summary>
	/// Makes the action ready to start again. Event handlers stay attached.
	/// </summary>
	public virtual void Reset()
	{
		actionState = ActionState.NotStarted;
	}

	public void Restart()
	{
		Reset();
		Start();
	}

	/// <summary>
	/// Called once the action has finished or been terminated, before the events: subclasses
	/// detach from what they listened to and stop their work here.
	/// </summary>
	protected virtual void Release()
	{
	}

	/// <summary>
	/// A child is paused, resumed and terminated with this action.
	/// </summary>
	protected void AddChild(GameAction child)
	{
		if (_children == null)
		{
			_children = new List<GameAction>();
		}
		_children.Add(child);
	}
}
