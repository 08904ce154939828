/*
 * Evaluates the predicate when the action starts, not when it is built, runs the chosen branch as
 * a child and finishes when that branch finishes. If the chosen branch is null it finishes at
 * once.
 */
using System;
 
class ActionConditional: GameAction
{
    private Func<bool> predicate;
    private GameAction trueAction;
    private GameAction falseAction;
    
    public ActionConditional(Func<bool> predicate, GameAction trueAction, GameAction falseAction) : base()
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
        this.falseAction = falseAction;
    }

    public ActionConditional(Func<bool> predicate, GameAction trueAction) : base()
    {
        this.predicate = predicate;
        this.trueAction = trueAction;
    }


    public override void Start()
    {
        base.Start();
        
        // The two-argument constructor leaves falseAction null, so a false predicate takes the
        // Finish path below.
        var action = predicate() ? trueAction : falseAction;
        if(action!=null)
        {
            action.OnFinish += delegate (GameAction e) { Finish(); };
            AddChild(action);
            action.Start ();
        }
        else
        {
            Finish();
        }
        
    }
}
