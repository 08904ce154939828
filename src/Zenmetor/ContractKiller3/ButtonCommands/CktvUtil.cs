using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ButtonCommands
{
  /// <summary>
  /// Helpers of the clan war TV (CKTV) replay screens.
  /// </summary>
  public static class CktvUtil
  {
    /// <summary>
    /// A one-shot countdown driven by its owner's Update: Setup arms it, each Tick takes the frame's
    /// real time off, and when it runs out the action runs once and the timer turns off. Real
    /// time is used so a paused or sped-up replay doesn't change it.
    /// </summary>
    public class EggTimer
    {
      private float _timeLeft;
      private Action _onTimeout;

      public void Setup(float seconds, Action onTimeout)
      {
        _timeLeft = seconds;
        _onTimeout = onTimeout;
      }

      public void Tick()
      {
        if (_onTimeout == null)
        {
          return;
        }
        _timeLeft -= Time.unscaledDeltaTime;
        if (_timeLeft <= 0f)
        {
          Action onTimeout = _onTimeout;
          TurnOff();
          onTimeout();
        }
      }

      /// <summary>
      /// Stops the countdown without running the action.
      /// </summary>
      public void TurnOff()
      {
        _onTimeout = null;
        _timeLeft = 0f;
      }
    }
  }
}
