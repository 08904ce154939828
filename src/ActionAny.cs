/*
 * Starts child actions one after another in list order and finishes as soon as the first of them
 * reports OnFinish. ActionDone then unsubscribes from every child and terminates those still in
 * the Started state, so only the first finisher completes normally. Terminate, Pause and Resume
 * are passed on to all children.
 */
using System.Collections.Generic;
 
public class ActionAny : GameAction
{
    protected List<GameAction> actions;
    private int actionsDone;

    public ActionAny():base()
    {
        actions = new List<GameAction>();
    }
    
    public ActionAny(GameAction[] actions)
    {
        this.actions = new List<GameAction>(actions);
    }
    
    public ActionAny(List<GameAction> actions)
    {
        this.actions = actions;
    }
    
    public ActionAny(GameAction action) 
    {
        this.actions = new List<GameAction>
        {
            action
        };
    }
    
    public ActionAny(GameAction action1, GameAction action2)
    {
        this.actions = new List<GameAction>
        {
            action1,
            action2
        };
    }
    
    public ActionAny(GameAction action1, GameAction action2, GameAction action3)
    {
        this.actions = new List<GameAction>
        {
            action1,
            action2,
            action3
        };
    }
    
    public ActionAny(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
    {
        this.actions = new List<GameAction>
        {
            action1,
            action2,
            action3,
            action4
        };
    }
    
    public void Add(GameAction action)
    {
        // Adding is refused once the state has reached Started.
        if (actionState >= ActionState.Started)
        {
            throw new System.Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        actions.Add(action);
    }
    
    public override void Start()
    {
        base.Start();
        
        // An empty list finishes at once, since no child could ever finish it.
        if(actions.Count==0)
        {
            Finish();
        }
        
        foreach (GameAction action in actions)
        {
            // A child that finishes during its own Start calls ActionDone and Finish right away.
            // If that moved the state away from Started, the remaining children are never started.
            if (actionState != ActionState.Started)
            {
                break;
            }
            action.OnFinish += ActionDone;
            action.Start();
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
	    // After Terminate, late finishes are ignored.
	    if (actionState == ActionState.Terminated) {
		    return;
	    }
	    foreach (var a in actions) {
		    a.OnFinish -= ActionDone;
		    // The child that just finished is skipped, and only children still in the Started
		    // state are terminated; children that were never started are left alone.
		    if (a != action && a.actionState == ActionState.Started) {
			    a.Terminate();
		    }
	    }
        Finish();
    }
}
