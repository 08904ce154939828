/*
 * Runs child actions strictly one after another. Start launches the first child, and each child's
 * Complete event calls NextAction, which starts the next child until the list runs out and the
 * sequence finishes. curActionPtr holds the index of the running child, and Pause and Resume reach
 * only that child.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
 
public partial class ActionSequence : GameAction
{
	public ActionSequence()
	{
	    this._childActions = new List<GameAction>();
	}
	
	public ActionSequence(GameAction[] actions)
	{
		this._childActions = new List<GameAction>(actions);
	}
	
	public ActionSequence(List<GameAction> actions)
	{
		// Keeps the caller's list itself, not a copy.
		this._childActions = actions;
	}
	
	public ActionSequence(GameAction action) 
	{
		this._childActions = new List<GameAction>
		{
			action
		};
	}
	
    public ActionSequence(GameAction action1, GameAction action2)
	{
		this._childActions = new List<GameAction>
		{
			action1,
			action2
		};
	}
	
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3)
	{
		this._childActions = new List<GameAction>
		{
			action1,
			action2,
			action3
		};
	}
	
    public ActionSequence(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
	{
		this._childActions = new List<GameAction>
		{
			action1,
			action2,
			action3,
			action4
		};
	}
	
	public ReadOnlyCollection<GameAction> childActions
	{
	    get
	    {
	        // A read-only wrapper over the live list, so it reflects later Add calls.
	        return this._childActions.AsReadOnly();   
	    }
	}
		
	public virtual void Add(GameAction action)
	{
        if (actionState >= ActionState.Started)
        {
            throw new System.Exception("Adding new actions to sequences once it started is not supported currenly");
        }
		_childActions.Add (action);
	}
	
	public override void Start ()
	{
		base.Start ();
		// An empty sequence finishes at once. Without the return, indexing [0] below would throw.
		if (_childActions.Count == 0) {
			Finish ();
			return;
		}
		
		curActionPtr = 0;
	
		_childActions [0].Complete += NextAction;
		_childActions [0].Start ();
	}

	public override void Terminate ()
	{
		// Unhooking every child means no later Complete can call NextAction for this sequence.
		for (int i = 0; i < _childActions.Count; i++) {
			_childActions[i].Complete -= NextAction;
		}
		base.Terminate ();
	}
	
	public override void Pause ()
	{
	    _childActions[curActionPtr].Pause();
	}
	
	public override void Resume ()
	{
	    _childActions[curActionPtr].Resume();
	}
	
	protected virtual void NextAction (GameAction prev)
	{
		// Unsubscribing first stops a repeated Complete from the same child from advancing the
		// pointer again.
		prev.Complete -= NextAction;
	    if (actionState == ActionState.Terminated) {
	        return;
	    }
		
		curActionPtr += 1;
		
		// E.g. with three children, the third Complete raises curActionPtr to 3, equal to Count,
		// so the sequence finishes instead of starting another child.
		if (curActionPtr == _childActions.Count) {
			Finish ();
			return;
		}
		
		_childActions [curActionPtr].Complete += NextAction;
		_childActions [curActionPtr].Start ();
	}

	protected int curActionPtr { get; private set; }

	private List<GameAction> _childActions;
}
