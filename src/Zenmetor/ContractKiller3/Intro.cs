/*
 * Plays an intro scene loaded additively and reports its end once through a static callback. Play
 * stores onComplete and loads the scene. An Intro component then calls the callback when its
 * animation stops playing, at once if it has no animation, or on any touch, click or key press.
 * The callback is cleared after its first call, so later triggers do nothing.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Intro : MonoBehaviour
    {
        public UIAnimationAutoPlay IntroAnimation;

        /// <summary>
        /// Static, so the callback outlives the scene load between Play and this component's Start.
        /// Only one callback is pending at a time, and a second Play replaces the first.
        /// </summary>
        private static Action _onComplete;

        public static void Play(string sceneName, Action onComplete)
        {
            _onComplete = onComplete;
            Application.LoadLevelAdditive(sceneName);
        }

        void Start()
        {
            if (IntroAnimation != null)
            {
                IntroAnimation.Play();
            }
            else
            {
                Complete();
            }
        }

        void Update()
        {
            if (HasInput())
            {
                Complete();
            }

            if (IntroAnimation != null && !IntroAnimation.IsPlaying())
            {
                Complete();
            }
        }

        bool HasInput()
        {
            return Input.touchCount > 0 || 
                Input.GetMouseButtonDown(0) || 
                Input.anyKeyDown;
        }

        void Complete()
        {
            if (_onComplete != null)
            {
                _onComplete();
                _onComplete = null;
            }
        }
    }
}
