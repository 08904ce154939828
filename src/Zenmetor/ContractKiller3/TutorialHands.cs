/*
 * Animated tutorial hand sprite whose visibility is driven by show and hide clips on the required
 * Animation component.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Animation))]
    public class TutorialHands : MonoBehaviour, ITutorialEntity
    {
        public UISprite Hands;

        public AnimationClip AnimShow;
        public AnimationClip AnimHide;

        /// <summary>
        /// Public but hidden in the inspector; Update copies it onto the sprite's alpha every
        /// frame, so whatever writes it controls the fade.
        /// </summary>
        [HideInInspector]
        public float _alpha;

        private Animation _anim;

        #region ITutorialEntity

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        #endregion ITutorialEntity

        public void Show()
        {
            gameObject.SetActive(true);
            _anim.Play(AnimShow.name);
        }

        public void Hide()
        {
            // Only plays the clip; the object stays active until OnHideCompleted runs.
            _anim.Play(AnimHide.name);
        }

        public void OnHideCompleted()
        {
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            _anim = GetComponent<Animation>();
        }

        private void Update()
        {
            Hands.alpha = _alpha;
        }

        private void OnDestroy()
        {
            _anim = null;
        }
    }
}
