/*
 * Runs every child action at the same time and finishes once each of them has reported OnFinish.
 * Start subscribes ActionDone to a child before starting it, so a child that finishes inside its
 * own Start is still counted. ActionDone counts completions and calls Finish when the count
 * reaches the list size. Terminate, Pause and Resume are passed on to all children, and Release
 * drops any subscriptions still left.
 */
using System.Collections.Generic;
 
public class ActionAccord : GameAction
{
    /// <summary>
    /// Children in the order given. The List constructor keeps the caller's list itself, so later
    /// changes the caller makes to that list show up here.
    /// </summary>
    protected List<GameAction> actions;
    private int actionsDone;


    public ActionAccord():base()
    {
        actions = new List<GameAction>();
    }
    
    public ActionAccord(GameAction[] actions)
    {
        this.actions = new List<GameAction>(actions);
    }
    
    public ActionAccord(List<GameAction> actions)
    {
        this.actions = actions;
    }
    
    public ActionAccord(GameAction action) 
    {
        this.actions = new List<GameAction>
        {
            action
        };
    }
    
    public ActionAccord(GameAction action1, GameAction action2)
    {
        this.actions = new List<GameAction>
        {
            action1,
            action2
        };
    }
    
    public ActionAccord(GameAction action1, GameAction action2, GameAction action3)
    {
        this.actions = new List<GameAction>
        {
            action1,
            action2,
            action3
        };
    }
    
    public ActionAccord(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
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
        // Children can only be added while the state is still below Started, because Start wires
        // up each child exactly once.
        if (actionState >= ActionState.Started)
        {
            throw new System.Exception("Adding new actions to sequences once it started is not supported currenly");
        }
        actions.Add(action);
    }
    
    public override void Start()
    {
        base.Start();
        
        // With no children nothing would ever call ActionDone, so the accord finishes at once; the
        // loop below then runs over an empty list.
        if(actions.Count==0)
        {
            Finish();
        }
        
        foreach (GameAction action in actions)
        {
            action.OnFinish += ActionDone;
            action.Start();
        }
        
    }
    
    protected override void Release()
    {
        base.Release();
        foreach (GameAction action in actions)
        {
            action.OnFinish -= ActionDone;
        }
    }

    public override void Terminate()
    {
        foreach (GameAction action in actions)
        {
            action.TerminateIfRunning();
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
        // Finishes that arrive after termination are not counted and cannot trigger Finish from
        // here.
        if (actionState == ActionState.Terminated) {
            return;
        }
        action.OnFinish-= ActionDone;
		actionsDone++;
        // E.g. with three children, the third completion makes actionsDone 3, equal to Count, and
        // the accord finishes.
        if (actionsDone == actions.Count) {
            Finish();
        }
    }

}
