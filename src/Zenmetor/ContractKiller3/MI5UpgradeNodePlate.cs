/*
 * Extends the upgrade node plate with a second selection highlight that is used while an upgrade
 * timer is running. When the timer is above zero, selecting activates TimerGroupSelection and
 * fades it in. Otherwise it uses the normal Selection object. Deselecting fades out whichever one
 * applies, then deactivates both. Starting a timer re-applies the current selection, so the
 * highlight switches over straight away.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MI5UpgradeNodePlate : UpgradeNodePlate {
        public GameObject TimerGroupSelection;
        protected UIAnimationAlpha _timerSelectionAnim;

        public override void SetSelection(bool selected)
	    {
            Selected = selected;
            // As in the base class, nothing is animated before Awake or while the completion
            // animation plays; only the Selected flag is recorded.
            if (_selectionAnim != null && !_completeAnims.IsPlaying())
            {
                if (selected)
                {
                    if (_timerBeforeUpgradeEnd > 0)
                    {
                        TimerGroupSelection.SetActive(true);
                    }
                    else
                    {
                        Selection.SetActive(true);
                    }
                    
                    _selectionAnimLooped.Play();
                    UIAnimationAlpha anim = _timerBeforeUpgradeEnd > 0 ? _timerSelectionAnim : _selectionAnim;
                    anim.Setup(0, 1, 0, 0.1f, Interpolators.EasingType.Linear).ForcePlay();
                }
                else
                {
                    _selectionAnimLooped.Stop();
                    UIAnimationAlpha anim = _timerBeforeUpgradeEnd > 0 ? _timerSelectionAnim : _selectionAnim;
                    // Hiding both objects at the end of the fade means no highlight is left behind
                    // if the timer ended while the other one was in use.
                    anim
                        .Setup(1, 0, 0, 0.1f, Interpolators.EasingType.Linear)
                        .ForcePlay(() =>
                        {
                            Selection.gameObject.SetActive(false);
                            TimerGroupSelection.SetActive(false);
                        });
                }
            }
        }

        protected override void StartUpgradeTimer(float seconds)
        {
            base.StartUpgradeTimer(seconds);
            // By this point the base call has set _timerBeforeUpgradeEnd, so SetSelection now
            // chooses the timer highlight.
            SetSelection(Selected);
        }

        protected virtual void Awake()
        {
            base.Awake();
            // This runs after base.Awake, so the timer highlight gets its own alpha animation next
            // to the one the base class adds to Selection.
            _timerSelectionAnim = TimerGroupSelection.AddComponent<UIAnimationAlpha>();
        }
    }
}
