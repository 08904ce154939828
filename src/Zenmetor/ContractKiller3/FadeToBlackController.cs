/*
 * Fades the screen for cutscenes, using the HUD's FadeToBlack when one exists and otherwise only
 * timing the fade. Init must run first: it finds the HUD fader and remembers its base colour. Fade
 * picks FadeIn when direction is true and FadeOut otherwise, then a coroutine calls onFinish after
 * the fade time; without a HUD fader, Fade stores the callback and start time and Update calls it
 * once the time has passed.
 */
using System;
using System.Collections;
using Zenmetor.ContractKiller3.HUD;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{


	public class FadeToBlackController : MonoBehaviour
	{
        private Action _onFinish;
        private bool _isActive;
		private float _startTime;
		private float _fadeTime;
        private Texture2D _fadeTexture;
        private FadeToBlack _fadeToBlackOnHUD;
        private Color _defaultColor;

        /// <summary>
        /// Call Init method before using overwise you'll get in trouble.
        /// There is no Start method to preserve ability to omit using of fading while cutscene sequence, 
        /// as it was.
        /// </summary>
        public void Init()
        {
            _fadeTexture = new Texture2D(1,1);
            _fadeTexture.SetPixel(0,0,Color.black);
            _fadeTexture.Apply();
            _fadeToBlackOnHUD = Utils.FindObjectOfType<FadeToBlack>();
            if(_fadeToBlackOnHUD != null)
            {
                // Remembered so StopFadeWithColor can restore it after PlayFadeWithColor has
                // changed it.
                _defaultColor = _fadeToBlackOnHUD.BaseColor;
            }
        }

        public void Fade(Action onFinish, bool direction, float fadeTime)
        {
            if(_fadeToBlackOnHUD != null)
            {
                if(direction == true)
                {
                    _fadeToBlackOnHUD.FadeIn(fadeTime);
                }
                else
                {
                    _fadeToBlackOnHUD.FadeOut(fadeTime);
                }
                StartCoroutine(WaitAndFinish(onFinish, fadeTime));
            }
            else
            {
                _isActive = true;
                _onFinish = onFinish;
                _fadeTime = fadeTime;
                _startTime = Env.realTime.SinceStartup;
            }
        }

        public void PlayFadeWithColor(Color col)
        {
            if(_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = col;
                _fadeToBlackOnHUD.FadeIn(0);
            }
        }

        public void StopFadeWithColor()
        {
            if(_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = _defaultColor;
            }
        }

        IEnumerator WaitAndFinish(Action onFinish, float interval)
        {
            // WaitForSeconds counts scaled time, so scaling the interval keeps the real wait near
            // it: interval 2 at timeScale 0.5 waits 1 scaled second, which is 2 real seconds.
            yield return new WaitForSeconds(interval * Time.timeScale);
            if(onFinish != null)
            {
                onFinish();
            }
        }

        /**
         * Executes fadeToBlack routine.
         */
        void Update()
        {
            // do nothing if the sequence was not started
            if(_isActive)
            {
                // Fraction of the fade elapsed; zero or negative fadeTime finishes on the first
                // Update. With fadeTime 2 started at 10 it is 0.5 at 11 and 1 at 12.
                float dt = _fadeTime <= 0 ? 1 : (Env.realTime.SinceStartup - _startTime) / _fadeTime;

                if(dt >= 1)
                {
                    // Cleared before the callback, so a Fade started from onFinish is not
                    // cancelled.
                    _isActive = false;
                    // sequence is over, leave it alone
                    if(_onFinish != null)
                    {
                        _onFinish();
                    }
                }
            }
        }
    }
}
