/*
 * A modal dialog shown before an attack, with one plate per trap giving that trap's state in the
 * mission. After its appearing animation it plays the trap animations, then counts down in real
 * time and closes itself at zero. While SpeedUp is held, the animation speed ramps up along a
 * curve, and after SpeedDown it ramps back down. The onDestroy callback given to Create runs when
 * the dialog content is destroyed.
 */
namespace Zenmetor.ContractKiller3
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  using Model;
  using UIAnimation;

  public class TrapsAnimationDialog : ModalDialogContent
  {
    private const string RESOURCE_PATH = "GUI/Common/Prefabs/Traps/TrapsAnimationDialog";

    public List<TrapGameplayPlate> trapPlates = new List<TrapGameplayPlate>();
    public UIAnimation appearingAnimation;
    public UIAnimationAutoPlay trapsAnimation;
    public LabelLocalization infoLabel;
    public AnimationCurve speedUpCurve;
    public float additionalAnimationSpeed;

    private System.Action _onDestroyAction;

    /// <summary>
    /// Overwritten in Init from the reference data; the countdown starts only once the longest trap
    /// animation completes.
    /// </summary>
    private float _secondsBeforeAttack = 20f;
    private bool _timerBeforeAttackActivated;
    private bool _speedUPEnabled;
    private float _speedUpTime;

    public static TrapsAnimationDialog Create(MissionDescriptor md, System.Action onDestroy)
    {
      TrapsAnimationDialog dialog = ModalDialog.CreateFrom(TrapsAnimationDialog.RESOURCE_PATH) as TrapsAnimationDialog;
      dialog.Init(md);
      dialog._onDestroyAction = onDestroy;
      return dialog;
    }

    public override void Show()
    {
      // The handler is attached before playing so it cannot miss completion; Rescan collects the
      // trap animations, and the longest one finishing arms the countdown.
      this.appearingAnimation.onComplete += () =>
      {
        this.trapsAnimation.Rescan();
        var longestAnimation = this.trapsAnimation.collectedAnimations.GetLongest();
        longestAnimation.onComplete += () => { this._timerBeforeAttackActivated = true; };
        
        this.trapsAnimation.collectedAnimations.SetupSpeed(this.additionalAnimationSpeed);
        this.trapsAnimation.Play();
      };
      appearingAnimation.Play();
    }

    public override void DestroyContent()
    {
      base.DestroyContent();
      _onDestroyAction.InvokeEvent();
    }

    public void SpeedUp()
    {
      _speedUPEnabled = true;
    }

    public void SpeedDown()
    {
      _speedUPEnabled = false;
    }

    /// <summary>
    /// Both the countdown and the speed ramp use Env.realTime.Delta.
    /// </summary>
    void Update()
    {
      if (_timerBeforeAttackActivated)
      {
        _secondsBeforeAttack -= Env.realTime.Delta;
        if(_secondsBeforeAttack <= 0)
        {
          _secondsBeforeAttack = 0f;
          Destroy();
        }
        UpdateTimer();
      }
      // Held: _speedUpTime grows to the curve's last key time and speed = additionalAnimationSpeed
      // + curve(_speedUpTime). Released: it falls back at the same rate. E.g. last key at 1s, held
      // 0.5s, gives the curve value at 0.5, then 0.5s of decay after release.
      if (_speedUPEnabled)
      {
        float endTime = speedUpCurve.keys[speedUpCurve.length - 1].time;
        if (_speedUpTime < endTime)
        {
          _speedUpTime = Mathf.Clamp(_speedUpTime + Env.realTime.Delta, 0, endTime);
          trapsAnimation.collectedAnimations.SetupSpeed(additionalAnimationSpeed + speedUpCurve.Evaluate(_speedUpTime));
        }
      }
      else if (_speedUpTime > 0)
      {
        _speedUpTime -= Env.realTime.Delta;
        if (_speedUpTime < 0)
          _speedUpTime = 0;

        trapsAnimation.collectedAnimations.SetupSpeed(additionalAnimationSpeed + speedUpCurve.Evaluate(_speedUpTime));
      }
    }

    private void Init(MissionDescriptor md)
    {
      base.Init();

      var allTraps = Env.play.reference.GetAll<TrapRef>();
      var items = new List<StoreItemRef>();
      for (int i = 0; i < allTraps.Count; i++)
      {
        var storeItemRef = Env.play.GetStoreItemFor(allTraps[i]);
        if (storeItemRef != null)
        {
          items.Add(storeItemRef);
        }
      }

      // Descending store order; traps without a store item are left out.
      items.Sort((p1, p2) => p2.order.CompareTo(p1.order));

      // Extra items or extra plates beyond the shorter list are ignored.
      for (int i = 0, count = Mathf.Min(items.Count, trapPlates.Count); i < count; i++)
      {
        var plate = trapPlates[i];
        var trapRef = items[i].item as TrapRef;
        string targetTrapId = trapRef.id;
        int level = 0;
        // DISABLED unless the enemy has the trap, which gives AVOIDED with its level; ACTIVATED
        // then overrides, and DEACTIVATED applies only when the trap is not activated.
        var state = TrapGameplayPlate.State.DISABLED;
        if (md.enemyTrapsLevels.ContainsKey(targetTrapId))
        {
          state = TrapGameplayPlate.State.AVOIDED;
          level = md.enemyTrapsLevels[targetTrapId];
        }

        if (md.activatedTraps.Contains(targetTrapId))
        {
          state = TrapGameplayPlate.State.ACTIVATED;
        }
        else if (md.deactivatedTraps.Contains(targetTrapId))
        {
          state = TrapGameplayPlate.State.DEACTIVATED;
        }
        plate.SetState(state, items[i], trapRef, level);
      }

      // Reference key value, falling back to 20 seconds.
      _secondsBeforeAttack = RefUtils.GetFloatOrDefault(Env.play.reference, "time_before_closed_traps_animation_dialog", 20);
      UpdateTimer();
    }

    private void UpdateTimer()
    {
      infoLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_ATTACK_WILL_BE_STARTED_AFTER_X_SEC", Mathf.RoundToInt(_secondsBeforeAttack));
    }
  }
}
