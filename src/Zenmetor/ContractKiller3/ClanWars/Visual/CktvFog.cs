/*
 * Animates a cell's fog through three states. Init starts in Start, with the placeholder shown,
 * the fog hidden and the fade-in playing. SetState ignores repeated states and Start. Leaving
 * Start fades out and then either hides the placeholder (Off) or swaps in the fog and fades it in
 * (On). Off and On toggle the fog itself. Each step that follows an animation is carried by the
 * fade-out's onFinish callback.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;

using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
  /// <summary>
  /// Figures out cell fog state.
  /// </summary>
  public class CktvFog : MonoBehaviour
  {
    public enum FogState { Start, Off, On }

    private const string FADE_IN = "FadeIn";
    private const string FADE_OUT = "FadeOut";

    public UIAnimationAutoPlay player;

    public GameObject fog;
    public GameObject placeholder;

    public LabelLocalization cellName;

    private FogState _fogState;

    private UIAnimation.UIAnimation _turnOn;
    private UIAnimation.UIAnimation _turnOff;

    public void Init(Coord coord)
    {
      cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
      // Both animations are looked up by id among the player's collected animations, so the player
      // needs entries with the ids FadeIn and FadeOut.
      _turnOn = player.collectedAnimations.Find((a) => a.id == FADE_IN);
      _turnOff = player.collectedAnimations.Find((a) => a.id == FADE_OUT);
      _fogState = FogState.Start;
      fog.SetActive(false);
      placeholder.SetActive(true);
      _turnOn.Play();
    }

    public void SetState(FogState state)
    {
      if (state == _fogState)
        return;
      switch (state)
      {
        case FogState.Start:
          return;
        case FogState.Off:
          // Going from On to Off uses OnDisableFog, which leaves onFinish set until the next
          // assignment.
          if (_fogState == FogState.Start)
            _turnOff.onFinish = OnDisablePlaseholder;
          else if (_fogState == FogState.On)
            _turnOff.onFinish = OnDisableFog;
          _turnOff.Play();
          break;
        case FogState.On:
          if (_fogState == FogState.Start)
          {
            _turnOff.onFinish = OnEnableFog;
            _turnOff.Play();
          }
          else if (_fogState == FogState.Off)
          {
            // The fog is activated before the fade-in so it is visible while the animation plays.
            fog.SetActive(true);
            _turnOn.Play();
          }
          break;
      }
      // The new state is recorded at once, before any animation finishes.
      _fogState = state;
    }

    private void OnDisablePlaseholder()
    {
      _turnOff.onFinish = null;
      placeholder.SetActive(false);
      fog.SetActive(false);
    }

    private void OnDisableFog()
    {
      fog.SetActive(false);
    }

    private void OnEnableFog()
    {
      _turnOff.onFinish = null;
      placeholder.SetActive(false);
      fog.SetActive(true);
      _turnOn.Play();
    }
  }
}
