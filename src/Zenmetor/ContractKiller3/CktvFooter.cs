/*
 * Drives the replay footer: it places the step slider, writes the current step, total steps and
 * step time into their labels, and shows the state of the replay buttons. OnVcrControl switches
 * between the play and pause buttons. Forward and Back highlight a pair of sprites and set a
 * half-second timer with PauseControl as its callback. Update ticks that timer, and the callback
 * goes back through the Pause path, which returns every sprite to white.
 */
using System;

using Zenmetor.ContractKiller3.ButtonCommands;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// Footer visual controller. Footer contains:
  /// replay step slider, step time, replay controls.
  /// </summary>
  public class CktvFooter : MonoBehaviour
  {
    public GameObject header;
    public UISlider replayStepSlider;
    public LabelLocalization replayCurrentStep;
    public LabelLocalization replayTotalSteps;
    public LabelLocalization stepTime;
    public UISprite[] vcrControls;
    public GameObject playButton;
    public GameObject pauseButton;
    public Color activeColor;
    private readonly CktvUtil.EggTimer _timer = new CktvUtil.EggTimer();

    public void ShowOrHide(bool show)
    {
      header.gameObject.SetActive(show);
    }

    public void SetTotalSteps(int totalSteps)
    {
      replayTotalSteps.nonLocalizedText = "/ "+totalSteps;
    }

    public void SetSliderState(int currentStep, int totalSteps, bool setValue)
    {
      if (setValue)
        replayStepSlider.value = (float)currentStep/(totalSteps>1?totalSteps-1:1);
      // The label is 1-based, and Max keeps a step of -1 showing as 1.
      replayCurrentStep.nonLocalizedText = (Mathf.Max(currentStep + 1, 1)).ToString();
    }

    public void SetCurrentTime(DateTime currentTime)
    {
      // "hh" is the 12-hour clock with no AM/PM marker.
      stepTime.nonLocalizedText = currentTime.ToString("hh:mm:ss");
    }

    private void Update()
    {
      _timer.Tick();
    }

    internal void OnVcrControl(CktvControls controlsField)
    {
      switch (controlsField)
      {
        case CktvControls.Play:
        case CktvControls.Pause:
          for (int i = 0; i < vcrControls.Length; i++)
            vcrControls[i].color = Color.white;
          playButton.SetActive(controlsField == CktvControls.Pause);
          pauseButton.SetActive(controlsField == CktvControls.Play);
          break;
        case CktvControls.Forward:
        case CktvControls.Back:
          // Forward lights sprites 0 and 1 and Back lights 2 and 3, so vcrControls needs at least
          // four entries.
          int index = controlsField == CktvControls.Forward ? 0 : 2;
          vcrControls[index].color = activeColor;
          vcrControls[index + 1].color = activeColor;

          _timer.TurnOff();
          _timer.Setup(0.5f, PauseControl);
          break;
      }
    }

    /// <summary>
    /// Running the Pause path leaves the footer paused: the play button is shown and the pause
    /// button is hidden.
    /// </summary>
    private void PauseControl()
    {
      OnVcrControl(CktvControls.Pause);
    }
  }
}
