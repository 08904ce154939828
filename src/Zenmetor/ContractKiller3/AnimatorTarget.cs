/*
 * Drives an object from a start pose to a target pose over a fixed duration in place of root
 * motion. Match adds the component to the animator's object and records both poses; Update
 * accumulates time and calls OnExit, which destroys the component, once the duration is reached,
 * while OnAnimatorMove interpolates linearly. Subclasses override OnAnimatorMove and OnExit.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AnimatorTarget : MonoBehaviour
    {
        protected Vector3 _sourcePos;
        protected Vector3 _targetPos;
        protected Quaternion _sourceRot;
        protected Quaternion _targetRot;
        protected float _duration;
        protected float _time;

        public static void Match(Animator animator, Vector3 targetPos, Quaternion targetRot, float duration)
        {
            var matcher = animator.gameObject.AddComponent<AnimatorTarget>();
            matcher._sourcePos = animator.transform.position;
            matcher._targetPos = targetPos;
            matcher._sourceRot = animator.transform.rotation;
            matcher._targetRot = targetRot;
            matcher._duration = duration;
            matcher._time = 0;
        }

        private void Update()
        {
            _time += Time.deltaTime;

            // A duration of 0 exits on the first Update.
            if (_time >= _duration)
                OnExit();
        }

        protected virtual void OnExit()
        {
            Destroy(this);
        }

        protected virtual void OnAnimatorMove()
        {
            // Clamp01 keeps t in 0..1; 0.3 seconds of 0.6 gives 0.5, halfway between the poses.
            float t = Mathf.Clamp01(_time / _duration);
            transform.position = Vector3.Lerp(_sourcePos, _targetPos, t);
            transform.rotation = Quaternion.Slerp(_sourceRot, _targetRot, t);
        }
    }
}
