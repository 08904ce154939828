/*
 * Calls a delegate repeatedly from a coroutine while the action runs, using one coroutine starter
 * shared by all instances. Start begins the loop, Pause clears the run flag so the loop exits,
 * Resume restarts it only when the action is still started, and Release stops it.
 */
using System.Collections;
using Zenmetor.AOps.Coroutines;

public class ActionCallUpdate : GameAction
{
    private static CoroutineStarter _coroutine = new CoroutineStarter();

    private IEnumerator _updateCoroutine;

    private System.Action _toCall;

    private bool _run;

    public ActionCallUpdate(System.Action toCall)
    {
        _toCall = toCall;
    }

    private IEnumerator HandleUpdate()
    {
        // The flag is checked before each call, so clearing it ends the loop at its next step.
        while (_run)
        {
            if (_toCall != null)
            {
                _toCall();
            }
            yield return null;
        }
    }

    #region implemented abstract members of Action

    public override void Pause()
    {
        base.Pause();
        _run = false;
    }

    public override void Resume()
    {
        base.Resume();
        _run = true;
        if (actionState == ActionState.Started)
        {
            // The earlier coroutine is stopped before a fresh one starts, so two loops never call
            // the delegate side by side.
            _coroutine.StopCoroutine(_updateCoroutine);
            _updateCoroutine = HandleUpdate();
            _coroutine.StartCoroutine(_updateCoroutine);
        }
    }

    public override void Start()
    {
        base.Start();

        _run = true;

        _updateCoroutine = HandleUpdate();
        _coroutine.StartCoroutine(_updateCoroutine);
    }

    #endregion

    protected override void Release()
    {
        base.Release();
        if (_updateCoroutine != null)
        {
            _toCall = null;
            _coroutine.StopCoroutine(_updateCoroutine);
        }

        _run = false;
    }

    protected void SetActionToCall(System.Action toCall)
    {
        _toCall = toCall;
    }
}
