/*
 * Moves an animated object from its current spot to a target along curves from a MatchTargetCurve
 * asset chosen by animation name. Match adds the component and fills the fields shared with
 * AnimatorTarget, whose Update advances _time and calls OnExit once timeLength passes. Each
 * OnAnimatorMove places the object on the straight line to the target by the position curve and
 * turns it about Y by the rotation curve; OnExit snaps to the exact target before the base
 * destroys the component.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AnimatorCurveTarget : AnimatorTarget
    {
        /// <summary>
        /// Prefix for the asset path; animName "Jump" loads "MatchTargeting/Jump".
        /// </summary>
        private const string MATCH_TARGET_CURVE_PATH = "MatchTargeting/";
        private MatchTargetCurve _matchTargetCurve;
        private bool _withMinRotation;

        public static void Match(Animator animator, Vector3 targetPos, Quaternion targetRot, string animName)
        {
            var matcher = animator.gameObject.AddComponent<AnimatorCurveTarget>();
            // If the asset is missing or of another type, the as cast gives null and reading
            // timeLength below throws.
            matcher._matchTargetCurve = Utils.Load(MATCH_TARGET_CURVE_PATH + animName) as MatchTargetCurve;
            matcher._sourcePos = animator.transform.position;
            matcher._targetPos = targetPos;
            // Set rotation only with for Y axes
            matcher._sourceRot = Quaternion.Euler(0, animator.transform.rotation.eulerAngles.y, 0);
            matcher._targetRot = Quaternion.Euler(0, targetRot.eulerAngles.y, 0);
            matcher._duration = matcher._matchTargetCurve.timeLength;
            matcher._time = 0;
        }

        protected override void OnAnimatorMove()
        {
            // Curves are sampled at normalized time, unclamped here unlike the base; _time 0.5
            // with duration 2 samples at 0.25.
            float posT = _matchTargetCurve.curveTransition.Evaluate(_time / _duration);
            float rotT = _matchTargetCurve.curveRotation.Evaluate(_time / _duration);

            Vector3 normDirection = (_targetPos - _sourcePos).normalized;
            float distance = (_targetPos - _sourcePos).magnitude;
            // posT 0 stays at the source and 1 reaches the target; curve values above 1 overshoot
            // along the same line.
            transform.position = _sourcePos + normDirection*distance*posT;
            transform.rotation = Quaternion.Slerp(_sourceRot, _targetRot, rotT);
        }

        protected override void OnExit()
        {
            // Snapping to the exact pose makes the end position independent of the curves' last
            // values.
            transform.position = _targetPos;
            transform.rotation = _targetRot;
            base.OnExit();
        }
    }
}
